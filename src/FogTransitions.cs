/*
 * Drives scene fog from the active zone's clock. While that zone's EnvironmentManager is not
 * suspending time-of-day effects, Update writes the blended colour into RenderSettings. For each
 * curve that is assigned, it also writes fog density and the linear start and end distances,
 * evaluated at the current hour. The colour comes from a sliding pair: SetNextObject shifts it
 * forward, SetPrevObject shifts it back, and Blend lerps between the two.
 */
using UnityEngine;

public class FogTransitions : MultistepKeyframeCurve<Color>, IMultistepKeyframeGameObject<Color>
{
    Color m_prevColor;
    Color m_nextColor;
    Color m_currColor;

    public AnimationCurve m_fogDensity;
    public AnimationCurve m_linearFogStart;
    public AnimationCurve m_linearFogEnd;

    public override void Start()
    {
        // Both ends start white, so a Blend before any keyframe is supplied yields white.
        m_prevColor = Color.white;
        m_nextColor = Color.white; 
        base.Start();
    }

    public override void Update()
    {
        Zone zone = ZoneManager.Instance.ActiveZoneObject;

        if (zone == null)
        {
            return;
        }

        EnvironmentManager timeManager = zone.EnvironmentManager;

        if (timeManager == null)
        {
            Logging.LogError("EnvironmentManager not found");
            return;
        }

        // Only use custom fog control if we are not controlling the time of day
        if (timeManager.SuspendTimeOfDayEffects == false)
        {
            // The colour applied is whatever the most recent Blend call left in m_currColor; this
            // method does not blend.
            RenderSettings.fogColor = m_currColor;

            float time = timeManager.GetTimeOfDay();
            if (m_fogDensity != null)
            {
                RenderSettings.fogDensity = m_fogDensity.Evaluate(time);
            }

            if (m_linearFogStart != null)
            {
                RenderSettings.fogStartDistance = m_linearFogStart.Evaluate(time);
            }

            if (m_linearFogEnd != null)
            {
                RenderSettings.fogEndDistance = m_linearFogEnd.Evaluate(time);
            }
        }

        // The base update runs even while effects are suspended, but it is skipped when there is
        // no active zone or manager, because of the early returns above.
        base.Update();
    }

    #region IMultistepKeyframeGameObject implementation

    public override void Blend(float amount)
    {
        // With white as the previous colour, black as the next and amount 0.25, the result is
        // (0.75, 0.75, 0.75, 1).
        m_currColor = Color.Lerp(m_prevColor, m_nextColor, amount);
    }

    public override void SetNextObject(Color c)
    {
        // The pair (A, B) becomes (B, C) after SetNextObject(C).
        m_prevColor = m_nextColor;
        m_nextColor = c;
    }

    /// <summary>
    /// Shifts backward: the old start becomes the target and the given colour becomes the new
    /// start.
    /// </summary>
    public override void SetPrevObject(Color c)
    {
        m_nextColor = m_prevColor;
        m_prevColor = c;
    }

    #endregion
}
