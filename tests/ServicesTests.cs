using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MIVIRO;
using UnityEngine;
using Xunit;
using GS = GamestateManager.Gamestate;

public class ServicesTests : SceneTest
{
	/// <summary>
	/// Restores the static state these tests change: pause-menu flags, the insight flag, audio, the
	/// shipped string table and the insight list.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		UIManager.DisableShowPauseMenu = false;
		UIManager.ShowPauseMenu(false);
		DialogManager.IsInsight = false;
		AudioController.Reset();
		Game.Acquire<Localization>().LoadStringTable(FilePaths.RootPath + "/strings.json");
		Insight.LoadInsightList();
	}

	[Fact]
	public void FactoryGivesAndroidServicesAndInputFollowsJoysticks()
	{
		Assert.IsType<SimpleServices>(FPLFactory.GetSystemService());
		Assert.IsType<FPLAndroidInputSystem>(FPLFactory.GetInputSystem());
		Assert.IsType<FPLDLCAndroidService>(FPLFactory.CreateDlcService());
		Assert.IsType<JSONSerializer>(FPLFactory.CreateGamestateSerializer());
		// The device list is rebuilt from the joystick names on each query. Dropping "a" moves "b"
		// to index 0 and leaves index 1 null.
		Input.SetJoystickNames("a", "b");
		Assert.Equal(2, InputSystem.GetDeviceCount());
		Input.SetJoystickNames("b");
		Assert.Equal("b", InputSystem.GetDeviceByIndex(0).Name);
		Assert.Null(InputSystem.GetDeviceByIndex(1));
	}

	[Fact]
	public void DlcIsNeverOwnedOrInstalledAndSettingFailsAtOnce()
	{
		var dlc = FPLFactory.CreateDlcService();
		var got = new List<bool>();
		Assert.False(dlc.GetDlcOwned(1) || dlc.GetDlcInstalled(1));
		// Both callbacks run before the calls return, each with false, so no frame step is needed.
		dlc.SetDlcOwned(1, true, ok => got.Add(ok));
		dlc.SetDlcInstalled(1, true, ok => got.Add(ok));
		Assert.Equal(new[] { false, false }, got);
	}

	[Fact]
	public void EscapeIsUiBackOutsidePlayingOrWhileLoadingAndInGameBackWhilePlaying()
	{
		var gm = GamestateManager.Instance;
		Input.PressKey(KeyCode.Escape);
		// The same Escape press is a UI back outside Playing and an in-game back inside it.
		Assert.True(FPLAndroidInputSystem.CheckForBackButtonDownUI());
		Assert.False(FPLAndroidInputSystem.CheckForBackButtonDownInGame());
		gm.SetGamestate(GS.Playing);
		Assert.False(FPLAndroidInputSystem.CheckForBackButtonDownUI());
		Assert.True(FPLAndroidInputSystem.CheckForBackButtonDownInGame());
		// Key-down holds only for the frame of the press.
		Host.Step();
		Assert.False(FPLAndroidInputSystem.CheckForBackButtonDownInGame());
		Input.ReleaseKey(KeyCode.Escape);
		Assert.False(FPLAndroidInputSystem.CheckForBackButtonUpUI());
		Assert.True(FPLAndroidInputSystem.CheckForBackButtonUpInGame());
		// While loading, the release counts as a UI back even in Playing.
		gm.SetGameLoading(true);
		Assert.True(FPLAndroidInputSystem.CheckForBackButtonUpUI());
		Assert.Equal("Android Input System", new FPLAndroidInputSystem().GetName());
		Assert.Equal(FilePaths.RootPath + "/controller_android.txt", FPLAndroidInputSystem.GetInputDeviceConfigFileName());
	}

	[Fact]
	public void CinematicFixPausesAfterASecondForFourFramesWithoutPauseMenu()
	{
		var gm = GamestateManager.Instance;
		gm.SetGamestate(GS.Playing);
		gm.StartCoroutine(FPLCinematicUtils.FixAIPausedAfterCinematicCoroutine());
		// Three 0.25 s steps are 0.75 s, so the game is still playing. The fourth step reaches one
		// second and pauses with timeScale 0.
		Host.Run(3, 0.25f);
		Assert.Equal(GS.Playing, gm.GetGamestate());
		Host.Step(0.25f);
		Assert.Equal(GS.Paused, gm.GetGamestate());
		Assert.Equal(0f, Time.timeScale);
		// The game stays paused for that frame and two more, then plays again on the next. No
		// pause menu is shown, and the menu is not left blocked.
		Host.Run(2);
		Assert.Equal(GS.Paused, gm.GetGamestate());
		Assert.False(UIManager.IsPauseMenuShowing);
		Host.Step();
		Assert.Equal(GS.Playing, gm.GetGamestate());
		Assert.False(UIManager.IsPauseMenuShowing || UIManager.DisableShowPauseMenu);
		// A normal pause afterwards shows the menu again.
		gm.SetPaused(true, true);
		Assert.True(UIManager.IsPauseMenuShowing);
	}

	[Fact]
	public void GameServicesSignInAtStartAndMapAchievements()
	{
		Prime31.PlayGameServices.Reset();
		new GameObject("g").AddComponent<FPLGoogleGameServices>();
		Assert.Equal(0, Prime31.PlayGameServices.authenticateRequests);
		// Sign-in is requested on the first frame, not when the component is added.
		Host.Step();
		Assert.True(Prime31.PlayGameServices.debugLogEnabled);
		Assert.Equal(1, Prime31.PlayGameServices.authenticateRequests);
		// Each ID is the enum name split before any capital or digit that follows a lowercase
		// letter, then upper-cased and prefixed. FinishedChapter06 would give
		// ACHIEVEMENT_ID_FINISHED_CHAPTER_06, but it maps to empty.
		foreach (Achievement a in Enum.GetValues(typeof(Achievement)))
			Assert.Equal(a == Achievement.FinishedChapter06 ? "" : "ACHIEVEMENT_ID_" + Regex.Replace(a.ToString(), "(?<=[a-z])(?=[A-Z0-9])", "_").ToUpper(),
				FPLGoogleGameServices.ConvertAchievementToGooglePlayID(a));
	}

	[Fact]
	public void LabelShowsKeysTextAndFollowsANewTable()
	{
		var label = new GameObject("l").AddComponent<UILabel>();
		var other = new GameObject("o").AddComponent<UILabel>();
		label.text = "UI_PLAY";
		other.text = "NO_SUCH_KEY";
		var loc = label.gameObject.AddComponent<FPLLocalizeSingleLabel>();
		other.gameObject.AddComponent<FPLLocalizeSingleLabel>();
		// Before its first frame the component leaves the key as the text. Unknown keys stay as
		// they are.
		loc.UpdateLocalization();
		Assert.Equal("UI_PLAY", label.text);
		Host.Step();
		Assert.Equal("Play", label.text);
		Assert.Equal("NO_SUCH_KEY", other.text);
		string path = Path.Combine(Application.persistentDataPath, "de.json");
		File.WriteAllText(path, "{\"ENTRY\": {\"KEY\": \"UI_PLAY\", \"TEXT\": \"Spielen\"}}");
		Assert.True(Game.Acquire<Localization>().LoadStringTable(path));
		// A failed load returns false and keeps the table just loaded.
		Assert.False(Game.Acquire<Localization>().LoadStringTable(path + ".missing"));
		loc.UpdateLocalization();
		Assert.Equal("Spielen", label.text);
	}

	[Fact]
	public void ForwarderLoadsSceneOnceAfterPlayingEnds()
	{
		var go = new GameObject("v");
		var mp = go.AddComponent<MediaPlayerCtrl>();
		mp.m_length = 0.5f;
		var f = go.AddComponent<FPLSceneForwarder>();
		f.sceneName = "Menu";
		f.mediaPlayerCtrl = mp;
		var never = new GameObject("n").AddComponent<FPLSceneForwarder>();
		never.sceneName = "Never";
		never.mediaPlayerCtrl = never.gameObject.AddComponent<MediaPlayerCtrl>();
		// The clip is 0.5 s long. Nothing loads at 0.25 s, and Menu loads exactly once by 1.25 s
		// although frames keep running past the end. The second forwarder must never load.
		Host.RunFor(0.25f);
		Assert.Empty(Application.loadedLevels);
		Host.RunFor(1f);
		Assert.Equal(new[] { "Menu" }, Application.loadedLevels);
	}

	[Fact]
	public void InsightPlaysWithAudioSubtitlesAndControlsThenStops()
	{
		var ins = new GameObject("i").AddComponent<Insight>();
		ins.m_videoFolder = "Movies/";
		ins.m_videoFile = "insight_01.mp4";
		ins.m_srtFile = new TextAsset { text = "1\n00:00:00,000 --> 00:00:02,000\nHello\n\n2\n00:00:02,000 --> 00:00:04,000\nBye\n" };
		var video = ins.gameObject.AddComponent<MediaPlayerCtrl>();
		video.m_length = 3;
		int closed = 0;
		float viewed = 0;
		ins.MovieCloseOccurred = i => { closed++; viewed = i.AmountViewed(); };
		var clip = new AudioClip();
		Resources.Add("InsightAudioTracks/insight_01", clip);
		AudioController.SetCategoryVolume("Master/Menu/Voice", 0.8f);
		var pb = new GameObject("pb").AddComponent<VideoPlayback>();
		pb.m_controls = new GameObject("ctl");
		var item = new GameObject("b");
		item.transform.parent = pb.m_controls.transform;
		var button = item.AddComponent<UILabel>();
		button.text = "UI_CLOSE";
		var dm = new GameObject("d").AddComponent<DialogManager>();
		dm.m_subtitleLabel = dm.gameObject.AddComponent<UILabel>();
		string[] cats = { "Master/Menu/Music", "Master/Menu/Sound", "Master/Title" };
		ins.StartMovie(pb);
		// StartMovie pauses menu music, sound and title audio and sets both flags at once. The
		// file, audio and subtitles follow on the next frame.
		Assert.True(cats.All(AudioController.IsCategoryPaused) && ins.IsShowing && DialogManager.IsInsight);
		Host.Step();
		Assert.Equal("Movies/insight_01.mp4", video.m_file);
		Assert.Same(clip, ins.audio.clip);
		Assert.True(ins.audio.isPlaying);
		// A Voice category volume of 0.8 gives the track 0.4.
		Assert.Equal(0.4f, ins.audio.volume, 4);
		// Labels under the controls get localized; the trailing spaces are part of the expected
		// text.
		Assert.Equal("Close   ", button.text);
		Assert.Equal("Hello", dm.m_subtitleLabel.text);
		Host.RunFor(2.5f);
		Assert.Equal("Bye", dm.m_subtitleLabel.text);
		Assert.Equal(0, closed);
		// The 3 s video ends during this second. The close callback sees the whole clip viewed,
		// while the audio keeps playing until StopMovie.
		Host.RunFor(1);
		Assert.True(closed > 0);
		Assert.Equal(1, viewed);
		Assert.True(ins.audio.isPlaying);
		ins.StopMovie();
		Host.Step();
		Assert.False(ins.audio.isPlaying);
		Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.STOPPED, video.GetCurrentState());
		Assert.False(cats.Any(AudioController.IsCategoryPaused) || ins.IsShowing || DialogManager.IsInsight);
		// Stopping destroys the playback object, removes the movie player component and clears the
		// subtitle.
		Assert.True(pb == null && ins.GetComponent<FPLAndroidMoviePlayer>() == null);
		Assert.Equal("", dm.m_subtitleLabel.text);
	}

	[Fact]
	public void InsightFailedLoadClosesAndMissingTrackStillLoadsDfxp()
	{
		var ins = new GameObject("i").AddComponent<Insight>();
		ins.m_videoFile = "x.mp4";
		// On an inactive object StartMovie does nothing, not even pause audio.
		ins.gameObject.SetActive(false);
		ins.StartMovie(null);
		Assert.False(ins.IsShowing || AudioController.IsCategoryPaused("Master/Title"));
		ins.gameObject.SetActive(true);
		// With no playback object the load fails, logs and closes. IsInsight clears one frame
		// later.
		ins.StartMovie(null);
		Host.Step();
		Assert.Contains(Debug.messages, m => m.StartsWith("Video Playback Object not found"));
		Assert.False(ins.IsShowing);
		Host.Step();
		Assert.False(DialogManager.IsInsight);
		ins.m_dfxpFile = new TextAsset { text = "<tt><body><div><p begin=\"0s\" end=\"2s\">Hi</p></div></body></tt>" };
		var dm = new GameObject("d").AddComponent<DialogManager>();
		dm.m_subtitleLabel = dm.gameObject.AddComponent<UILabel>();
		// A missing audio track is logged, yet the DFXP subtitles still load.
		ins.StartMovie(new GameObject("pb").AddComponent<VideoPlayback>());
		Host.Step();
		Assert.Contains(Debug.messages, m => m.StartsWith("AudioClip is null!"));
		Assert.Equal("Hi", dm.m_subtitleLabel.text);
	}

	[Fact]
	public void InsightListLoadsShippedFileAndReloadReplacesIt()
	{
		Assert.Equal(new[] { "insight_01", "insight_02" }, Insight.Insights.Select(e => e.m_id));
		Assert.Equal("INSIGHT_02_TITLE|insight_02.mp4|insight_02_thumb.png|insight_02.srt", string.Join("|", Insight.Insights[1].m_title, Insight.Insights[1].m_videoPath, Insight.Insights[1].m_thumbnail, Insight.Insights[1].m_srt));
		Application.dataPath = Application.persistentDataPath;
		File.WriteAllText(FilePaths.InsightPath, "{\"ENTRY\": {\"ID\": \"x\"}}");
		// A reload replaces the list. Missing fields read as empty strings, so the five fields
		// join to just the ID.
		Insight.LoadInsightList();
		var e = Assert.Single(Insight.Insights);
		Assert.Equal("x", e.m_id + e.m_title + e.m_videoPath + e.m_thumbnail + e.m_srt);
	}
}
