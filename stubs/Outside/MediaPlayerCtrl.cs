// Stand-in for a video player plug-in (a device): it plays from when it is enabled, or from when
// it is given a file, for m_length seconds, then reports END; Stop holds it at STOPPED. It reads
// no video file.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public float m_length; // host side: the video's length in seconds
	public string m_file; // host side: the file it was last given
	private float m_startTime = -1f;
	private float m_stopTime = -1f;

	private void OnEnable()
	{
		m_startTime = Time.time;
	}

	public void Play(string file)
	{
		m_file = file;
		m_startTime = Time.time;
		m_stopTime = -1f;
	}

	public void Stop()
	{
		m_stopTime = Time.time;
	}

	public float GetPosition()
	{
		if (m_startTime < 0f)
			return 0f;
		return Mathf.Min((m_stopTime < 0f ? Time.time : m_stopTime) - m_startTime, m_length);
	}

	public float GetLength()
	{
		return m_length;
	}

	public MEDIAPLAYER_STATE GetCurrentState()
	{
		if (!enabled || m_startTime < 0f)
			return MEDIAPLAYER_STATE.NOT_READY;
		if (m_stopTime >= 0f)
			return MEDIAPLAYER_STATE.STOPPED;
		return Time.time - m_startTime < m_length ? MEDIAPLAYER_STATE.PLAYING : MEDIAPLAYER_STATE.END;
	}
}
