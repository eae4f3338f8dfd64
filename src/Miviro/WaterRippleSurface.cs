/*
 * Simulates ripples in one of two modes. The GPU mode ping-pongs a 2D height field between two
 * float render textures; the CPU mode keeps a single row of heights and spreads it down the mesh.
 * Perturb queues Perturbance entries. While the renderer is visible, Update runs fixed steps of
 * mSimulationPeriod, each step consuming the queue, and then pushes the latest state to the
 * material or the mesh once. GetCrossSectionVertexOffsets exposes row 0 of that state. Awake
 * allocates only the resources of the mode mCpuCalcEnable selects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace MIVIRO
{
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(Renderer))]
    public class WaterRippleSurface : MonoBehaviour
    {
        private const string sWaterSimulationShaderParameterMainTex = "_MainTex";
        private const string sWaterSimulationShaderParameterPrevTex = "_PrevTex";
        private const string sWaterSimulationShaderParameterPerturbPosition = "_PerturbPosition";
        private const string sWaterSimulationShaderParameterPerturbRadius = "_PerturbRadius";
        private const string sWaterSimulationShaderParameterPerturbStrength = "_PerturbStrength";
        private const string sWaterSimulationShaderParameterDamping = "_Damping";
        private const string sWaterSimulationShaderParameterSleepThreshold = "_SleepThreshold";

        private const int sWaterSimulationShaderPassPerturb = 0;
        private const int sWaterSimulationShaderPassPropagate = 1;

        /// <summary>
        /// Property names on the renderer's material. In GPU mode, ValidateShaders requires both to
        /// exist.
        /// </summary>
        [SerializeField]
        private string mRenderShaderParameterBumpTex = "_BumpTex";
        [SerializeField]
        private string mRenderShaderParameterHeight = "_Height";

        [SerializeField]
        private Shader mWaterSimulationShader;

        [SerializeField, Range(0, 1)]
        private float mSimulationPeriod = 1 / 60.0f;

        [Range(0, 1), SerializeField]
        private float mDamping = 0.00375f;
        /// <summary>
        /// In CPU mode, new heights at or below this value become 0. In GPU mode the value is
        /// passed to the shader.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float mSleepThreshold = 0.005f;

        /// <summary>
        /// Columns of the simulation grid. CPU mode simulates one row of mBufferWidth values and
        /// uses mBufferHeight only to deform mesh rows.
        /// </summary>
        [SerializeField,Range(2, 1024)]
        private int mBufferWidth = 128;
        [SerializeField, Range(2, 1024)]
        private int mBufferHeight = 128;

        /// <summary>
        /// Selects the CPU path. The GPU render textures and materials are created only when this
        /// is false at Awake.
        /// </summary>
        [SerializeField]
        private bool mCpuCalcEnable = true;

        private Collider mCollider;
        private MeshFilter mMeshFilter;
        private Renderer mRenderer;

        private List<Perturbance> mPerturbances;
        private Timer mSimulationTimer;

        private Material mWaterSimulationMaterial;

        private RenderTexture mBuffer1;
        private RenderTexture mBuffer2;

        private Material mWaterRenderMaterial;
        private Texture2D mCrossSectionReadingTexture;

        private Mesh m_mesh;

        private Vector3[] m_srcMeshVertices;
        private Vector3[] m_dstMeshVertices;

        private float[] m_heightOffsets;

        public void Perturb(
            Bounds bounds,
            float strength)
        {
            Bounds colliderBounds = mCollider.bounds;

            // Guards the divisions by the collider's x extent; nothing is queued for a zero-width
            // collider.
            if (colliderBounds.size.x <= 0.0f)
            {
                return;
            }

            // Maps the bounds centre on the x/z plane into the collider's 0..1 UV space, and the
            // width into a radius relative to the collider width. For a collider spanning x 0..10
            // and z 0..20, bounds centred at (2.5, y, 15) with x size 2 give uv (0.25, 0.75) and
            // radius 2 / 10 * 0.5 = 0.1.
            Vector2 uv = new Vector2(
                (Mathf.Clamp(bounds.center.x, colliderBounds.min.x, colliderBounds.max.x) - colliderBounds.min.x) / (colliderBounds.max.x - colliderBounds.min.x),
                (Mathf.Clamp(bounds.center.z, colliderBounds.min.z, colliderBounds.max.z) - colliderBounds.min.z) / (colliderBounds.max.z - colliderBounds.min.z));
            float radius = bounds.size.x / colliderBounds.size.x * 0.5f;

            Perturb(uv, radius, strength);
        }

        public void Perturb(
            Vector2 uv,
            float radius,
            float strength)
        {
            // All queued values are clamped into range, with the radius floored at 0.01. Entries
            // wait until the next simulation step, and Update discards them while the surface is
            // not visible.
            uv.x = Mathf.Clamp(uv.x, 0, 1);
            uv.y = Mathf.Clamp(uv.y, 0, 1);
            radius = Mathf.Clamp(radius, 0.01f, 1);
            strength = Mathf.Clamp(strength, 0, 1);

            mPerturbances.Add(new Perturbance(uv, radius, strength));
        }

        public float VertexOffsetScale
        {
            get
            {
                // CPU mode always uses 0.5. GPU mode reads the height property from the render
                // material.
                float heightScale = 0.5f;
                if (mCpuCalcEnable == false)
                {
                    heightScale = mWaterRenderMaterial.GetFloat(mRenderShaderParameterHeight);
                }

                return heightScale;
            }
        }

        public void GetCrossSectionVertexOffsets(
            ref float[] result)
        {
            DebugTools.Assert(result.Length > 0);

            if (!mCpuCalcEnable)
            {
                // ReadPixels copies from the active render texture, so mBuffer1 (the latest state)
                // is made active for row 0 and the active target is reset afterwards. Only the
                // alpha channel is used as height.
                RenderTexture.active = mBuffer1;
                mCrossSectionReadingTexture.ReadPixels(
                    new Rect(0, 0, mBufferWidth, 1),
                    0,
                    0,
                    false);
                RenderTexture.active = null;

                Color[] colors = mCrossSectionReadingTexture.GetPixels();

                // Resamples mBufferWidth columns into result.Length entries by nearest index. With
                // 128 columns and 64 entries the stride is 2, so entry i reads column 2i. (int)(i
                // * stride) stays below mBufferWidth because i < result.Length. When result is
                // longer than the row, columns repeat.
                float stride = (float)mBufferWidth / result.Length;

                for (int i = 0; i < result.Length; ++i)
                {
                    result[i] = colors[(int)(i * stride)].a;
                }
            }
            else
            {
                float stride = (float)mBufferWidth / result.Length;

                for (int i = 0; i < result.Length; ++i)
                {
                    // CPU mode samples mCpuCalc1, which holds the newest heights after each step's
                    // swap.
                    result[i] = mCpuCalc1[(int)(i * stride)];
                }
            }
        }

        protected virtual void Awake()
        {
            mCollider = gameObject.GetComponent<Collider>();
            mMeshFilter = gameObject.GetComponent<MeshFilter>();
            mRenderer = gameObject.GetComponent<Renderer>();

            m_mesh = mMeshFilter.mesh;
            if (m_mesh == null)
            {
                throw new ArgumentNullException("mMeshFilter.mesh");
            }


            mPerturbances = new List<Perturbance>();

            if (!mCpuCalcEnable)
            {
                // Both materials are checked before any texture is created, so a missing shader
                // property fails here with ArgumentNullException.
                mWaterSimulationMaterial = new Material(mWaterSimulationShader);

                // mRenderer.material returns a per-renderer instance, which OnDestroy destroys.
                mWaterRenderMaterial = mRenderer.material;

                ValidateShaders(
                    mWaterSimulationMaterial,
                    mWaterRenderMaterial,
                    mRenderShaderParameterBumpTex,
                    mRenderShaderParameterHeight);

                mBuffer1 = new RenderTexture(mBufferWidth, mBufferHeight, 0, RenderTextureFormat.ARGBFloat);
                mBuffer2 = new RenderTexture(mBufferWidth, mBufferHeight, 0, RenderTextureFormat.ARGBFloat);

                // Both buffers start with the same clear colour, so the first propagation step
                // reads identical current and previous states.
                Color clearColor = new Color(0, 1, 0, 0);
                RenderTexture.active = mBuffer1;
                GL.Clear(true, true, clearColor);
                RenderTexture.active = null;

                RenderTexture.active = mBuffer2;
                GL.Clear(true, true, clearColor);
                RenderTexture.active = null;

                mCrossSectionReadingTexture = new Texture2D(mBufferWidth, 1);
            }
            else
            {
                mCpuCalc1 = new float[mBufferWidth];
                mCpuCalc2 = new float[mBufferWidth];
                for (int i = 0; i < mBufferWidth; i++)
                {
                    mCpuCalc1[i] = mCpuCalc2[i] = 0;
                }
            }
        }

        protected virtual void Start()
        {
            if (!mCpuCalcEnable)
            {
                // Damping and sleep threshold are sent to the shader only here, so later changes
                // to these fields do not reach GPU mode.
                mWaterSimulationMaterial.SetFloat(sWaterSimulationShaderParameterDamping, mDamping);
                mWaterSimulationMaterial.SetFloat(sWaterSimulationShaderParameterSleepThreshold, mSleepThreshold);
            }
            else
            {
                m_srcMeshVertices = m_mesh.vertices;
                m_dstMeshVertices = m_mesh.vertices;

                m_heightOffsets = new float[mBufferWidth];
            }


            mSimulationTimer = new Timer();
            mSimulationTimer.StartTiming();
        }

        protected virtual void Update()
        {
            if (mRenderer.isVisible)
            {
                bool wasUpdated = false;

                // Each pass of this loop advances the timer by one period and runs one step, so a
                // long frame can run several steps and a short one none. The renderer is updated
                // once afterwards, and only if at least one step ran.
                while (mSimulationTimer.HasElapsed(mSimulationPeriod))
                {
                    mSimulationTimer.AddPeriod(mSimulationPeriod);

                    if (mCpuCalcEnable == false)
                    {
                        UpdateSimulation();
                    }
                    else
                    {
                        CpuUpdateSimulation();
                    }
                    wasUpdated = true;
                }

                if (wasUpdated)
                {
                    if (mCpuCalcEnable == false)
                    {
                        UpdateRenderer();
                    }
                    else
                    {
                        CpuUpdateRenderer();
                    }
                }
            }
            else
            {
                // While hidden, StartTiming is called again as in Start, and queued perturbances
                // are dropped. No old input is then applied when the surface becomes visible
                // again.
                mSimulationTimer.StartTiming();
                mPerturbances.Clear();
            }
        }

        protected virtual void OnDestroy()
        {
            mSimulationTimer = null;

            Destroy(mCrossSectionReadingTexture);
            mCrossSectionReadingTexture = null;

            Destroy(mBuffer2);
            mBuffer2 = null;

            Destroy(mBuffer1);
            mBuffer1 = null;

            Destroy(mWaterSimulationMaterial);
            mWaterSimulationMaterial = null;

            Destroy(mWaterRenderMaterial);
            mWaterRenderMaterial = null;

            mPerturbances.Clear();

            mCollider = null;
        }

        [StructLayout(LayoutKind.Sequential, Size = 1)]
        private struct Perturbance
        {
            public Perturbance(Vector2 uv, float radius, float strength)
                : this()
            {
                UV = uv;
                Radius = radius;
                Strength = strength;
            }

            public Vector2 UV { get; private set; }
            public float Radius { get; private set; }
            public float Strength { get; private set; }
        }

        /// <summary>
        /// Throws ArgumentNullException naming the first missing material or property. GPU mode
        /// therefore stops in Awake when a shader lacks a property that the simulation or rendering
        /// sets.
        /// </summary>
        private static void ValidateShaders(
            Material waterSimulationMaterial,
            Material waterRenderMaterial,
            string renderShaderParameterBumpTex,
            string renderShaderParameterHeight)
        {
            if (waterSimulationMaterial == null)
            {
                throw new ArgumentNullException("waterSimulationMaterial");
            }
            if (waterRenderMaterial == null)
            {
                throw new ArgumentNullException("waterRenderMaterial");
            }
            if (!waterSimulationMaterial.HasProperty(sWaterSimulationShaderParameterMainTex))
            {
                throw new ArgumentNullException(sWaterSimulationShaderParameterMainTex);
            }
            if (!waterSimulationMaterial.HasProperty(sWaterSimulationShaderParameterPrevTex))
            {
                throw new ArgumentNullException(sWaterSimulationShaderParameterPrevTex);
            }
            if (!waterSimulationMaterial.HasProperty(sWaterSimulationShaderParameterPerturbPosition))
            {
                throw new ArgumentNullException(sWaterSimulationShaderParameterPerturbPosition);
            }
            if (!waterSimulationMaterial.HasProperty(sWaterSimulationShaderParameterPerturbRadius))
            {
                throw new ArgumentNullException(sWaterSimulationShaderParameterPerturbRadius);
            }
            if (!waterSimulationMaterial.HasProperty(sWaterSimulationShaderParameterPerturbStrength))
            {
                throw new ArgumentNullException(sWaterSimulationShaderParameterPerturbStrength);
            }
            if (!waterSimulationMaterial.HasProperty(sWaterSimulationShaderParameterDamping))
            {
                throw new ArgumentNullException(sWaterSimulationShaderParameterDamping);
            }
            if (!waterSimulationMaterial.HasProperty(sWaterSimulationShaderParameterSleepThreshold))
            {
                throw new ArgumentNullException(sWaterSimulationShaderParameterSleepThreshold);
            }
            if (!waterRenderMaterial.HasProperty(renderShaderParameterBumpTex))
            {
                throw new ArgumentNullException(renderShaderParameterBumpTex);
            }
            if (!waterRenderMaterial.HasProperty(renderShaderParameterHeight))
            {
                throw new ArgumentNullException(renderShaderParameterHeight);
            }
        }

        private static void SwapBuffers(ref RenderTexture bufferA, ref RenderTexture bufferB)
        {
            RenderTexture tempBuffer = bufferA;
            bufferA = bufferB;
            bufferB = tempBuffer;
        }

        private void UpdateSimulation()
        {
            // Apply perturbances.
            for (int i = 0; i < mPerturbances.Count; ++i)
            {
                // Set render target.
                mWaterSimulationMaterial.SetTexture(sWaterSimulationShaderParameterMainTex, mBuffer1);

                // Set shader parameters.
                mWaterSimulationMaterial.SetVector(sWaterSimulationShaderParameterPerturbPosition, mPerturbances[i].UV);
                mWaterSimulationMaterial.SetFloat(sWaterSimulationShaderParameterPerturbRadius, mPerturbances[i].Radius);
                mWaterSimulationMaterial.SetFloat(sWaterSimulationShaderParameterPerturbStrength, mPerturbances[i].Strength);

                // Apply perturbance.
                Graphics.Blit(mBuffer1, mBuffer1, mWaterSimulationMaterial, sWaterSimulationShaderPassPerturb);
            }
            // Each queued entry has been applied by its own in-place blit on mBuffer1, so the
            // queue is emptied before propagating.
            mPerturbances.Clear();

            // Set render target.
            mWaterSimulationMaterial.SetTexture(sWaterSimulationShaderParameterMainTex, mBuffer1);
            // Pass 1 reads the current state from mBuffer1 and the previous one from mBuffer2, and
            // writes the new state over mBuffer2. The swap then makes mBuffer1 the newest state
            // and mBuffer2 the one before it.
            mWaterSimulationMaterial.SetTexture(sWaterSimulationShaderParameterPrevTex, mBuffer2);

            // Simulate.
            Graphics.Blit(mBuffer1, mBuffer2, mWaterSimulationMaterial, sWaterSimulationShaderPassPropagate);

            // Swap buffers.
            SwapBuffers(ref mBuffer1, ref mBuffer2);
        }

        private void UpdateRenderer()
        {
            // Uses mBuffer1, which holds the latest state after the swap, as the cross-section does.
            mWaterRenderMaterial.SetTexture(mRenderShaderParameterBumpTex, mBuffer1);
        }

        /// <summary>
        /// Row heights for CPU mode. mCpuCalc1 is the newest step and mCpuCalc2 the one before;
        /// they are swapped after every step.
        /// </summary>
        float[] mCpuCalc1, mCpuCalc2;

        private void CpuUpdateSimulation()
        {
            // Apply perturbances.
            float perturbanceHeight = 0.375f;

            for (int i = 0; i < mPerturbances.Count; ++i)
            {
                // A perturbance raises every column within Radius of UV.x by Strength * 0.375;
                // UV.y is not used here. For 128 columns, uv.x 0.5 and radius 0.1, columns
                // (int)(0.4 * 127) = 50 through (int)(0.6 * 127) = 76 rise by 0.375 at strength 1.
                int n_min = (int)(Mathf.Clamp01(mPerturbances[i].UV.x - mPerturbances[i].Radius) * (mBufferWidth - 1));
                int n_max = (int)(Mathf.Clamp01(mPerturbances[i].UV.x + mPerturbances[i].Radius) * (mBufferWidth - 1));
                for (int j = n_min; j <= n_max; j++)
                {
                    mCpuCalc1[j] += mPerturbances[i].Strength * perturbanceHeight;
                }
            }
            mPerturbances.Clear();

            // The neighbour sum is scaled by 2/3, that is, twice the average of three cells. Edge
            // cells reuse their own value for the missing neighbour.
            float neighbourSumScale = 1 / 1.5f;
            float inverseDamping = 1 - mDamping;

            for (int j = 0; j < mBufferWidth; j++)
            {
                float cur = mCpuCalc1[j];
                float leftCur = j > 0 ? mCpuCalc1[j - 1] : cur;
                float rightCur = j < (mBufferWidth - 1) ? mCpuCalc1[j + 1] : cur;

                float allCurAve = (leftCur + cur + rightCur) * neighbourSumScale;
                // mCpuCalc2[j] is read before it is overwritten, and only mCpuCalc1 neighbours are
                // read, so the new state can share that array in any order.
                float prev = -mCpuCalc2[j];

                float diffAlt = (allCurAve + prev) * inverseDamping;
                // Results at or below mSleepThreshold, negative ones included, are stored as 0, so
                // heights never go below 0. Example with all three cells at 0.375 and previous 0:
                // (1.125 * 2/3) * (1 - 0.00375) = 0.7471875.
                mCpuCalc2[j] = diffAlt > mSleepThreshold ? diffAlt : 0;
            }

            float[] tmpBuffer = mCpuCalc1;
            mCpuCalc1 = mCpuCalc2;
            mCpuCalc2 = tmpBuffer;
        }

        private void CpuUpdateRenderer()
        {
            GetCrossSectionVertexOffsets(ref m_heightOffsets);

            float heightScale = VertexOffsetScale;

            for (int j = 0; j < mBufferHeight; j++)
            {
                // Lerp(0, 1, t) equals t here, so row j gets 0.5 * (1 - j / mBufferHeight). With
                // 128 rows, row 0 moves by the full 0.5 per unit height, row 64 by 0.25 and row
                // 127 by about 0.004.
                float rowHeightScale = heightScale * Mathf.Lerp(0, 1, (1 - (float)j / (mBufferHeight)));
                for (int i = 0; i < mBufferWidth; ++i)
                {
                    // The mesh must store at least mBufferHeight rows of mBufferWidth vertices, so
                    // that vertex j * mBufferWidth + i lies in row j, column i. Every row follows
                    // the same simulated row.
                    m_dstMeshVertices[j * mBufferWidth + i].y = m_srcMeshVertices[j * mBufferWidth + i].y + m_heightOffsets[i] * rowHeightScale;
                }
            }
            m_mesh.vertices = m_dstMeshVertices;
        }
    }
}
