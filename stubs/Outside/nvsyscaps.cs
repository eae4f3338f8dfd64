// Stand-in for the NVIDIA device-capability plug-in: the device reports whatever SoC family the host sets.
#pragma warning disable CS8981
public static class nvsyscaps
{
	public enum Nv_TegraSocFamily
	{
		NV_SOC_FMLY_UNKNOWN,
		NV_SOC_FMLY_T4_XXX,
		NV_SOC_FMLY_T1_XXX,
		NV_SOC_FMLY_T9_XXX
	}

	public static Nv_TegraSocFamily SocFamily
	{
		get;
		set; // host side: not in the real library
	}
}
