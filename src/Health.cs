/*
 * Health that damage lowers, clamped at zero: 30 damage at 20 leaves 0.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
	public float m_health = 100.0f;

	public void ApplyDamage(float damage)
	{
		m_health = Mathf.Max(0.0f, m_health - damage);
	}
}
