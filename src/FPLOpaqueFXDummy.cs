using UnityEngine;

//dummy effects just blit to the screen, this allows us to use the astray effects if it is disabled
// by the current version of unity

[ExecuteInEditMode]
[RequireComponent (typeof (Camera))]
[AddComponentMenu ("Image Effects/Opaque FX Dummy")]
public class FPLOpaqueFXDummy : MonoBehaviour {
	// Called when start
	protected virtual void Start () 
	{
		// Disable the image effect if the shader can't
		// run on the users graphics card
		
		if (!SystemInfo.supportsImageEffects) {
			// Turns itself off where image effects are not supported, so OnRenderImage never runs
			// there.
			enabled = false;
			return;
		}
	}

	/// <summary>
	/// Runs after opaque geometry and copies the image through unchanged.
	/// </summary>
	[ImageEffectOpaque] 
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit (source, destination);
	}
}
