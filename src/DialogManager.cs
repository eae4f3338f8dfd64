/*
 * Subtitles are parsed from SRT or DFXP text into start and end seconds with their text, then
 * handed to SetMovie together with a movie player. Each Update puts on the label the text whose
 * span contains the player's position. Both parsers share ParseTime, which turns colon-separated
 * clock times, with comma or dot decimals, and second counts ending in s into seconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Shows the subtitle for the current movie's position on the subtitle label.
/// </summary>
public class DialogManager : MonoBehaviour
{
	public class Subtitle
	{
		public float m_start;
		public float m_end;
		public string m_text;
	}

	public static bool IsInsight = false;

	public UILabel m_subtitleLabel;

	private MIVIRO.GenericMoviePlayer m_movie;
	private Subtitle[] m_subtitles;

	public void SetMovie(MIVIRO.GenericMoviePlayer movie, Subtitle[] subtitles)
	{
		m_movie = movie;
		m_subtitles = subtitles;
	}

	private void Update()
	{
		if (m_subtitleLabel == null)
		{
			return;
		}

		// With no movie, no subtitles or no matching span, the label is cleared.
		string text = "";
		if (m_movie != null && m_subtitles != null)
		{
			float position = m_movie.PositionSeconds();
			foreach (Subtitle subtitle in m_subtitles)
			{
				// The start is inclusive and the end exclusive; when spans overlap, the last
				// matching one in the array wins.
				if (position >= subtitle.m_start && position < subtitle.m_end)
				{
					text = subtitle.m_text;
				}
			}
		}
		m_subtitleLabel.text = text;
	}

	/// <summary>
	/// Blocks of an index line, "00:00:01,000 --> 00:00:04,000" and the text lines, separated by
	/// blank lines.
	/// </summary>
	public static Subtitle[] ParseSubtitlesSrt(string text)
	{
		List<Subtitle> subtitles = new List<Subtitle>();
		// Carriage returns are dropped first, so Windows line endings still give "\n\n" between
		// blocks.
		string[] blocks = text.Replace("\r", "").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string block in blocks)
		{
			string[] lines = block.Trim('\n').Split('\n');
			// The index line is passed over by looking for the arrow instead; a block without one
			// is ignored, and the text lines are those after the time line.
			int timeLine = Array.FindIndex(lines, line => line.Contains("-->"));
			if (timeLine < 0)
			{
				continue;
			}
			string[] times = lines[timeLine].Split(new[] { "-->" }, StringSplitOptions.None);
			subtitles.Add(new Subtitle
			{
				m_start = ParseTime(times[0]),
				m_end = ParseTime(times[1]),
				m_text = string.Join("\n", lines, timeLine + 1, lines.Length - timeLine - 1)
			});
		}
		return subtitles.ToArray();
	}

	/// <summary>
	/// The timed text's p elements with their begin and end times.
	/// </summary>
	public static Subtitle[] ParseSubtitlesDfxp(string text)
	{
		List<Subtitle> subtitles = new List<Subtitle>();
		foreach (XElement p in XDocument.Parse(text).Descendants())
		{
			if (p.Name.LocalName == "p")
			{
				subtitles.Add(new Subtitle
				{
					m_start = ParseTime((string)p.Attribute("begin")),
					m_end = ParseTime((string)p.Attribute("end")),
					m_text = p.Value
				});
			}
		}
		return subtitles.ToArray();
	}

	/// <summary>
	/// "hh:mm:ss,fff", "hh:mm:ss.fff" or "12.5s", in seconds.
	/// </summary>
	private static float ParseTime(string time)
	{
		time = time.Trim().Replace(',', '.');
		if (time.EndsWith("s"))
		{
			// "12.5s" becomes 12.5; the invariant culture keeps the dot as the decimal separator.
			return float.Parse(time.TrimEnd('s'), CultureInfo.InvariantCulture);
		}
		float seconds = 0.0f;
		foreach (string part in time.Split(':'))
		{
			// Each part shifts the total up by a factor of 60; e.g. "00:01:02.5" gives 0, then 1,
			// then 1*60+2.5 = 62.5.
			seconds = seconds * 60.0f + float.Parse(part, CultureInfo.InvariantCulture);
		}
		return seconds;
	}
}
