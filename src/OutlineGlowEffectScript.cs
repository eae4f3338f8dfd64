using UnityEngine;

/// <summary>
/// Camera image effect drawing the outline glow, at OutlineStrength.
/// </summary>
public class OutlineGlowEffectScript : MonoBehaviour
{
	public float OutlineStrength = 0.0f;
}
