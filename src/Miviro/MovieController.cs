/*
 * Holds the shared movie-player setup. Load attaches a voice audio clip, localizes and pads the
 * playback control labels, parses subtitles and hands the player and subtitles to the
 * DialogManager. Close undoes the DialogManager hookup, closes and destroys the playback object
 * and stops the audio. The base playback queries report a movie that has ended and is not playing,
 * and the four platform subclasses add nothing, so they behave like the base.
 */
using System;

using UnityEngine;

namespace MIVIRO
{
	public class GenericMoviePlayer : MonoBehaviour
	{
		public TextAsset m_dfxpFile;
		public TextAsset m_srtFile;
		public GameObject m_gameObject;
		public VideoPlayback m_playback;
		public string m_movieTexture;

		protected DialogManager.Subtitle[] m_subtitles;

		public virtual bool Load(string path, string file)
		{
			if (m_playback == null)
			{
				Logging.LogError("Video Playback Object not found");
				return false;
			}

			// The track name is the file name up to its first dot, so "intro.ogv" loads
			// InsightAudioTracks/intro; file must contain a dot.
			string track = "InsightAudioTracks/" + file.Substring(0, file.IndexOf("."));
			Logging.Log("loading audio track: " + track);

			var clip = Resources.Load<AudioClip>(track);

			// audio
			if (this.audio == null)
			{
				Logging.LogError("AudioSource is null for Insight");
			}
			else if (clip == null)
			{
				Logging.LogError("AudioClip is null!");
			}
			else
			{
				Logging.Log("AudioClip for Insight loaded successfully!");
				this.audio.clip = clip;
				// The clip plays at half the Master/Menu/Voice category volume.
				this.audio.volume = AudioController.GetCategoryVolume("Master/Menu/Voice") * 0.5f;
			}

			// localize the control labels and pad them with trailing spaces
			if (m_playback.m_controls != null)
			{
				var labels = m_playback.m_controls.GetComponentsInChildren<UILabel>();
				foreach (var label in labels)
				{
					PlatformUtils.PlatformLocalize(label);
					label.text = label.text + "   ";
				}
			}

			// load subtitles files
			if (m_srtFile != null)
			{
				// An SRT file takes precedence over DFXP; with neither, m_subtitles keeps its
				// previous value.
				m_subtitles = DialogManager.ParseSubtitlesSrt(m_srtFile.text);
			}
			else if (m_dfxpFile != null)
			{
				m_subtitles = DialogManager.ParseSubtitlesDfxp(m_dfxpFile.text);
			}

			var dialogMgr = Game.Acquire<DialogManager>();
			if (dialogMgr != null)
			{
				dialogMgr.SetMovie(this, m_subtitles);
			}

			// A missing audio clip or audio source is only logged, so Load still reports success.
			return true;
		}

		public virtual void OnPreRender()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void Play()
		{
			if (this.audio)
			{
			}
		}

		public virtual void Close()
		{
			var dialogMgr = Game.Acquire<DialogManager>();
			if (dialogMgr != null)
				dialogMgr.SetMovie(null, null);

			if (m_playback != null)
			{
				m_playback.Close();
				NGUITools.Destroy(m_playback.gameObject);
			}

			if (this.audio)
			{
				this.audio.Stop();
			}
		}

		public virtual bool IsPlaying()
		{
			return false;
		}

		public virtual float PositionSeconds()
		{
			return 0.0f;
		}

		public virtual bool HasEnded()
		{
			return true;
		}

		public virtual float AmountViewed()
		{
			return 0.0f;
		}
	}

	public class WindowsMoviePlayer : GenericMoviePlayer
	{
	}

	public class QuicktimeMoviePlayer : GenericMoviePlayer
	{
	}

	public class TextureMoviePlayer : GenericMoviePlayer
	{
	}

	public class PS4MoviePlayer : GenericMoviePlayer
	{
	}
}
