using UnityEngine;

// Attach this to some GameObject
public class HUDFPS : MonoBehaviour, IMonoBehaviourProxy
{
	// It calculates frames/second over each updateInterval,
	// so the display does not keep changing wildly.
	//
	// It is also fairly accurate at very low FPS counts (<10).
	// We do this not by simply counting frames per interval, but
	// by accumulating FPS for each frame. This way we end up with
	// correct overall FPS even if the interval renders something like
	// 5.5 frames.


	public float m_updateInterval = 0.5F;
	public float m_xScreenOffset = 0.0f;
	public float m_yScreenOffset = 0.0f;
	public float m_fps;
	public float m_memory = 0;
	private float m_fpsLo = float.PositiveInfinity;
	private float m_fpsHi = float.NegativeInfinity;
	private float m_memoryLo = float.PositiveInfinity;
	private float m_memoryHi = float.NegativeInfinity;
	private Rect m_fpsRect = new Rect(10, 10, 500, 25);
	private Rect m_fpsLoRect = new Rect(10, 35, 200, 25);
	private Rect m_fpsHiRect = new Rect(10, 60, 200, 25);
	private Rect m_frameRect = new Rect(10, 85, 200, 25);
	/// <summary>
	/// Averaging per-frame rates: frames of 0.1 s and 0.2 s give (10 + 5) / 2 = 7.5 FPS.
	/// </summary>
	private float m_accum = 0.0F; // FPS accumulated over the interval
	private int m_frames = 0; // Frames drawn over the interval
	private float m_timeleft; // Left time for current interval

	private float mPreviousUpdateTime;
	private ConsoleVariable m_showFrameCount;

	private Timer m_reportTimer = new Timer();
	private ConsoleVariable m_reportFrameRate;
	private ConsoleVariable m_reportFrameRateInterval;
	private ConsoleCommand m_fpsConsoleCommand;
	private bool m_showAdvancedMetrics;

	/// <summary>
	/// Drawing goes through the proxy's OnGUIProxy callback, created only while a display is on.
	/// </summary>
	private MonoBehaviourProxy m_monoBehaviourProxy;

	// Use this for initialization
	void Start()
	{
		m_timeleft = m_updateInterval;
		mPreviousUpdateTime = Time.realtimeSinceStartup;
		m_reportFrameRate = new ConsoleVariable("perf_reportFramerate", 0);
		m_reportTimer.StartTiming();
		m_showFrameCount = new ConsoleVariable("showframecount", 0, VarFlag.Public);

		m_fpsConsoleCommand = new ConsoleCommand(
			"fps:",
			"Framerate commands. (\"fps: help\" for help)",
			FpsConsoleCommandFn,
			DebugConsole.CommandFlag.Public);
	}

	private bool ShowFPSCounter()
	{
		return GameObjectSingleton<GamestateManager>.HasInstance()
			&& GameObjectSingleton<GamestateManager>.Instance.ShowFPSCounter;
	}

	private bool ShowUsingMemorySize()
	{
		return GameObjectSingleton<GamestateManager>.HasInstance()
			&& GameObjectSingleton<GamestateManager>.Instance.ShowFPSCounter;
	}

	// Update is called once per frame
	void Update()
	{
		// Real time is used, so Time.timeScale changes do not distort the measured rate.
		var newUpdateTime = Time.realtimeSinceStartup;
		var elapsedTime = newUpdateTime - mPreviousUpdateTime;
		mPreviousUpdateTime = newUpdateTime;

		// When the game is paused, Unity still gets updates but
		// 'elapsedTime' can be much higher than expected.
		if (elapsedTime > 1.0f)
		{
			// Just skip this frame's stats
			return;
		}

		// No time has elapsed. Just skip this frame's stats
		if (elapsedTime <= 0.0f)
		{
			return;
		}

		var showFPS = ShowFPSCounter() || m_reportFrameRate.Integer > 0;
		var showMemory = ShowUsingMemorySize();
		// Low and high are reset while hidden, so they cover only the time the display has been
		// on.
		if (!showFPS)
		{
			m_fpsLo = float.PositiveInfinity;
			m_fpsHi = float.NegativeInfinity;
		}
		if (!showMemory)
		{
			m_memoryLo = float.PositiveInfinity;
			m_memoryHi = float.NegativeInfinity;
		}

		// If we're not showing any stats, we can skip the rest
		if (!showFPS && !showMemory)
		{
			return;
		}

		// Interval timing only advances while something is shown, so the first reading after
		// enabling takes a full interval.
		m_timeleft -= elapsedTime;
		m_accum += 1.0f / elapsedTime;
		m_frames++;

		// Interval ended - update GUI text and start new interval
		if (m_timeleft <= 0.0)
		{
			m_timeleft = m_updateInterval;

			if (showFPS)
			{
				// The accumulators are cleared only inside this branch, so memory-only display
				// keeps them growing until FPS is shown again.
				m_fps = m_accum / m_frames;
				m_accum = 0f;
				m_frames = 0;
				m_fpsLo = Mathf.Min(m_fpsLo, m_fps);
				m_fpsHi = Mathf.Max(m_fpsHi, m_fps);
			}

			if (showMemory)
			{
				// 1024 * 1024
				m_memory = Profiler.GetTotalAllocatedMemory() / 1048576.0f;
				m_memoryLo = Mathf.Min(m_memoryLo, m_memory);
				m_memoryHi = Mathf.Max(m_memoryHi, m_memory);
			}
		}

		// Logs the last completed interval's rate every frame, not only when it changes.
		if (DataLogger.Instance.IsLogging)
		{
			JSONObject logEntry = new JSONObject(JSONObject.Type.OBJECT);
			logEntry.AddField("Rate", m_fps);
			DataLogger.Instance.Log("FPS", logEntry);
		}

		if (ShowFPSCounter() || ShowUsingMemorySize())
		{
			// Create our MonoBehaviourProxy when we need it
			if (m_monoBehaviourProxy == null)
			{
				m_monoBehaviourProxy = MonoBehaviourProxy.Create();
				m_monoBehaviourProxy.SetObject(this);
			}
		}
		else
		{
			if (m_monoBehaviourProxy != null)
			{
				MonoBehaviourProxy.Destroy(m_monoBehaviourProxy);
			}
		}
	}

	private void DrawDebugGUI()
	{
		Rect rect = m_fpsRect;

		// draw FPS HUD
		if (ShowFPSCounter())
		{
			GUI.color = GetFpsTextColor(m_fps);
			GUI.Label(rect, string.Format("{0:F2} FPS, Low {1:F2} FPS, High {2:F2} FPS", m_fps, m_fpsLo, m_fpsHi));
			// Memory text draws below the FPS line when both are shown, or in its place when FPS
			// is hidden.
			rect.y += 20;
			if (m_showAdvancedMetrics)
			{
				GUI.color = GetFpsTextColor(m_fpsLo);
				GUI.Label(m_fpsLoRect, string.Format("Lo: {0:F2} FPS", m_fpsLo));
				GUI.color = GetFpsTextColor(m_fpsHi);
				GUI.Label(m_fpsHiRect, string.Format("Hi: {0:F2} FPS", m_fpsHi));
			}
			GUI.color = Color.white;

			if (m_showFrameCount.Integer > 0)
			{
				GUI.Label(m_frameRect, Time.frameCount.ToString());
			}
		}

		// draw using Memory HUD
		if (ShowUsingMemorySize())
		{
			GUI.color = GetMemoryTextColor(m_memory);
			GUI.Label(rect, string.Format("{0:F2} MB,  Low {1:F2} MB,  High {2:F2} MB", m_memory, m_memoryLo, m_memoryHi));
			rect.y += 28; // 20 + 8
		}
	}

	public void OnGUIProxy()
	{
		DrawDebugGUI();
	}

	private void FpsConsoleCommandFn(string command, string[] args)
	{
		if (args.Length < 2)
		{
			m_fpsConsoleCommand.LogToConsole("This is help for the fps: command.");
			m_fpsConsoleCommand.LogToConsole("Commands:");
			m_fpsConsoleCommand.LogToConsole("  fps: setadvancedmetricsenabled 0/1 ");
			return;
		}

		// Expects exactly "fps: setadvancedmetricsenabled N". Values that fail to parse become 0,
		// and any other value is clamped to 0 or 1.
		if (args[1].CompareTo("setadvancedmetricsenabled") == 0 && args.Length == 3)
		{
			int enabled = Mathf.Clamp(StringUtils.StringToInteger(args[2], 0), 0, 1);
			m_showAdvancedMetrics = (enabled == 1);
		}
	}

	private static Color GetFpsTextColor(float fps)
	{
		Color color;

		// Under 30 is red, 30 to under 60 yellow, 60 and up green.
		if (fps < 30)
		{
			color = Color.red;
		}
		else if (fps < 60)
		{
			color = Color.yellow;
		}
		else
		{
			color = Color.green;
		}

		return color;
	}

	private static Color GetMemoryTextColor(float memory)
	{
		// assume on device
		//    1. 512 MB
		//    2. 1024 MB
		//    3. 2048 MB
		const float assumedDeviceMemory = 1024; // cramped

		Color color;

		// With 1024 MB assumed, 921.6 MB and up is red, 512 MB and up yellow.
		if (memory >= 0.9f * assumedDeviceMemory)
		{
			color = Color.red;
		}
		else if (memory >= 0.5f * assumedDeviceMemory)
		{
			color = Color.yellow;
		}
		else
		{
			color = Color.green;
		}

		return color;
	}
}
