// Stand-in for the engine's depth-of-field image effect: a camera component; nothing more is called.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DepthOfField34 : MonoBehaviour
{
}
