using UnityEngine;

/// <summary>
/// A character's interaction with an object; enabled from Begin until EndInteraction.
/// </summary>
public class InteractiveBehavior : MonoBehaviour
{
	public AnimController m_animCtrl;
	public GameObject m_interactiveObject;

	protected virtual void Update()
	{
	}

	public virtual bool Begin(GameObject obj, InteractionTrigger trigger)
	{
		if (m_animCtrl == null)
		{
			m_animCtrl = GetComponent<AnimController>();
		}
		m_interactiveObject = obj;
		enabled = m_animCtrl != null;
		return enabled;
	}

	public virtual void End()
	{
	}

	protected void EndInteraction()
	{
		m_interactiveObject = null;
		enabled = false;
	}
}
