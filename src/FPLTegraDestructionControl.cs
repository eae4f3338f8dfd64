/*
 * At Start, destroys its GameObject on chosen Tegra SoC families: destroyK1 matches T1 or T4,
 * destroyX1 matches T9, and any family ordered below T4 is always destroyed.
 */
using UnityEngine;

public class FPLTegraDestructionControl : MonoBehaviour {

	public bool destroyK1 = false;
	public bool destroyX1 = false;
	
	// Use this for initialization
	void Start () {
		if( destroyK1 && (nvsyscaps.SocFamily == nvsyscaps.Nv_TegraSocFamily.NV_SOC_FMLY_T1_XXX || nvsyscaps.SocFamily == nvsyscaps.Nv_TegraSocFamily.NV_SOC_FMLY_T4_XXX) ){ 
			Destroy(this.gameObject); 
			Debug.Log("DESTROY K1"); 
		}
		
		else if( destroyX1 && (nvsyscaps.SocFamily == nvsyscaps.Nv_TegraSocFamily.NV_SOC_FMLY_T9_XXX) ) { 
			Destroy(this.gameObject); 
			Debug.Log("DESTROY X1"); 
		}
		
		// Runs even after a branch above destroyed the object; Destroy is deferred to the frame's
		// end, so both messages can log.
		if(nvsyscaps.SocFamily < nvsyscaps.Nv_TegraSocFamily.NV_SOC_FMLY_T4_XXX) { 
			Destroy(this.gameObject); 
			Debug.Log("LOWER FAM"); 
		}
	} 
}
