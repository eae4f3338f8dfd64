using UnityEngine;

/// <summary>
/// The character's velocity, measured from how far it moved in the last frame.
/// </summary>
public class CharacterVelocity : MonoBehaviour
{
	private Vector3 m_lastPosition;
	private Vector3 m_velocity;

	private void Start()
	{
		m_lastPosition = transform.position;
	}

	private void Update()
	{
		if (Time.deltaTime > 0.0f)
		{
			m_velocity = (transform.position - m_lastPosition) / Time.deltaTime;
		}
		m_lastPosition = transform.position;
	}

	public Vector3 GetVelocity()
	{
		return m_velocity;
	}
}
