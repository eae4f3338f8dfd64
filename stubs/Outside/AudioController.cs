// Stand-in for the AudioController audio package: keeps each category's paused state and volume and records what was played.
using System.Collections.Generic;

public static class AudioController
{
	private static readonly Dictionary<string, bool> paused = new Dictionary<string, bool>();
	private static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
	public static readonly List<string> played = new List<string>(); // host side: not in the real library

	public static void PauseCategory(string category, float fadeOut)
	{
		paused[category] = true;
	}

	public static void UnpauseCategory(string category, float fadeIn)
	{
		paused[category] = false;
	}

	public static float GetCategoryVolume(string category)
	{
		float v;
		return volumes.TryGetValue(category, out v) ? v : 1f;
	}

	public static void SetCategoryVolume(string category, float volume) // host side: not in the real library
	{
		volumes[category] = volume;
	}

	public static bool IsCategoryPaused(string category) // host side: not in the real library
	{
		bool p;
		return paused.TryGetValue(category, out p) && p;
	}

	public static void Play(string audioID, UnityEngine.Transform parent)
	{
		played.Add(audioID);
	}

	public static void Reset() // host side: not in the real library
	{
		paused.Clear();
		volumes.Clear();
		played.Clear();
	}
}
