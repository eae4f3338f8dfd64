// Stand-in for a video player plug-in (a device): it plays from when it is enabled for m_length
// seconds, then reports END.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public float m_length; // host side: the video's length in seconds
	private float m_startTime = -1f;

	private void OnEnable()
	{
		m_startTime = Time.time;
	}

	public MEDIAPLAYER_STATE GetCurrentState()
	{
		if (!enabled || m_startTime < 0f)
			return MEDIAPLAYER_STATE.NOT_READY;
		return Time.time - m_startTime < m_length ? MEDIAPLAYER_STATE.PLAYING : MEDIAPLAYER_STATE.END;
	}
}
