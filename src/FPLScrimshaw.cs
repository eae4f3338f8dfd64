/*
 * Keeps the screen awake while alive and restores the default sleep timeout when destroyed.
 */
using UnityEngine;

public class FPLScrimshaw : MonoBehaviour {

	void Awake () {
	    Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	void OnDestroy()
	{
		Screen.sleepTimeout = FPLDeviceCapabilities.GetDefaultSleepTimeoutSeconds();
	}
	
}
