/// <summary>
/// Water deformation is reported as supported on every platform.
/// </summary>
public class PlatformCaps
{
	public static bool SupportsWaterDeformation()
	{
		return true;
	}
}
