using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HudTests : SceneTest
{
	static HUDFPS Hud()
	{
		var hud = new GameObject("hud").AddComponent<HUDFPS>();
		Host.Step();
		return hud;
	}

	static string Fps()
	{
		return GUI.labels.Select(l => l.text).FirstOrDefault(t => t.Contains("FPS,"));
	}

	[Fact]
	public void HudDrawsFpsAndMemoryColouredByThresholds()
	{
		// Touching Instance creates the gamestate; without one the HUD draws nothing.
		GamestateManager.Instance.ToString();
		Hud();
		Host.Run(60, 1 / 100f);
		// A single 2 s frame must not become the low; after the next 60 frames all three readings
		// are 100.
		Host.Step(2f);
		Host.Run(60, 1 / 100f);
		Assert.Equal("100.00 FPS, Low 100.00 FPS, High 100.00 FPS", GUI.labels[0].text);
		Assert.Equal(Color.green, GUI.labels[0].color);
		Assert.Contains(" MB,  Low ", GUI.labels[1].text);
		Assert.Equal(30f, GUI.labels[1].rect.y);
		// Low and high persist, so 28 FPS lowers only the low. Colour follows the current rate:
		// 100 green, 55 yellow, 28 red.
		Host.Run(60, 1 / 28f);
		Assert.Equal("28.00 FPS, Low 28.00 FPS, High 100.00 FPS", GUI.labels[0].text);
		Assert.Equal(Color.red, GUI.labels[0].color);
		Host.Run(60, 1 / 55f);
		Assert.Equal("55.00 FPS, Low 28.00 FPS, High 100.00 FPS", GUI.labels[0].text);
		Assert.Equal(Color.yellow, GUI.labels[0].color);
	}

	[Fact]
	public void HudIsHiddenWithoutGamestateOrSettingAndForgetsLowAndHigh()
	{
		Hud();
		Host.Run(60, 1 / 100f);
		Assert.Empty(GUI.labels);
		// Outside a debug build, a gamestate alone does not show the HUD; ShowFPSCounter must be
		// set too.
		Debug.isDebugBuild = false;
		var game = GamestateManager.Instance;
		Host.Run(60, 1 / 100f);
		Assert.Empty(GUI.labels);
		game.ShowFPSCounter = true;
		Host.Run(60, 1 / 100f);
		Assert.Equal(2, GUI.labels.Count);
		game.ShowFPSCounter = false;
		Host.Run(60, 1 / 20f);
		Assert.Empty(GUI.labels);
		// Frames run while hidden are forgotten: the 20 FPS stretch leaves no low, and the earlier
		// 100 leaves no high.
		game.ShowFPSCounter = true;
		Host.Run(60, 1 / 40f);
		Assert.StartsWith("40.00 FPS, Low 40.00 FPS", Fps());
		Assert.DoesNotContain("High 100", Fps());
	}

	[Fact]
	public void ConsoleCommandsAddLowHighAndFrameCount()
	{
		GamestateManager.Instance.ToString();
		Hud();
		Host.Run(60, 1 / 100f);
		int before = DebugConsole.Output.Count;
		DebugConsole.Execute("fps:");
		Assert.Equal(new[] { "This is help for the fps: command.", "Commands:", "  fps: setadvancedmetricsenabled 0/1 " }, DebugConsole.Output.Skip(before));
		// 7 turns the extra rows on and x turns them off. Rows sit 25 apart from y 35.
		DebugConsole.Execute("fps: setadvancedmetricsenabled 7");
		DebugConsole.Execute("showframecount 1");
		Host.Step(1 / 100f);
		Assert.Equal(new[] { "Lo: 100.00 FPS", "Hi: 100.00 FPS", Time.frameCount.ToString() }, GUI.labels.Skip(1).Take(3).Select(l => l.text));
		Assert.Equal(new[] { 35f, 60f, 85f }, GUI.labels.Skip(1).Take(3).Select(l => l.rect.y));
		DebugConsole.Execute("fps: setadvancedmetricsenabled x");
		DebugConsole.Execute("showframecount 0");
		Host.Step(1 / 100f);
		Assert.Equal(2, GUI.labels.Count);
	}

	[Fact]
	public void ReportFramerateMeasuresWithoutTheHud()
	{
		var hud = Hud();
		Host.Run(60, 1 / 100f);
		// The hidden HUD measures nothing until perf_reportFramerate is set, and even then it
		// draws no label.
		Assert.Equal(0f, hud.m_fps);
		DebugConsole.Execute("perf_reportFramerate 1");
		Host.Run(60, 1 / 100f);
		Assert.Equal(100f, hud.m_fps, 2);
		Assert.Empty(GUI.labels);
	}

	[Fact]
	public void HudLogsAnFpsEntryEachFrameWhileLogging()
	{
		GamestateManager.Instance.ToString();
		Hud();
		File.Delete(DataLogger.Instance.LogPath);
		DataLogger.Instance.IsLogging = true;
		Host.Run(10, 1 / 100f);
		DataLogger.Instance.IsLogging = false;
		Host.Run(10, 1 / 100f);
		// Ten logged frames give ten entries, and Split returns one piece more.
		Assert.Equal(11, File.ReadAllText(DataLogger.Instance.LogPath).Split("\"FPS\"").Length);
	}
}
