/*
 * An image effect that blits through its shader's material, or copies the image unchanged when its
 * resources fail.
 */
using UnityEngine;

namespace Miviro.Engine
{
	/// <summary>
	/// Edge antialiasing; finds edges from the depth texture.
	/// </summary>
	public class AntialiasPostprocessBehavior : PostprocessBehavior
	{
		public Shader m_shader;
		private Material m_material;

		protected override bool CheckResources()
		{
			CheckSupport(true);
			m_material = CheckShaderAndCreateMaterial(m_shader, m_material);
			return m_isSupported;
		}

		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			if (!CheckResources())
			{
				// Unsupported hardware still gets the source copied through, so the image isn't
				// lost.
				Graphics.Blit(source, destination);
				return;
			}
			Graphics.Blit(source, destination, m_material);
		}
	}
}
