/*
 * Wraps Unity's debug console with frame-stamped log, warning and error calls that print only
 * while IsDebug holds. A static buffer gathers lines and prints them as one message. The *InEditor
 * and LogNoOp calls do nothing.
 */
using System.Diagnostics;
using System;
using System.Reflection;

public class Logging
{
	public static string __Function()
	{
		var stackTrace = new StackTrace(); // get call stack
		// Frame 0 is this method and frame 1 its caller, such as LogForTest, so frame 2 names
		// whoever called that logger.
		MethodBase method = stackTrace.GetFrame(2).GetMethod();
		return "[" + method.DeclaringType + "." + method.Name + "]"; // write method name
	}

	public static bool IsDebug
	{
		get
		{
			// If reading the build flag throws, logging stays on.
			bool debug = true;
			try
			{
				debug = (UnityEngine.Debug.isDebugBuild) && m_debugLogging;
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.Log("" + e);
			}

			return debug;
		}
	}

	private static bool m_debugLogging = true;
	private static string m_buffer = string.Empty;

	public static void Log(string txt, bool editorOnly = false)
	{
		if (!IsDebug)
			return;

		UnityEngine.Debug.Log("Lornetra Log: " + txt + " [fm: " + UnityEngine.Time.frameCount + "]");
	}

	public static void LogInEditor(string txt)
	{
		//noop in game
	}

	public static void LogWarningInEditor(string txt)
	{
		//noop in game
	}

	public static void LogErrorInEditor(string txt)
	{
		//noop in game
	}

	public static void LogError(string txt)
	{
		if (!IsDebug)
			return;

		UnityEngine.Debug.LogError(txt + " [fm: " + UnityEngine.Time.frameCount + "]");
	}

	public static void LogWarning(string txt)
	{
		if (!IsDebug)
			return;

		UnityEngine.Debug.LogWarning(txt + " [fm: " + UnityEngine.Time.frameCount + "]");
	}

	public static void LogForTest(string txt)
	{
		if (!IsDebug)
			return;

		UnityEngine.Debug.Log(__Function() + ":" + txt + " [fm: " + UnityEngine.Time.frameCount + "]");
	}

	public static void LogNoOp(string txt)
	{
		// No op
	}

	public static void StartBufferedLog()
	{
		if (!IsDebug)
			return;

		m_buffer = string.Empty;
	}

	public static void StopBufferedLog()
	{
		if (!IsDebug)
			return;

		// The buffer is not cleared here; only the next StartBufferedLog empties it.
		if (m_buffer.Length > 0)
		{
			UnityEngine.Debug.Log(m_buffer);
		}
	}

	public static void BufferedLog(string txt)
	{
		if (!IsDebug)
			return;

		m_buffer += txt;
		m_buffer += '\n';
	}
}
