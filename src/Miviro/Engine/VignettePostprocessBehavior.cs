using UnityEngine;

namespace Miviro.Engine
{
	/// <summary>
	/// Darkens the image's edges; needs HDR support when the camera renders in HDR.
	/// </summary>
	public class VignettePostprocessBehavior : PostprocessBehavior
	{
		public Shader m_shader;
		private Material m_material;

		protected override bool CheckResources()
		{
			CheckSupport(false, m_observedCamera.hdr);
			m_material = CheckShaderAndCreateMaterial(m_shader, m_material);
			return m_isSupported;
		}

		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			if (!CheckResources())
			{
				Graphics.Blit(source, destination);
				return;
			}
			Graphics.Blit(source, destination, m_material);
		}
	}
}
