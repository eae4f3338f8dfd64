/*
 * A trigger component holding one Transform, the wind grab point.
 */
using UnityEngine;

public class InteractionTrigger : MonoBehaviour
{
	public Transform m_windGrabPoint;
}
