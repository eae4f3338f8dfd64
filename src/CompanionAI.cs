/*
 * A companion's AI switch and its state, Follow or Automaton, with one query for each state.
 */
using UnityEngine;

public class CompanionAI : MonoBehaviour
{
	public enum State
	{
		Follow,
		Automaton
	}

	public bool AIEnabled = true;
	public State m_state = State.Follow;

	public bool IsInAutomatonState()
	{
		return m_state == State.Automaton;
	}

	public bool IsInFollowState()
	{
		return m_state == State.Follow;
	}
}
