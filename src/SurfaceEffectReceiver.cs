using UnityEngine;

/// <summary>
/// The kind of surface an object has, for the effects that touch it.
/// </summary>
public class SurfaceEffectReceiver : MonoBehaviour
{
	public SurfaceEffectTable.SurfaceType m_surfaceType = SurfaceEffectTable.SurfaceType.Default;

	public SurfaceEffectTable.SurfaceType GetSurfaceType(Vector2 uv)
	{
		return m_surfaceType;
	}
}
