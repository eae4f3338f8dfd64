using UnityEngine;

/// <summary>
/// Marks a character's renderers for the outline glow while enabled.
/// </summary>
public class OutlineGlowRenderer : MonoBehaviour
{
}
