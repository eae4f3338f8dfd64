using UnityEngine;

/// <summary>
/// Base of the characters' animation controllers.
/// </summary>
public class AnimController : MonoBehaviour
{
	private bool m_forwardDirection = true;
	private InputProxy m_inputProxy = new InputProxy();

	public bool IsForwardDirection
	{
		get { return m_forwardDirection; }
	}

	public InputProxy InputProxy
	{
		get { return m_inputProxy; }
	}

	public void ToggleFacingDirection()
	{
		m_forwardDirection = !m_forwardDirection;
	}

	/// <summary>
	/// Starts or stops the character's PathController.
	/// </summary>
	public void FollowPath(bool follow)
	{
		PathController path = GetComponent<PathController>();
		if (path != null)
		{
			path.enabled = follow;
		}
	}
}

/// <summary>
/// The requests the player's input makes of a character.
/// </summary>
public class InputProxy
{
	private bool m_interactStopRequested = false;

	public void RequestInteractStop()
	{
		m_interactStopRequested = true;
	}

	public bool IsInteractStopRequested(bool clear)
	{
		bool requested = m_interactStopRequested;
		if (clear)
		{
			m_interactStopRequested = false;
		}
		return requested;
	}
}
