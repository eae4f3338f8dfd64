using UnityEngine;

/// <summary>
/// The movie player for Android: plays the movie through the video player plug-in on the player's
/// object, with the insight's audio track.
/// </summary>
public class FPLAndroidMoviePlayer : MIVIRO.GenericMoviePlayer
{
	private MediaPlayerCtrl m_mediaPlayer;

	public override bool Load(string path, string file)
	{
		if (!base.Load(path, file))
		{
			return false;
		}

		m_mediaPlayer = GetComponent<MediaPlayerCtrl>();
		if (m_mediaPlayer == null)
		{
			m_mediaPlayer = gameObject.AddComponent<MediaPlayerCtrl>();
		}
		m_mediaPlayer.Play(path + file);
		Play();
		return true;
	}

	public override void Play()
	{
		if (this.audio)
		{
			this.audio.Play();
		}
	}

	public override void Close()
	{
		base.Close();
		if (m_mediaPlayer != null)
		{
			m_mediaPlayer.Stop();
		}
	}

	public override bool IsPlaying()
	{
		return m_mediaPlayer != null && m_mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING;
	}

	/// <summary>
	/// Without a loaded movie this answers as the base player does, so callers never block.
	/// </summary>
	public override bool HasEnded()
	{
		if (m_mediaPlayer == null)
		{
			return base.HasEnded();
		}
		return m_mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END;
	}

	public override float PositionSeconds()
	{
		return m_mediaPlayer != null ? m_mediaPlayer.GetPosition() : 0.0f;
	}

	public override float AmountViewed()
	{
		float length = m_mediaPlayer != null ? m_mediaPlayer.GetLength() : 0.0f;
		return length > 0.0f ? Mathf.Clamp01(PositionSeconds() / length) : 0.0f;
	}
}
