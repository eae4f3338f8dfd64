// Stand-in for the Unity engine's runtime services (Time, Debug, Input, Application, Screen,
// SystemInfo, Resources, coroutines, GUI, Gizmos, audio and animator components): a plain
// replacement so the project's scripts run outside the engine. Members marked "host side" are not
// in Unity; the host uses them to set the device facts and read what the scripts did.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true; // setter host side
		public static readonly List<string> messages = new List<string>(); // host side: what was logged

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }

		static void Write(string level, object message)
		{
			messages.Add("" + message);
			Console.WriteLine(level + message);
		}
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119 }

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static string[] s_joysticks = new string[0];

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		public static bool anyKey { get { return s_held.Count > 0; } }
		public static string[] GetJoystickNames() { return s_joysticks.ToArray(); }

		public static float GetAxis(string axisName)
		{
			float value;
			return s_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		static KeyCode Parse(string name)
		{
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}

		// host side: a key goes down for the next frame and stays held until released.
		public static void PressKey(KeyCode key)
		{
			if (s_held.Add(key))
				s_down.Add(key);
		}

		// host side
		public static void ReleaseKey(KeyCode key)
		{
			if (s_held.Remove(key))
				s_up.Add(key);
		}

		// host side
		public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

		// host side: the names of the connected joysticks.
		public static void SetJoystickNames(params string[] names) { s_joysticks = names; }

		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
		}

		internal static void Reset()
		{
			s_held.Clear();
			EndFrame();
			s_axes.Clear();
			s_joysticks = new string[0];
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } // setter host side
		public static string dataPath { get; set; } // setter host side
		public static string persistentDataPath { get; set; } // setter host side
		public static string loadedLevelName { get; set; } // setter host side
		public static int targetFrameRate = -1;
		public static int quitCount { get; private set; } // host side: times Quit was called
		public static readonly List<string> loadedLevels = new List<string>(); // host side: LoadLevel calls

		/// <summary>
		/// Only counts the call; Unity's Application.Quit shuts the running player down, while here
		/// the program goes on.
		/// </summary>
		public static void Quit() { quitCount++; }

		/// <summary>
		/// Records the name and sets loadedLevelName at once, but no scene is loaded and no objects
		/// are replaced, unlike Unity.
		/// </summary>
		public static void LoadLevel(string name)
		{
			loadedLevels.Add(name);
			loadedLevelName = name;
		}

		internal static void Reset()
		{
			platform = RuntimePlatform.Android;
			dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
			persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-standin-" + Environment.ProcessId);
			Directory.CreateDirectory(persistentDataPath);
			loadedLevelName = "";
			targetFrameRate = -1;
			quitCount = 0;
			loadedLevels.Clear();
		}

		static Application() { Reset(); }
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } // setter host side
		public static int height { get; set; } // setter host side
		public static Resolution[] resolutions { get; set; } // setter host side
		public static int sleepTimeout;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;

		internal static void Reset()
		{
			width = 1280;
			height = 720;
			resolutions = new Resolution[0];
			sleepTimeout = SleepTimeout.SystemSetting;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}

		static Screen() { Reset(); }
	}

	public static class SystemInfo
	{
		// Every setter here is host side.
		public static string deviceModel { get; set; }
		public static string deviceUniqueIdentifier { get; set; }
		public static bool supportsImageEffects { get; set; }
		public static bool supportsRenderTextures { get; set; }
		public static bool supportsComputeShaders { get; set; }
		public static int graphicsShaderLevel { get; set; }
		public static readonly HashSet<RenderTextureFormat> unsupportedFormats = new HashSet<RenderTextureFormat>(); // host side

		public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
		{
			return supportsRenderTextures && !unsupportedFormats.Contains(format);
		}

		internal static void Reset()
		{
			deviceModel = "Stand-in Device";
			deviceUniqueIdentifier = "standin-device-0001";
			supportsImageEffects = supportsRenderTextures = true;
			supportsComputeShaders = false;
			graphicsShaderLevel = 30;
			unsupportedFormats.Clear();
		}

		static SystemInfo() { Reset(); }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

		// host side: what Load finds under a path.
		public static void Add(string path, Object asset) { s_assets[path] = asset; }

		public static T Load<T>(string path) where T : Object
		{
			Object asset;
			return s_assets.TryGetValue(path, out asset) ? asset as T : null;
		}

		// Inactive objects too, unlike FindObjectsOfType.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.s_objects.Where(type.IsInstanceOfType).ToArray();
		}

		/// <summary>
		/// Empty here; Unity's version frees the assets that nothing references any more.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal bool m_done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds, m_until;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public static class Random
	{
		/// <summary>
		/// The fixed seed of 1 makes every run draw the same numbers; Unity's generator starts from
		/// a seed that varies between runs.
		/// </summary>
		static System.Random s_random = new System.Random(1);
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return min >= max ? min : s_random.Next(min, max); }
	}

	public struct LayerMask
	{
		static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		/// <summary>
		/// Knows only these built-in names, so a layer named in a project's settings gives -1 here,
		/// where Unity would give its index.
		/// </summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(s_layers, layerName); }
	}

	public static class GUI
	{
		public struct DrawnLabel { public Rect rect; public string text; public Color color; } // host side
		internal static readonly List<DrawnLabel> s_labels = new List<DrawnLabel>();
		public static Color color = Color.white;

		// host side: the labels drawn in this frame's OnGUI.
		public static List<DrawnLabel> labels { get { return s_labels; } }

		public static void Label(Rect position, string text)
		{
			s_labels.Add(new DrawnLabel { rect = position, text = text, color = color });
		}
	}

	public class GUIStyle { }

	public class GUIText : Behaviour { }

	public static class Gizmos
	{
		public static readonly List<string> drawn = new List<string>(); // host side

		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { drawn.Add("icon " + name + " at " + center); }
		public static void DrawWireSphere(Vector3 center, float radius) { drawn.Add("wire sphere at " + center + " r " + radius); }
	}

	public class TextAsset : Object
	{
		public string text { get; set; } // setter host side
	}

	public class AudioClip : Object
	{
		public float length { get; set; } // setter host side
		public int samples { get; set; } // setter host side
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// No sound is made, and isPlaying stays true until Stop; in Unity it turns false by itself
		/// once the clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		/// <summary>
		/// Any parameter name is accepted and stored on its first Set; Unity's Animator knows only
		/// the parameters of its controller and warns about other names.
		/// </summary>
		readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

		public float GetFloat(string name) { object v; return m_parameters.TryGetValue(name, out v) ? (float)v : 0f; }
		public void SetFloat(string name, float value) { m_parameters[name] = value; }
		public bool GetBool(string name) { object v; return m_parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetBool(string name, bool value) { m_parameters[name] = value; }
	}
}
