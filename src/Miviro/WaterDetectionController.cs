/*
 * Tracks which water trigger volumes the object's collider currently overlaps. A trigger counts as
 * water when a SurfaceEffectReceiver on its GameObject reports the Water surface type at
 * Vector2.zero. OnTriggerEnter and OnTriggerExit keep m_waterColliders current. The enter event is
 * raised only on the first overlap and the leave event only when the last one ends, so overlapping
 * volumes produce one pair of events. Depth and OccupiedWaterColliders read the same list after
 * destroyed colliders are pruned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIVIRO
{
    /// <summary>
    /// Detects the vehicle's presence in nearby water colliders.
    /// </summary>
    [RequireComponent(typeof(Transform))]
    public class WaterDetectionController : MonoBehaviour
    {
        private Transform m_transform;
        private List<Collider> m_waterColliders;

        public delegate void WaterEventHandler(
            object sender,
            WaterDetectionEventArgs args);

        public event WaterEventHandler WaterEnterHandlers
        {
            add { m_waterEnterHandlers += value; }
            remove { m_waterEnterHandlers -= value; }
        }

        public event WaterEventHandler WaterLeaveHandlers
        {
            add { m_waterLeaveHandlers += value; }
            remove { m_waterLeaveHandlers -= value; }
        }

        /// <summary>
        /// Awake assigns empty delegates to both events so they can be invoked without a null
        /// check. It replaces any handlers added before it runs, so subscribers must attach after
        /// Awake.
        /// </summary>
        private event WaterEventHandler m_waterEnterHandlers;

        private event WaterEventHandler m_waterLeaveHandlers;

        public List<Collider> OccupiedWaterColliders
        {
            get
            {
                RemoveNullColliders();
                // Returns the live list, not a copy, so callers see later changes.
                return m_waterColliders;
            }
        }

        /// <summary>
        /// Attempts to retrieve the depth at the vehicle transform's y coordinate.
        /// </summary>
        public float Depth
        {
            get
            {
                float result = 0;
                float vehicleHeight = m_transform.position.y;
                List<Collider> waterColliders = OccupiedWaterColliders;
                // Takes the deepest submersion over all volumes, clamped at 0. With volume tops at
                // 5 and 2 and the transform at y 3, the depths are 2 and 0, so Depth is 2. With no
                // volumes it is 0.
                for (int i = 0; i < waterColliders.Count; ++i)
                {
                    float colliderDepth = Mathf.Max(0, waterColliders[i].bounds.max.y - vehicleHeight);
                    result = Mathf.Max(result, colliderDepth);
                }

                return result;
            }
        }

        private void Awake()
        {
            m_transform = gameObject.GetComponent<Transform>();
            m_waterColliders = new List<Collider>();
            m_waterEnterHandlers = delegate { };
            m_waterLeaveHandlers = delegate { };
        }

        private void OnDestroy()
        {
            m_waterLeaveHandlers = null;
            m_waterEnterHandlers = null;
            m_waterColliders = null;
            m_transform = null;
        }

        private void OnTriggerEnter(Collider other)
        {
            SurfaceEffectReceiver surfaceEffectReceiver = other.gameObject.GetComponent<SurfaceEffectReceiver>();
            if (surfaceEffectReceiver != null &&
                surfaceEffectReceiver.GetSurfaceType(Vector2.zero) == SurfaceEffectTable.SurfaceType.Water)
            {
                // Pruning first keeps destroyed volumes from holding the count up, which would
                // suppress the enter event.
                RemoveNullColliders();
                m_waterColliders.Add(other);
                if (m_waterColliders.Count == 1)
                {
                    m_waterEnterHandlers(this, new WaterDetectionEventArgs(other));
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            SurfaceEffectReceiver surfaceEffectReceiver = other.gameObject.GetComponent<SurfaceEffectReceiver>();
            if (surfaceEffectReceiver != null &&
                surfaceEffectReceiver.GetSurfaceType(Vector2.zero) == SurfaceEffectTable.SurfaceType.Water)
            {
                RemoveNullColliders();
                // Remove drops only the first matching entry.
                m_waterColliders.Remove(other);
                if (m_waterColliders.Count == 0)
                {
                    m_waterLeaveHandlers(this, new WaterDetectionEventArgs(other));
                }
            }
        }

        private void RemoveNullColliders()
        {
            // Iterating backwards lets RemoveAt run without skipping the element that slides into
            // the freed index. Unity's overloaded == also treats destroyed colliders as null.
            for (int i = m_waterColliders.Count - 1; i > -1; --i)
            {
                if (m_waterColliders[i] == null)
                {
                    m_waterColliders.RemoveAt(i);
                }
            }
        }

        public class WaterDetectionEventArgs : System.EventArgs
        {
            public WaterDetectionEventArgs(Collider waterCollider)
            {
                WaterCollider = waterCollider;
            }

            public Collider WaterCollider { get; private set; }
        }
    }
}
