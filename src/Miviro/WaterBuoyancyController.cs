using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIVIRO
{
    /// <summary>
    /// Floating physics for a rigidbody: the collider bounds are divided into voxels, and each
    /// submerged voxel receives a share of the buoyant force plus drag.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(WaterDetectionController))]
    public class WaterBuoyancyController : MonoBehaviour
    {
        #region Configurable Fields

        /// <summary>
        /// How much objects are affected by water's density.
        /// You can imagine this as imitating how much skin the object has that allows it
        /// to hold air.
        /// As bodies' density increases, they become less buoyant and will sink in deeper waters.
        /// </summary>
        [SerializeField]
        private float m_density = 500f;


        /// <summary>
        /// Physics influences are calculated per voxel.
        /// This field defines how many slices each axis will be divided into on this object's
        /// bounding box.
        /// </summary>
        [SerializeField]
        private int m_slicesPerAxis = 2;

        /// <summary>
        /// Maximum number of voxels this object can have.
        /// If more than this number get calculated, they will get welded together to leave
        /// at most this many.
        /// </summary>
        [SerializeField]
        private int m_voxelLimit = 16;

        /// <summary>
        /// Indicates whether the object has a mesh collider, and if it's concave.
        /// In the case of mesh colliders, the voxel positions will be calculated by testing
        /// whether they are outside the mesh. This is done to fit better to the object.
        /// Note: Only works if this field is set before this component initializes.
        /// </summary>
        [SerializeField]
        private bool m_isConcave;

        #endregion


        /// <summary>
        /// Drag is velocity times this factor times mass, split evenly across the voxels like the
        /// buoyant force, so damping scales with mass.
        /// </summary>
        private const float DAMPER = 12.8f;
        private const float WATER_DENSITY = 1000f;

        private float voxelHalfHeight;
        private Vector3 localArchimedesForce;
        private List<Vector3> voxels;

        private bool isMeshCollider = false;

        // Caches this object's required components to optimize the code
        private Transform m_observedTransform;
        private Rigidbody m_observedRigidbody;
        private Collider m_observedCollider;
        private WaterDetectionController m_observedDetector;

        private float m_voxelTerm;
        private void Start()
        {
            m_observedTransform = gameObject.GetComponent<Transform>();
            m_observedRigidbody = gameObject.GetComponent<Rigidbody>();
            m_observedCollider = gameObject.GetComponent<Collider>();
            m_observedDetector = gameObject.GetComponent<WaterDetectionController>();

            // Move the object to zero rotation and position to calculate its local
            // voxel points
            Quaternion oldRot = m_observedTransform.rotation;
            Vector3 oldPos = m_observedTransform.position;
            m_observedTransform.rotation = Quaternion.identity;
            m_observedTransform.position = Vector3.zero;

            isMeshCollider = GetComponent<MeshCollider>() != null;

            // We get the bounds to determine how big our voxels are
            Bounds colliderBounds = m_observedCollider.bounds;
            // The smallest bounds dimension divided by 2*slices gives the half-height; a 2x1x4 box
            // with 2 slices gives 0.25.
            if (colliderBounds.size.x < colliderBounds.size.y)
                voxelHalfHeight = colliderBounds.size.x;
            else
                voxelHalfHeight = colliderBounds.size.y;

            if (colliderBounds.size.z < voxelHalfHeight)
                voxelHalfHeight = colliderBounds.size.z;

            voxelHalfHeight /= (2 * m_slicesPerAxis);

            // We modify the center of mass to correspond to how a boat's center
            // of mass actually is
            m_observedRigidbody.centerOfMass = 
                new Vector3(0, -(colliderBounds.extents.y)*0.0f, 0) + 
                transform.InverseTransformPoint(colliderBounds.center);

            // For each axis, divide our bounds into an equal number of slices,
            // and store those points (converted to local coordinates)
            voxels = SliceIntoVoxels(isMeshCollider && m_isConcave);

            // Now we reset the object's transform
            m_observedTransform.rotation = oldRot;
            m_observedTransform.position = oldPos;

            // Calculate volume & weight
            float volume = m_observedRigidbody.mass / m_density;

            // Welding happens before the per-voxel force is divided, so the total force does not
            // depend on how many voxels remain.
            WeldPoints(voxels, m_voxelLimit);
            
            // Full buoyancy is water density times |gravity| times volume: 1000*9.81*1 = 9810,
            // split evenly across the voxels.
            float archimedesForceMagnitude = WATER_DENSITY * Mathf.Abs(Physics.gravity.y) * volume;
            localArchimedesForce = new Vector3(0, archimedesForceMagnitude, 0) / voxels.Count;

            // Scale of depth below the voxel centre; FixedUpdate maps it into 0..1 as
            // depth/(2*half)+0.5, so half a voxel height above the surface gives 0 and half a
            // voxel below gives 1.
            m_voxelTerm = 1f / (2f * voxelHalfHeight);
        }

        private void FixedUpdate()
        {
            // Only do the calculations if the object is in water
            if (m_observedDetector.OccupiedWaterColliders.Count > 0)
            {
                // The water level is taken once, from the occupied water, and used for every voxel,
                // so tilt does not change the surface height.
                float waterLevel = GetWaterLevel(m_observedTransform.position);

                for (int i=0; i<voxels.Count; i++)
                {
                    // Transform the current voxel into world space
                    Vector3 voxelPosInWorld = m_observedTransform.TransformPoint(voxels[i]);

                    // Check whether our voxel is underwater.
                    // This is required to determine whether our buoyancy force will apply
                    if (voxelPosInWorld.y - voxelHalfHeight < waterLevel)
                    {
                        // The clamp keeps voxels that are only partly under water from receiving
                        // more than their share of the force.
                        float lerpValue = Mathf.Clamp(
                            (waterLevel - voxelPosInWorld.y) * m_voxelTerm + 0.5f, 0, 1);

                        // Retrieve the speed at which the object is moving
                        // at this specific point
                        Vector3 velocity = m_observedRigidbody.GetPointVelocity(voxelPosInWorld);

                        // Drag applies to every submerged voxel regardless of depth, opposing that
                        // point's velocity.
                        Vector3 dragForce = - velocity * DAMPER * m_observedRigidbody.mass / voxels.Count;

                        // Calculate force
                        Vector3 newLocalArchimedesForce = dragForce + 
                            Mathf.Sqrt(lerpValue) * localArchimedesForce;

                        m_observedRigidbody.AddForceAtPosition(newLocalArchimedesForce, 
                            voxelPosInWorld);
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the voxel positions
        /// </summary>
        private List<Vector3> SliceIntoVoxels(bool concave)
        {
            // Create a list with the initial capacity required to hold all
            // the voxel points
            List<Vector3> points = new List<Vector3>(
                m_slicesPerAxis * m_slicesPerAxis * m_slicesPerAxis);

            if (concave)
            {
                // We test each point against the mesh to determine those inside of it
                MeshCollider collider = GetComponent<MeshCollider>();

                // We temporarily disable convex support for this pass
                bool tmpConvexFlag = collider.convex;
                // Convex is turned off so raycasts hit the real concave surface; the flag is
                // restored after the pass.
                collider.convex = false;

                // We get the total bounds of the collider
                Bounds bounds = m_observedCollider.bounds;

                // We go through each point and check whether it is underneath
                // the boat mesh
                for (int x = 0; x < m_slicesPerAxis; x++)
                    for (int y = 0; y < m_slicesPerAxis; y++)
                        for (int z = 0; z < m_slicesPerAxis; z++)
                        {
                            // Each point is the centre of its cell: with bounds min 0, size 4 and
                            // 2 slices the centres fall at 1 and 3.
                            float pX = bounds.min.x + bounds.size.x /
                                        m_slicesPerAxis * (0.5f + x);
                            float pY = bounds.min.y + bounds.size.y /
                                        m_slicesPerAxis * (0.5f + y);
                            float pZ = bounds.min.z + bounds.size.z /
                                        m_slicesPerAxis * (0.5f + z);

                            Vector3 localPoint = m_observedTransform.InverseTransformPoint(
                                new Vector3(pX, pY, pZ));

                            // Check if the points are within the boat mesh
                            if (PointIsInsideMeshCollider(collider, localPoint))
                            {
                                points.Add(localPoint);
                            }
                        }

                // At least one voxel always remains so the per-voxel force division never divides
                // by zero.
                if (points.Count == 0)
                {
                    points.Add(bounds.center);
                }

                collider.convex = tmpConvexFlag;
            }

            // If the collider is not concave, we have an easier time definining where voxels are.
            // The rest can use the simpler solution or if there is no rigidbody/collider present.
            else
            {

                // Obtain this object's bounds.
                Bounds bounds = GetComponent<Collider>().bounds;


                // Iterate through each voxel cell on each axis.
                for (int x = 0; x < m_slicesPerAxis; x++)
                    for (int y = 0; y < m_slicesPerAxis; y++)
                        for (int z = 0; z < m_slicesPerAxis; z++)
                        {
                            // Get the amount of units in each dimension
                            // that each cell voxel is
                            float pX = bounds.min.x + bounds.size.x /
                                        m_slicesPerAxis * (0.5f + x);
                            float pY = bounds.min.y + bounds.size.y /
                                        m_slicesPerAxis * (0.5f + y);
                            float pZ = bounds.min.z + bounds.size.z /
                                        m_slicesPerAxis * (0.5f + z);

                            // Add point to the list
                            Vector3 localPoint = m_observedTransform.InverseTransformPoint(
                                new Vector3(pX, pY, pZ));
                            points.Add(localPoint);
                        }
            }

            return points;
        }

        /// <summary>
        /// Tests whether a given point is inside a collider.
        /// The way this is done is by raycasting from multiple directions towards the
        /// point. Only if every one of these tests hits the collider do we return true.
        /// </summary>
        private static bool PointIsInsideMeshCollider(Collider c, Vector3 p)
        {
            // Raycast the six directions from and to p
            Vector3[] directions = new[]
                        {
                            Vector3.up,
                            Vector3.down,

                            Vector3.left,
                            Vector3.right,

                            Vector3.forward,
                            Vector3.back,
                        };

            foreach (Vector3 dir in directions)
            {
                RaycastHit hit;
                // WATER_DENSITY doubles as the ray length here, so each ray starts 1000 units away
                // and must hit before reaching p.
                Ray ray = new Ray(p - dir * WATER_DENSITY, dir);
                if (!c.Raycast(ray, out hit, WATER_DENSITY))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Retrieves the first and second point that are closest to each other in a 
        /// given points list
        /// </summary>
        private static void FindClosestPoints(IList<Vector3> list, out int firstIndex, out int secondIndex)
        {
            // Brute-force O(n^2) pair search. The overall max distance is tracked but not used.
            float closestMinDist = Single.MaxValue, overallMaxDist = Single.MinValue;
            firstIndex = 0;
            secondIndex = 1;

            for (int i = 0; i < list.Count - 1; i++)
            {
                for (int j = i + 1; j < list.Count; j++)
                {
                    float distance = Vector3.Distance(list[i], list[j]);

                    if (distance < closestMinDist)
                    {
                        closestMinDist = distance;
                        firstIndex = i;
                        secondIndex = j;
                    }

                    if (distance > overallMaxDist)
                        overallMaxDist = distance;
                }
            }
        }

        /// <summary>
        /// Welds a list containing points together with other points that are close to each other.
        /// This will replace the points and reduce the points count, while attempting to minimize
        /// visual differences if possible
        /// </summary>
        private static void WeldPoints(IList<Vector3> list, int targetCount)
        {
            // Lists of two or fewer points, or a target below 2, are left as they are.
            if (list.Count <= 2 || targetCount < 2)
                return;

            // Keep removing points until we reach the target count
            while (list.Count > targetCount)
            {
                int indexA, indexB;
                FindClosestPoints(list, out indexA, out indexB);

                // Obtain the average between the values
                Vector3 avg = (list[indexA] + list[indexB]) * 0.5f;

                // Remove the old points
                list.RemoveAt(indexB);
                list.RemoveAt(indexA);

                // Add the new point
                list.Add(avg);
            }
        }

        /// <summary>
        /// Takes this boat's position and calculates the Y level of water.
        /// Based on how the boat has its origin point set up, this will work either 
        /// underwater or over it.
        /// </summary>
        private float GetWaterLevel(Vector3 position)
        {
            // The surface is the highest top of the water colliders the detector occupies.
            float level = float.MinValue;
            foreach (Collider water in m_observedDetector.OccupiedWaterColliders)
                level = Mathf.Max(level, water.bounds.max.y);
            return level;
        }

    }
}
