/*
 * Turns the water events and occupancy of a WaterDetectionController on the same object into
 * ripples. The enter and leave events each perturb the reported water collider once, with their
 * own strengths. Update periodically perturbs every occupied collider with the stay strength. Each
 * perturbation passes this object's collider bounds to the WaterRippleSurface on the water
 * collider's GameObject, if there is one, and those bounds set the ripple's position and radius.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIVIRO
{
    /// <summary>
    /// Perturbs nearby <see cref="WaterRippleSurface"/>s if the vehicle enters or remains in a <see cref="WaterDetectionController"/>.
    /// </summary>
    [RequireComponent(typeof(WaterDetectionController))]
    [RequireComponent(typeof(Collider))]
    public class WaterRippleSurfacePerturber : MonoBehaviour
    {
        [SerializeField, Range(0.0f, 1.0f)]
        private float m_perturbanceStrengthOnEnter = 1.0f;
        [SerializeField, Range(0.0f, 1.0f)]
        private float m_perturbanceStrengthOnStay = 0.05f;
        [SerializeField, Range(0.0f, 1.0f)]
        private float m_perturbanceStrengthOnLeave = 0.5f;
        [SerializeField, Range(0.0f, 5.0f)]
        private float m_perturbancePeriodOnStay;
        [SerializeField, Range(0.0f, 5.0f)]
        private float m_perturbancePeriodOnStayPrecision;

        private WaterDetectionController m_observedDetector;
        private Collider m_observedCollider;

        /// <summary>
        /// These two fields schedule the stay perturbations; the period is redrawn after each one.
        /// </summary>
        private Timer m_stayTimer;
        private float m_stayPeriod;

        /// <summary>
        /// Perturbs the <see cref="WaterRippleSurface"/> containing any detected water collider.
        /// </summary>
        /// <param name="strength">Perturbance strength.</param>
        public void PerturbContainingWaterRippleSurfaces(float strength)
        {
            PerturbWaterSurfaces(m_observedCollider, m_observedDetector.OccupiedWaterColliders, strength);
        }

        private static void PerturbWaterSurfaces(
            Collider thisCollider,
            List<Collider> waterColliders,
            float perturbStrength)
        {
            DebugTools.Assert(thisCollider != null);
            DebugTools.Assert(waterColliders != null);

            for (int i = 0; i < waterColliders.Count; ++i)
            {
                PerturbWaterSurface(thisCollider, waterColliders[i], perturbStrength);
            }
        }

        private static void PerturbWaterSurface(
            Collider thisCollider,
            Collider waterCollider,
            float perturbStrength)
        {
            DebugTools.Assert(thisCollider != null);
            DebugTools.Assert(waterCollider != null);

            // Water colliders without a WaterRippleSurface on the same GameObject are skipped.
            WaterRippleSurface waterRippleSurface = waterCollider.gameObject.GetComponent<WaterRippleSurface>();
            if(waterRippleSurface != null)
            {
                waterRippleSurface.Perturb(thisCollider.bounds, perturbStrength);
            }
        }

        private void OnEnable()
        {
            m_observedDetector = gameObject.GetComponent<WaterDetectionController>();
            m_observedCollider = gameObject.GetComponent<Collider>();

            m_stayTimer = new Timer();
            m_stayPeriod = 0.0f;

            // Handlers are attached on every enable and removed in OnDisable, so disabling stops
            // enter and leave ripples. The enter event fires only for the first overlapping
            // volume, so later volumes get no entry ripple.
            m_observedDetector.WaterEnterHandlers += OnWaterEnter;
            m_observedDetector.WaterLeaveHandlers += OnWaterLeave;
        }

        private void OnDisable()
        {
            if(m_observedDetector != null)
            {
                m_observedDetector.WaterLeaveHandlers -= OnWaterLeave;
                m_observedDetector.WaterEnterHandlers -= OnWaterEnter;
            }

            m_stayPeriod = 0.0f;
            m_stayTimer = null;
            m_observedCollider = null;
            m_observedDetector = null;
        }

        private void Update()
        {
            // A stay period of 0 turns stay ripples off. m_stayPeriod restarts at 0 on each
            // enable, so the first check uses a zero interval.
            if(m_perturbancePeriodOnStay > 0.0f &&
               m_stayTimer.HasElapsed(m_stayPeriod))
            {
                PerturbWaterSurfaces(m_observedCollider, m_observedDetector.OccupiedWaterColliders, m_perturbanceStrengthOnStay);
                // The next interval is jittered by up to the precision either way. With period 1
                // and precision 0.25, it is drawn from 0.75 to 1.25.
                m_stayPeriod = m_perturbancePeriodOnStay +
                    UnityEngine.Random.Range(-m_perturbancePeriodOnStayPrecision, m_perturbancePeriodOnStayPrecision);
                m_stayTimer.StartTiming();
            }
        }

        private void OnWaterEnter(object sender, WaterDetectionController.WaterDetectionEventArgs args)
        {
            PerturbWaterSurface(m_observedCollider, args.WaterCollider, m_perturbanceStrengthOnEnter);
        }

        private void OnWaterLeave(object sender, WaterDetectionController.WaterDetectionEventArgs args)
        {
            // The leave event reports the last volume left, so only that surface gets the leave
            // ripple.
            PerturbWaterSurface(m_observedCollider, args.WaterCollider, m_perturbanceStrengthOnLeave);
        }
    }
}
