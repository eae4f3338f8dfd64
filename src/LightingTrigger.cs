/*
 * Fades the scene's first lightmap slot from the lightmaps present at Start toward the assigned
 * near and far lightmaps over `duration` seconds. Start records those originals and binds each
 * original and its target into a blend material. A trigger entry (unless the base class skipped
 * the actor or found no triggering object) or the space key restarts the LightmapTransition
 * coroutine. Each frame that coroutine raises the blend factor, renders each original through its
 * material and reads the result into new textures that replace slot 0.
 */
using UnityEngine;
using System.Collections;

public class LightingTrigger : TriggerBase {
	
	public Texture2D m_lightmapNear, m_lightmapFar;
	public Material m_blendShaderNear, m_blendShaderFar;
	public float duration = 5.0f;
	private Texture2D m_lightmapNearOriginal, m_lightmapFarOriginal;
		
	protected override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter(other);
		if (m_skippedActor)
			return;
		if(!m_currentTriggeringObj) return;
		// Stopping by name only stops coroutines that were started by name, which is why both
		// calls use the string; a restart begins again at blend 0.
		StopCoroutine("LightmapTransition");
		StartCoroutine("LightmapTransition");
	}
	
	protected override void Start() 
	{
		base.Start();
		LightmapData[] lightmapData = LightmapSettings.lightmaps;
		// Start indexes slot 0, so the scene needs at least one lightmap or this throws.
		m_lightmapFarOriginal = lightmapData[0].lightmapFar;
		m_lightmapNearOriginal = lightmapData[0].lightmapNear;
		
		m_blendShaderNear.SetTexture("_MainTex", m_lightmapNearOriginal);
		m_blendShaderNear.SetTexture("_Texture2", m_lightmapNear);
		
		m_blendShaderFar.SetTexture("_MainTex", m_lightmapFarOriginal);
		m_blendShaderFar.SetTexture("_Texture2", m_lightmapFar);
	}
	
	protected override void Update()
	{
		if(Input.GetKeyDown("space")) {
			StopCoroutine("LightmapTransition");
			StartCoroutine("LightmapTransition");
		}
		base.Update();
	}
	
	IEnumerator  LightmapTransition() 
	{
		float blend = 0f;
		
		while(blend < 1f) 
		{
			// Each frame replaces slot 0 in a copy of the lightmap array; the other slots are kept.
			LightmapData[] lightmapData = (LightmapData[])LightmapSettings.lightmaps.Clone();
			LightmapData replaced = lightmapData[0];
			lightmapData[0] = new LightmapData();
			
			// With duration 5 and frames of about 0.0167 seconds, each frame adds about 0.0033, so
			// the fade takes about 300 frames. The clamp makes the last frame render exactly 1,
			// after which the loop ends.
			blend += Time.deltaTime / duration;
			if (blend > 1.0f)
				blend = 1.0f;
			
			Debug.Log("Light map update: lerp=" + blend);
			
			m_blendShaderNear.SetFloat("_Blend", blend);
			m_blendShaderFar.SetFloat("_Blend", blend);
			
			RenderTexture blendedNearRender = new RenderTexture(m_lightmapNear.width, m_lightmapNear.height, 0);
			RenderTexture blendedFarRender = new RenderTexture(m_lightmapFar.width, m_lightmapFar.height, 0);
			
			Graphics.Blit(m_lightmapNearOriginal, blendedNearRender, m_blendShaderNear);
			Graphics.Blit(m_lightmapFarOriginal, blendedFarRender, m_blendShaderFar);
			
			// ReadPixels copies from whichever render texture is active, so each target must be
			// made active before its read.
			RenderTexture.active = blendedNearRender;
			Texture2D blendedNear = new Texture2D(m_lightmapNear.width, m_lightmapNear.height);
			blendedNear.ReadPixels(new Rect(0,0,blendedNearRender.width, blendedNearRender.height), 0, 0);
			blendedNear.Apply();
			
			RenderTexture.active = blendedFarRender;
			Texture2D blendedFar = new Texture2D(m_lightmapFar.width, m_lightmapFar.height);
			blendedFar.ReadPixels(new Rect(0,0,blendedFarRender.width, blendedFarRender.height), 0, 0);
			blendedFar.Apply();
			RenderTexture.active = null;
			Destroy(blendedNearRender);
			Destroy(blendedFarRender);
			
			lightmapData[0].lightmapNear = blendedNear;
			lightmapData[0].lightmapFar = blendedFar;
			
			// The blended textures this replaces are freed; the originals are kept.
			LightmapSettings.lightmaps = lightmapData;
			// When a transition restarts, the first frame finds the previous run's blended
			// textures in slot 0 and frees them here.
			if (replaced.lightmapNear != m_lightmapNearOriginal)
				Destroy(replaced.lightmapNear);
			if (replaced.lightmapFar != m_lightmapFarOriginal)
				Destroy(replaced.lightmapFar);
			
			// Yielding null waits one frame before the next blend step.
			yield return null;
		}
	}
}
