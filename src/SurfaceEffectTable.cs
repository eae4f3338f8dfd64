/// <summary>
/// Surface kinds for surface effects: default or water.
/// </summary>
public class SurfaceEffectTable
{
	public enum SurfaceType
	{
		Default,
		Water
	}
}
