/*
 * Drives a wind-grab interaction, with spin handling only for a GirlAnimController. Begin sets the
 * WindGrab flag, records the trigger's grab point and clears WindGrabSpun. End clears the flags
 * and finishes the interaction. While no spin is timing, each Update checks for a WindSpeed beyond
 * the negative threshold, which starts a timed turn around the grab point. When that turn
 * finishes, she flips facing and resumes her path. A grab spins at most once, because WindGrabSpun
 * stays set until the next Begin. WindGrabOccurred listeners are told on Begin and End, with the
 * third argument true on Begin and false on End.
 */
using UnityEngine;

public class WindGrabBehavior : InteractiveBehavior {
    private Timer m_spinTimer;
    public delegate void WindGrabHandler(WindGrabBehavior grabber, WindCoverArgs args);
    public WindGrabHandler WindGrabOccurred;

    public float m_tailwindSpinThreshold = 0.8f;
    public float m_tailwindSpinDuration = 0.25f;
    
    protected void Start()
	{
        // Update uses this timer, so it must exist before the first Update.
        m_spinTimer = new Timer();
    }

    protected override void Update()
    {
        base.Update();
        if (m_spinTimer.IsTiming())
        {
            if (m_spinTimer.HasElapsed(m_tailwindSpinDuration))
            {
                m_spinTimer.StopTiming();

                //flip her direction and resume following path
                m_animCtrl.ToggleFacingDirection();
                m_animCtrl.FollowPath(true);
            }
            else
            {
                if (m_animCtrl is GirlAnimController)
                {
                    GirlAnimController girlAnimController = m_animCtrl as GirlAnimController;

                    float directionFactor = girlAnimController.IsForwardDirection ? -1.0f : 1.0f;
                    // Spreads 180 degrees over the spin duration. With 0.25 s and a 0.02 s frame,
                    // 180 / 0.25 * 0.02 = 14.4 degrees per frame, and the facing direction sets
                    // the sign.
                    float angle = 180.0f / m_tailwindSpinDuration * Time.deltaTime * directionFactor;

                    girlAnimController.transform.RotateAround(girlAnimController.WindGrabObject.position, Vector3.up, angle);
                }
            }
        }
        else
        {
            CheckForWindGrabSpin();
        }

		// Checked every frame, even mid-spin, so a stop request ends the grab at once.
		if (m_animCtrl.InputProxy.IsInteractStopRequested(true))
        {
			End();
        }
    }

    private void CheckForWindGrabSpin()
    {
        if (m_animCtrl is GirlAnimController)
        {
            GirlAnimController girlAnimController = m_animCtrl as GirlAnimController;
            // Spins only while WindGrabSpun is false; Begin clears it and it is set true here.
            if (!girlAnimController.WindGrabSpun)
            {
                float windSpeed = girlAnimController.GetAnimFloat("WindSpeed");
                // With the default threshold, WindSpeed must drop below -0.8.
                if (windSpeed < -m_tailwindSpinThreshold)
                {
                    //start Timer, make sure she's on special spin path
                    m_spinTimer.StartTiming();
                    girlAnimController.FollowPath(false);
                    girlAnimController.WindGrabSpun = true;
                }
            }
        }
    }
    
    public override bool Begin(GameObject obj, InteractionTrigger trigger)
    {
        if (!base.Begin(obj, trigger))
        {
            return false;
        }

        if (m_animCtrl is GirlAnimController)
        {
            GirlAnimController girlAnimController = m_animCtrl as GirlAnimController;
            girlAnimController.SetAnimFlag("WindGrab", true);
            girlAnimController.WindGrabObject = trigger.m_windGrabPoint;
            girlAnimController.InWindCoverPosition = true;
            girlAnimController.WindGrabSpun = false;
        }

        if (WindGrabOccurred != null)
        {
            WindGrabOccurred(this, new WindCoverArgs(this.m_interactiveObject, true, true));
        }

        Logging.Log("Begin Wind Grab", false);
        return true;
    }
    
    public override void End()
    {
        if (WindGrabOccurred != null)
        {
            // Listeners are notified before base.End and the flag resets run.
            WindGrabOccurred(this, new WindCoverArgs(this.m_interactiveObject, true, false));
        }
        base.End();

        if (m_animCtrl is GirlAnimController)
        {
            GirlAnimController girlAnimController = m_animCtrl as GirlAnimController;
            girlAnimController.SetAnimFlag("WindGrab", false);
            girlAnimController.InWindCoverPosition = false;
        }

        Logging.Log("End Wind Grab", false);
        // Runs last, after the animator flags are cleared.
        EndInteraction();
    }
}
