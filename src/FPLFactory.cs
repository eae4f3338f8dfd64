using UnityEngine;

/*
 * Factory Class to build certain classes in one place, used to reduce
 * Platform specific code in the actual game scripts. 
 */ 
public class FPLFactory {
	
	public static SystemServices GetSystemService() {
		return new SimpleServices();
	}

	public static InputSystemBase GetInputSystem() {

#if TEGRA_NVIDIA_ANDROID_PLATFORM
		return new FPLAndroidInputSystem();
#else
        return new FPLAndroidInputSystem();
#endif
		
	}
	
	public static Miviro.Engine.Bll.DlcService CreateDlcService(){
		return new FPLDLCAndroidService();
	}
		

	public static GamestateSerializer CreateGamestateSerializer() {

#if TEGRA_NVIDIA_ANDROID_PLATFORM
        return new JSONSerializer();
#else
        return new JSONSerializer();
#endif
    }
}
