/*
 * Abstract base for camera image effects. OnEnable caches the attached Camera, resets the support
 * flag and calls the subclass's CheckResources. CheckResources can use the helpers here to build
 * materials from shaders and test platform capabilities. A failed capability check, or an
 * unsupported shader in CheckShaderAndCreateMaterial, disables the component through NotSupported
 * and logs a warning through ReportAutoDisable. The HDR and DX11 flags are refreshed on every
 * CheckSupport call.
 */
using System;
using UnityEngine;

namespace Miviro.Engine {
	[RequireComponent(typeof(Camera))]
	[ExecuteInEditMode]
	public abstract class PostprocessBehavior : MonoBehaviour
	{	
		protected Camera m_observedCamera;
		protected bool m_isSupported = true;
		protected bool m_isHdrSupported = true;
		protected bool m_isDx11Supported = false;
		
		protected PostprocessBehavior() { }
		
		protected virtual void OnEnable() {
			m_observedCamera = gameObject.GetComponent<Camera>();
			m_isSupported = true;
			CheckResources ();
		}
		
		protected virtual void OnDisable() {
			m_observedCamera = null;
		}

		protected abstract bool CheckResources();
		
		/// <summary>
		/// Reuses m when it already uses shader s, and otherwise builds a new material. An
		/// unsupported shader disables the effect and returns null.
		/// </summary>
		protected Material CheckShaderAndCreateMaterial (Shader s, Material m) {
			if (s == null)
			{
				throw new ArgumentNullException("s");
			}
			
			if(!s.isSupported) {
				NotSupported();
				ReportAutoDisable();
				return null;
			}

			if(m != null && m.shader == s) {
				return m;
			}

			m = new Material(s);
			// DontSave keeps the runtime-created material from being saved with the scene, which
			// matters because the effect also runs in edit mode.
			m.hideFlags = HideFlags.DontSave;
			return m;
		}
		
		protected Material CreateMaterial (Shader s, Material m) {
			if (s == null)
			{
				throw new ArgumentNullException("s");
			}
			
			// Unlike CheckShaderAndCreateMaterial, an unsupported shader here just yields null and
			// leaves the component enabled.
			if(m != null && m.shader == s && s.isSupported)
				return m;

			if(!s.isSupported) {
				return null;
			}
			
			m = new Material(s);			
			m.hideFlags = HideFlags.DontSave;
			return m;
		}
		
		protected bool CheckSupport() {
			return CheckSupport(false);
		}
		
		protected bool CheckSupport(bool depthRequired) {
			m_isSupported = true;
			m_isHdrSupported = SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf);
			// Needs shader level 50 or higher and compute shader support.
			m_isDx11Supported = SystemInfo.graphicsShaderLevel >= 50 && SystemInfo.supportsComputeShaders;
			
			if(!SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures) {
				NotSupported();
				ReportAutoDisable();
				return false;
			}
			
			if(depthRequired && !SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth)) {
				NotSupported();
				ReportAutoDisable();
				return false;
			}
			
			if(depthRequired) {
				// Relies on m_observedCamera from OnEnable. OR-ing keeps depth modes already
				// requested on the same camera.
				m_observedCamera.depthTextureMode |= DepthTextureMode.Depth;
			}			
			
			return true;
		}
		
		protected bool CheckSupport(bool depthRequired, bool hdrRequired) {
			if (!CheckSupport(depthRequired))
				return false;
			
			// m_isHdrSupported was just refreshed by the inner CheckSupport call.
			if(hdrRequired && !m_isHdrSupported) {
				NotSupported();
				ReportAutoDisable();
				return false;
			}
			
			return true;
		}
		
		protected void NotSupported() {
			enabled = false;			
			m_isSupported = false;
		}
		
		protected void ReportAutoDisable() {
            Logging.LogWarning("The image effect " + this.ToString() + " has been disabled as it's not supported on the current platform.");
		}
	}
}
