/*
 * Answers fixed platform questions: fur is supported, custom video settings are not, and autoexec
 * file suffixes exist for demo and full builds. It also turns off vsync, picks a sleep timeout by
 * device model, and lists screen resolutions, falling back to a fixed list when the platform
 * reports none.
 */
using UnityEngine;
using System.Collections.Generic;

public class FPLDeviceCapabilities {

	public static bool SupportsFur(){
		return true;
	}
	

	public static bool SupportsCustomVideoSettings(){
		return false;
	}
	

	public static string GetAndroidDemoAutoexecSuffix(){
		return "/autoexec_android_demo.txt";
	}
	

    public static string GetAndroidAutoexecSuffix()
    {
        return "/autoexec_android.txt";
    }
	
	public static void SetupVideoSettings() {
		// With vSyncCount at 0, Unity paces frames by Application.targetFrameRate instead of the
		// display refresh.
		QualitySettings.vSyncCount = 0;
	}
	

	/// <summary>
	/// On the exact model string "NVIDIA SHIELD Console" this returns SleepTimeout.NeverSleep;
	/// every other device gets 120 seconds.
	/// </summary>
	public static int GetDefaultSleepTimeoutSeconds(){
		if( SystemInfo.deviceModel == "NVIDIA SHIELD Console" )
		{
			return SleepTimeout.NeverSleep;
		}
		return 120;
	}
	
	
	
	public static Resolution[] GetScreenResolutions() {
		var resolutions =Screen.resolutions;
		// An empty Screen.resolutions array leads to five 16:9 sizes, from 1920x1080 down to
		// 640x360.
		if (resolutions.Length > 0)
		{
			return resolutions;
		}
		
		List< Resolution > resolutionsList = new List< Resolution >();
		//make sure some basic resolutions are there (for debug or mobile)
		resolutionsList.Add( CreateResolution(1920, 1080) );
		resolutionsList.Add( CreateResolution(1600,900) );
		resolutionsList.Add( CreateResolution(1280,720) );
		resolutionsList.Add( CreateResolution(1024,576) );
		resolutionsList.Add( CreateResolution(640,360) );
		return resolutionsList.ToArray();
	}

	
	/// <summary>
	/// Only width and height are set; refreshRate keeps the struct default.
	/// </summary>
	private static Resolution CreateResolution(int width, int height){
		Resolution resolution = new Resolution();
		resolution.width = width;
		resolution.height = height;
		return resolution;
	}
	
}
