/*
 * On Start, sets screen sleep and orientation rules by device model, optionally strips image
 * effects, caps frame rate by model, then unloads unused assets and forces a garbage collection.
 * Pausing the app also pauses the game.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Miviro.Engine;

public class FPLForwardCamera : MonoBehaviour {
	
	void Start()
	{
		// This value is overwritten below, so the sleep setting that lasts comes from the
		// coroutine or NeverSleep.
		Screen.sleepTimeout = FPLDeviceCapabilities.GetDefaultSleepTimeoutSeconds();

		// This exact model string turns off autorotation to all four orientations, locking the
		// current one.
		if( SystemInfo.deviceModel.Equals( "NVIDIA Shield" )){
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
		}

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// The SHIELD Console keeps NeverSleep for good; other devices, except in the Credits
		// level, cycle through SleepTimeoutCoroutine.
		if( SystemInfo.deviceModel != "NVIDIA SHIELD Console" )
		{
			if( !Application.loadedLevelName.Equals("Credits") )
			{
				StartCoroutine( SleepTimeoutCoroutine() );
			}
		}
		
		if( FPLTestingSettings.ForceDisableAllImageEffects() )
		{
			Destroy( GetComponentInChildren<DepthOfField34>() );
			Destroy( GetComponentInChildren<AntialiasPostprocessBehavior>() );
			Destroy( GetComponentInChildren<OutlineGlowEffectScript>() );
			Destroy( GetComponentInChildren<VignettePostprocessBehavior>() );
		}
		Debug.Log ("SystemInfo.deviceModel = " + SystemInfo.deviceModel );
		// The SHIELD Tablet is capped at 30 frames per second, every other model at 60.
		if(SystemInfo.deviceModel == "NVIDIA SHIELD Tablet"){
			Application.targetFrameRate = 30;
		}else{
			Application.targetFrameRate = 60;
		}
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Loops while this behaviour runs: NeverSleep for 120 seconds on these devices, then
	/// SystemSetting for 10 seconds, so the system gets a short window to sleep.
	/// </summary>
	private IEnumerator SleepTimeoutCoroutine(){

		while( true )
		{
			//keep the screen awake
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			yield return new WaitForSeconds( FPLDeviceCapabilities.GetDefaultSleepTimeoutSeconds() );
			//but then let the system set one for a moment
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			yield return new WaitForSeconds( 10 );
		}

	}

	/// <summary>
	/// Unity calls this on both pause and resume; pauseStatus is ignored, so resuming also leaves
	/// the game paused.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		GamestateManager.Instance.SetPaused( true, true );
	 }
}
