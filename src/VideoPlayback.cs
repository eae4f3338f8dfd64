using UnityEngine;

/// <summary>
/// The video playback screen with its controls.
/// </summary>
public class VideoPlayback : MonoBehaviour
{
	public GameObject m_controls;

	public void Close()
	{
		if (m_controls != null)
		{
			m_controls.SetActive(false);
		}
	}
}
