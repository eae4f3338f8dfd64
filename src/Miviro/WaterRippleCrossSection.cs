/*
 * Bends the edge of a separate cross-section mesh to follow a WaterRippleSurface. Each LateUpdate,
 * while the observed surface's renderer is visible, it asks the surface for m_bufferWidth height
 * samples. It then sets the y of the first m_bufferWidth vertices to their rest height plus the
 * sample times the surface's VertexOffsetScale. Awake, Start and LateUpdate do nothing on
 * platforms without water deformation support.
 */
using System;
using UnityEngine;

namespace MIVIRO
{
    [RequireComponent(typeof(MeshFilter))]
    public class WaterRippleCrossSection : MonoBehaviour
    {
        private const string sWaterRippleSurfaceMaterialPropertyHeightScale = "_Height";

        [SerializeField]
        private WaterRippleSurface m_observedWaterRippleSurfaceBehavior;
        [SerializeField]
        private Renderer m_observedWaterRippleSurfaceRenderer;

        private Mesh m_mesh;

        private Vector3[] m_srcMeshVertices;
        private Vector3[] m_dstMeshVertices;

        private float[] m_heightOffsets;

        /// <summary>
        /// The surface samples its own width at a stride of surfaceWidth / m_bufferWidth. For
        /// example, 128 surface columns read into 64 offsets take every second column.
        /// </summary>
        [SerializeField, Range(2, 1024)]
        private int m_bufferWidth = 128;

        private void Awake()
        {
            if (!PlatformCaps.SupportsWaterDeformation())
            {
                return;
            }

            if (m_observedWaterRippleSurfaceBehavior == null)
            {
                throw new ArgumentNullException("m_observedWaterRippleSurfaceBehavior");
            }
            if (m_observedWaterRippleSurfaceRenderer == null)
            {
                throw new ArgumentNullException("m_observedWaterRippleSurfaceRenderer");
            }
        }

        private void Start()
        {
            if (!PlatformCaps.SupportsWaterDeformation())
            {
                return;
            }

            // Reading MeshFilter.mesh yields a per-object mesh instance, which OnDestroy destroys.
            // Editing it leaves the shared asset untouched.
            m_mesh = gameObject.GetComponent<MeshFilter>().mesh;
            if(m_mesh == null)
            {
                throw new ArgumentNullException("m_mesh");
            }

            // Each read of vertices returns a new array. m_srcMeshVertices therefore keeps the
            // rest positions while m_dstMeshVertices is rewritten each frame.
            m_srcMeshVertices = m_mesh.vertices;
            m_dstMeshVertices = m_mesh.vertices;

            m_heightOffsets = new float[m_bufferWidth];
        }

        private void LateUpdate()
        {
            if (!PlatformCaps.SupportsWaterDeformation())
            {
                return;
            }

            if (m_observedWaterRippleSurfaceRenderer.isVisible)
            {
                m_observedWaterRippleSurfaceBehavior.GetCrossSectionVertexOffsets(ref m_heightOffsets);
                float heightScale = m_observedWaterRippleSurfaceBehavior.VertexOffsetScale;

                // The mesh must have at least m_bufferWidth vertices; indices 0 to m_bufferWidth -
                // 1 are the ones moved.
                for (int i = 0; i < m_bufferWidth; ++i)
                {
                    m_dstMeshVertices[i].y = m_srcMeshVertices[i].y + m_heightOffsets[i] * heightScale;
                }
                m_mesh.vertices = m_dstMeshVertices;
            }
        }

        private void OnDestroy()
        {
            Destroy(m_mesh);
            m_mesh = null;

            m_observedWaterRippleSurfaceRenderer = null;
            m_observedWaterRippleSurfaceBehavior = null;
        }
    }
}
