/*
 * Path-following settings: speed, whether to orient, and progress as a percentage.
 */
using UnityEngine;

public class PathController : MonoBehaviour
{
	public float speed = 1.0f;
	public bool Orienting { get; set; }
	public float PathPercentage { get; set; }
}
