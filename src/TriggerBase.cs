using UnityEngine;

/// <summary>
/// A trigger that characters set off; characters of the skipped types are noted but do not
/// trigger it.
/// </summary>
public class TriggerBase : MonoBehaviour
{
	public ActorType[] m_skippedActorTypes = new ActorType[0];

	protected GameObject m_currentTriggeringObj;
	protected GameObject m_skippedActor;

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		m_currentTriggeringObj = null;
		m_skippedActor = null;

		AnimController character = other.gameObject.GetComponent<AnimController>();
		if (character == null)
		{
			return;
		}

		ActorType actor = character is FoxAnimController ? ActorType.Fox : ActorType.Girl;
		if (System.Array.IndexOf(m_skippedActorTypes, actor) >= 0)
		{
			m_skippedActor = character.gameObject;
		}
		else
		{
			m_currentTriggeringObj = character.gameObject;
		}
	}
}
