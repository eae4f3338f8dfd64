/*
 * Two public fields: whether root rotation is allowed, and a velocity.
 */
using UnityEngine;

public class ActorControllerRootMotion : MonoBehaviour
{
	public bool AllowRootRotation = true;
	public Vector3 velocity;
}
