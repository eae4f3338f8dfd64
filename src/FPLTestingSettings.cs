using UnityEngine;

//Class to easily enable or disable testing features that we want available or not in a build
//all features need to be explicitely disabled by a user (no auto primove)
public class FPLTestingSettings {

	//forces the unlocked insights menu to always be available
	public static bool ShowInsightsOnPause(){
		return false;
	}
	
	//forces the game to run in demo mode
	public static bool ForceDemoMode(){
		return false;
	}
	
	//forces all chapters unlocked
	public static bool ForceUnlockAllChapters(){
		// All chapters unlock in every debug build.
		return Debug.isDebugBuild;
	}
	
	//forces allow the bola, regardless of what version.
	public static bool ForceAllowBola() {
		// Always true, so the bola is allowed in every build.
		return true;
	}
	
	//forces all image effects to be disabled
	public static bool ForceDisableAllImageEffects(){
		return false;
	}

	public static bool ForceShowMemoryAndFPS(){
		// Shown only in debug builds.
		return Debug.isDebugBuild;
	}
	
	/// <summary>
	/// The fur layer is the "Player" layer; NameToLayer returns -1 if that layer is not defined.
	/// </summary>
	static public int GetFurLayer(){
		return LayerMask.NameToLayer("Player");
	}
	static public int GetDefaultLayer(){
		return LayerMask.NameToLayer("Default");
	}
}
