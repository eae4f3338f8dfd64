/*
 * Scene tests for device-dependent setup and rendering helpers, from frame rate and sleep timeout
 * to post-process effects, editor visuals and texture utilities. Device facts are set through the
 * host-side setters of SystemInfo, Screen and Application before the objects under test exist,
 * since these read them when they start. Host then steps frames, and the results are read back
 * from Screen, Application, Debug.messages and the objects themselves.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Miviro.Engine;
using UnityEngine;
using Xunit;

public class DeviceTests : SceneTest
{
	/// <summary>
	/// Reads the pixel at (0, 0) of a render texture by copying a 1×1 rect onto the origin of a
	/// fresh texture.
	/// </summary>
	static Color Pixel(RenderTexture rt)
	{
		var t = new Texture2D(1, 1);
		FPLTextureUtils.CopyRenderTextureToTexture2D(rt, t, new Rect(0, 0, 1, 1), Vector2.zero);
		return t.GetPixel(0, 0);
	}

	static void ForwardCamera(string model, string level = "")
	{
		// Resets first, so each call starts from the default device facts rather than the previous
		// call's model, level and settings, then sets the facts before the camera exists and runs
		// one frame.
		Host.Reset();
		SystemInfo.deviceModel = model;
		Application.loadedLevelName = level;
		new GameObject("cam").AddComponent<FPLForwardCamera>();
		Host.Step();
	}

	[Fact]
	public void ForwardCameraSetsUpTheDeviceAndPausesTheGame()
	{
		var fx = Inactive("fx");
		fx.AddComponent<Camera>();
		Set(fx.AddComponent<AntialiasPostprocessBehavior>(), "m_shader", Shader.Find("aa"));
		Set(fx.AddComponent<VignettePostprocessBehavior>(), "m_shader", Shader.Find("v"));
		fx.AddComponent<DepthOfField34>();
		fx.AddComponent<OutlineGlowEffectScript>();
		// The effects object stays inactive until it is parented under the camera, so the camera's
		// first frame finds all four effects in place.
		SystemInfo.deviceModel = "NVIDIA Shield";
		var cam = new GameObject("cam").AddComponent<FPLForwardCamera>();
		fx.transform.parent = cam.transform;
		fx.SetActive(true);
		Host.Step();
		Assert.False(Screen.autorotateToPortrait || Screen.autorotateToPortraitUpsideDown || Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		// 120.5 s of half-second steps ends in the system sleep setting, and 10 s more are
		// expected to bring NeverSleep back, with all four effects still attached.
		Host.RunFor(120.5f, 0.5f);
		Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
		Host.RunFor(10, 0.5f);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.True(fx.GetComponent<AntialiasPostprocessBehavior>() && fx.GetComponent<VignettePostprocessBehavior>() && fx.GetComponent<DepthOfField34>() && fx.GetComponent<OutlineGlowEffectScript>());
		Host.PauseApplication(false);
		Assert.Equal(GamestateManager.Gamestate.Paused, GamestateManager.Instance.GetGamestate());
	}

	[Fact]
	public void ForwardCameraCapsTheTabletAndKeepsTheConsoleAndCreditsAwake()
	{
		// The tablet model is capped at 30 fps and keeps portrait rotation allowed.
		ForwardCamera("NVIDIA SHIELD Tablet");
		Assert.Equal(30, Application.targetFrameRate);
		Assert.True(Screen.autorotateToPortrait);
		foreach (var level in new[] { "", "Credits" })
		{
			ForwardCamera(level == "" ? "NVIDIA SHIELD Console" : "Pad", level);
			Assert.Equal(60, Application.targetFrameRate);
			// 260 half-second steps make 130 s, past the 120 s timeout seen elsewhere, and the
			// screen is never allowed to sleep, for the console model and for any model in the
			// Credits level.
			for (int i = 0; i < 260; i++, Host.Step(0.5f))
				Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		}
	}

	[Fact]
	public void ScrimshawKeepsTheScreenAwakeWhileItLives()
	{
		var obj = new GameObject("s");
		obj.AddComponent<FPLScrimshaw>();
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		// After destruction and a frame, the timeout falls back to 120, the default that the model
		// set by SystemInfo.Reset gets.
		Object.Destroy(obj);
		Host.Step();
		Assert.Equal(120, Screen.sleepTimeout);
	}

	[Fact]
	public void DeviceCapabilitiesGiveTimeoutResolutionsAndVideoSettings()
	{
		// The default model gives 120 s; the console model gives -1, the same value as
		// SleepTimeout.NeverSleep.
		Assert.Equal(120, FPLDeviceCapabilities.GetDefaultSleepTimeoutSeconds());
		SystemInfo.deviceModel = "NVIDIA SHIELD Console";
		Assert.Equal(-1, FPLDeviceCapabilities.GetDefaultSleepTimeoutSeconds());
		// With Screen.resolutions empty, a fixed list of 16:9 sizes comes back, e.g. 1920 × 9 =
		// 1080 × 16; once the screen reports a resolution, that one is returned alone.
		var fallback = FPLDeviceCapabilities.GetScreenResolutions();
		Assert.Equal(new[] { 1920, 1600, 1280, 1024, 640 }, fallback.Select(r => r.width));
		Assert.All(fallback, r => Assert.Equal(r.width * 9, r.height * 16));
		Screen.resolutions = new[] { new Resolution { width = 800, height = 600 } };
		Assert.Equal(600, FPLDeviceCapabilities.GetScreenResolutions().Single().height);
		QualitySettings.vSyncCount = 1;
		FPLDeviceCapabilities.SetupVideoSettings();
		Assert.Equal(0, QualitySettings.vSyncCount);
	}

	[Fact]
	public void OpaqueFXDummyCopiesTheImageOrTurnsItselfOff()
	{
		var dummy = new GameObject("cam").AddComponent<FPLOpaqueFXDummy>();
		dummy.camera.backgroundColor = Color.red;
		Host.Step();
		Assert.True(dummy.enabled);
		// The camera image carries its red background colour through to the copied pixel.
		Assert.Equal(Color.red, Pixel(dummy.camera.image));
		// Without image effect support, a newly made dummy turns itself off in its first frame.
		SystemInfo.supportsImageEffects = false;
		dummy = new GameObject("cam2").AddComponent<FPLOpaqueFXDummy>();
		Host.Step();
		Assert.False(dummy.enabled);
	}

	static T Effect<T>(bool hdr = false, Shader shader = null) where T : PostprocessBehavior
	{
		// Built inactive so the shader field is set before the effect first runs; the camera
		// already asks for DepthNormals and clears to blue.
		var obj = Inactive("cam");
		var cam = obj.AddComponent<Camera>();
		cam.hdr = hdr;
		cam.backgroundColor = Color.blue;
		cam.depthTextureMode = DepthTextureMode.DepthNormals;
		var fx = obj.AddComponent<T>();
		Set(fx, "m_shader", shader ?? Shader.Find("fx"));
		obj.SetActive(true);
		return fx;
	}

	[Fact]
	public void PostprocessEffectsRenderThroughTheirShadersMaterial()
	{
		var shader = Shader.Find("aa");
		var aa = Effect<AntialiasPostprocessBehavior>(false, shader);
		var vignette = Effect<VignettePostprocessBehavior>(true);
		Host.Step();
		var material = Get<Material>(aa, "m_material");
		Assert.Same(shader, material.shader);
		// The antialias effect adds Depth to the camera's existing DepthNormals, while the
		// vignette leaves the mode as it was set.
		Assert.Equal(DepthTextureMode.Depth | DepthTextureMode.DepthNormals, aa.camera.depthTextureMode);
		Assert.Equal(DepthTextureMode.DepthNormals, vignette.camera.depthTextureMode);
		Assert.True(aa.enabled && vignette.enabled && Get<Material>(vignette, "m_material") != null);
		Assert.Equal(Color.blue, Pixel(aa.camera.image));
		Host.Step();
		// The material is kept across frames and made anew only once the shader field changes.
		Assert.Same(material, Get<Material>(aa, "m_material"));
		Set(aa, "m_shader", Shader.Find("aa2"));
		Host.Step();
		Assert.Equal("aa2", Get<Material>(aa, "m_material").shader.name);
		Assert.DoesNotContain(Debug.messages, m => m.Contains("disabled"));
	}

	[Fact]
	public void PostprocessEffectsTurnOffWithoutSupport()
	{
		var unsupported = Shader.Find("bad");
		unsupported.isSupported = false;
		// Each case removes one piece of support: image effects, render textures, the Depth format
		// for antialias, the ARGBHalf format for an HDR vignette, or a shader that reports itself
		// unsupported.
		var cases = new System.Func<PostprocessBehavior>[]
		{
			() => { SystemInfo.supportsImageEffects = false; return Effect<VignettePostprocessBehavior>(); },
			() => { SystemInfo.supportsRenderTextures = false; return Effect<VignettePostprocessBehavior>(); },
			() => { SystemInfo.unsupportedFormats.Add(RenderTextureFormat.Depth); return Effect<AntialiasPostprocessBehavior>(); },
			() => { SystemInfo.unsupportedFormats.Add(RenderTextureFormat.ARGBHalf); return Effect<VignettePostprocessBehavior>(true); },
			() => Effect<AntialiasPostprocessBehavior>(false, unsupported),
		};
		var made = new List<PostprocessBehavior>();
		foreach (var make in cases)
		{
			// Support and the log are reset before each case, so only that case's missing piece
			// can disable the effect.
			SystemInfo.supportsImageEffects = SystemInfo.supportsRenderTextures = true;
			SystemInfo.unsupportedFormats.Clear();
			Debug.messages.Clear();
			var fx = make();
			made.Add(fx);
			Assert.False(fx.enabled);
			Assert.Contains(Debug.messages, m => m.Contains("The image effect cam (" + fx.GetType().FullName + ") has been disabled"));
		}
		// The antialias effect that was disabled for lacking the Depth format did not add Depth to
		// its camera.
		Assert.Equal(DepthTextureMode.DepthNormals, made[2].camera.depthTextureMode);
		// Full support holds after the loop, since the last case only used a bad shader, so a
		// fresh vignette stays on.
		Assert.True(Effect<VignettePostprocessBehavior>().enabled);
	}

	[Fact]
	public void ViewportFitsBetweenTheCornersAsTheSourceCameraSeesThem()
	{
		// On a square 800 × 800 screen, corners at ±2.5 map to 0.25 and 0.75 of the main camera's
		// view, which the expected rect implies spans ±5 units; the rect is then 0.5 wide and high
		// from (0.25, 0.25).
		Screen.width = Screen.height = 800;
		var main = new GameObject("main").AddComponent<Camera>();
		main.tag = "MainCamera";
		main.orthographic = true;
		var viewport = new GameObject("vp").AddComponent<UIViewport>();
		viewport.fullSize = 2;
		viewport.topLeft = new GameObject("tl").transform;
		viewport.topLeft.position = new Vector3(-2.5f, 2.5f, 10);
		viewport.bottomRight = new GameObject("br").transform;
		viewport.bottomRight.position = new Vector3(2.5f, -2.5f, 10);
		Host.Step();
		Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), viewport.camera.rect);
		Assert.Equal(1f, viewport.camera.orthographicSize);
	}

	[Fact]
	public void LedgeTriggerShowsItsColliderAsAYellowCube()
	{
		var ledge = new GameObject("ledge");
		ledge.transform.position = new Vector3(1, 2, 3);
		// A 90° turn about y points the ledge's forward along +x, which the cube's forward must
		// match.
		ledge.transform.rotation = Quaternion.Euler(0, 90, 0);
		var box = ledge.AddComponent<BoxCollider>();
		box.size = new Vector3(4, 1, 2);
		box.center = new Vector3(0, 0.5f, 0);
		ledge.AddComponent<LedgeTriggerRenderer>();
		Host.Step();
		var cube = ledge.transform.GetChild(0).gameObject;
		Assert.Equal("LedgeTrigger_visual", cube.name);
		Assert.True(cube.collider == null);
		// Yellow of (1, 0.92, 0.016) at half alpha, set on the _TintColor property.
		Assert.Equal(new Color(1, 0.92f, 0.016f, 0.5f), cube.renderer.material.GetColor("_TintColor"));
		// The cube sits at the collider centre in world space and its world scale equals the box
		// size, so it covers the collider exactly.
		Assert.Equal(ledge.transform.TransformPoint(box.center), cube.transform.position);
		Assert.Equal(box.size, cube.transform.lossyScale);
		Assert.Equal(ledge.transform.forward, cube.transform.forward);
		var material = cube.renderer.material;
		// Removing the renderer component destroys the cube and the material made for it after one
		// frame.
		Object.Destroy(ledge.GetComponent<LedgeTriggerRenderer>());
		Host.Step();
		Assert.True(cube == null && material == null);
	}

	[Fact]
	public void IconGizmoDrawsTheIconOfItsState()
	{
		var icon = new GameObject("p").AddComponent<IconGizmo>();
		// Strips the icon prefix and the .png-at-origin suffix, so only the state part of each
		// drawn icon name is compared.
		string Drawn() => string.Join(",", Host.DrawGizmos()).Replace("icon icons_utility_", "").Replace(".png at (0.0, 0.0, 0.0)", "");
		Assert.Equal("curvePointMain", Drawn());
		icon.isJunctionPoint = true;
		Assert.Equal("", Drawn());
		icon.isControlPoint = true;
		Assert.Equal("curvePoint", Drawn());
		icon.SetInError(true);
		Assert.Equal("curvePoint_error", Drawn());
		icon.DrawGizmo(false);
		Assert.Equal("", Drawn());
		// After Reset and DrawGizmo(true), setting hasModifier still leaves nothing drawn.
		icon.Reset();
		icon.DrawGizmo(true);
		icon.hasModifier = true;
		Assert.Equal("", Drawn());
	}

	[Fact]
	public void TegraDestructionControlDestroysPerSocFamilyAndFlags()
	{
		var T4 = nvsyscaps.Nv_TegraSocFamily.NV_SOC_FMLY_T4_XXX;
		var T1 = nvsyscaps.Nv_TegraSocFamily.NV_SOC_FMLY_T1_XXX;
		var T9 = nvsyscaps.Nv_TegraSocFamily.NV_SOC_FMLY_T9_XXX;
		// Each case is a SoC family with the destroyK1 and destroyX1 flags; by the expected list,
		// the default family is destroyed with neither flag, T4 and T1 with destroyK1, T9 with
		// destroyX1, and the last three pairings keep the object.
		var cases = new[] { (default(nvsyscaps.Nv_TegraSocFamily), false, false), (T4, true, false), (T1, true, false), (T9, false, true), (T4, false, true), (T1, false, false), (T9, true, false) };
		var destroyed = new List<bool>();
		foreach (var (family, k1, x1) in cases)
		{
			nvsyscaps.SocFamily = family;
			var control = new GameObject("t").AddComponent<FPLTegraDestructionControl>();
			control.destroyK1 = k1;
			control.destroyX1 = x1;
			Host.Step();
			destroyed.Add(control == null);
		}
		// The family is a static value, so it is put back for the tests that follow.
		nvsyscaps.SocFamily = default;
		Assert.Equal(new[] { true, true, true, true, false, false, false }, destroyed);
	}

	[Fact]
	public void FPSCounterCountsTheFramesOfTheLastSecond()
	{
		var counter = new FPLFPSCounter();
		void Frames(int n) { for (int i = 0; i < n; i++) { Host.Step(0.125f); counter.Update(); } }
		// Eight frames of 0.125 s make exactly 1 s and give no reading yet; after the ninth frame,
		// FPS reads the 8 frames of that second.
		Frames(8);
		Assert.Equal(0, counter.FPS);
		Frames(1);
		Assert.Equal(8, counter.FPS);
	}

	[Fact]
	public void TexturesSaveLoadAndCopy()
	{
		var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false) { name = "t" };
		// 10/255 is exact in an 8-bit channel, so the pixels compare equal after the PNG round
		// trip.
		tex.SetPixels(new[] { Color.red, new Color(0, 1, 0, 0.2f), new Color(10 / 255f, 0, 1), Color.clear });
		FPLTextureUtils.DeletePNG("t.png");
		Assert.False(FPLTextureUtils.ExistsPNG("t.png"));
		Assert.True(FPLTextureUtils.SavePNG(tex, "t.png"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "t.png")));
		Assert.Equal(tex.GetPixels(), FPLTextureUtils.LoadPNG("t.png").GetPixels());
		FPLTextureUtils.DeletePNG("t.png");
		Assert.False(FPLTextureUtils.ExistsPNG("t.png"));
		Assert.Null(FPLTextureUtils.LoadPNG("t.png"));
		// Saving into a folder that does not exist returns false.
		Assert.False(FPLTextureUtils.SaveTextureAsPNG(tex, Path.Combine(Application.persistentDataPath, "no", "dir", "t.png")));
		var clone = FPLTextureUtils.CloneTexture(tex);
		Assert.Equal("t_clone", clone.name);
		Assert.Equal(tex.GetPixels(), clone.GetPixels());
		var rt = new RenderTexture(4, 4, 0);
		RenderTexture.active = rt;
		GL.Clear(false, true, Color.blue);
		// A 1×1 rect from the blue render texture is written at (1, 1), so only the last of the
		// four pixels changes; active is expected to be null afterwards, though it was set to rt.
		FPLTextureUtils.CopyRenderTextureToTexture2D(rt, clone, new Rect(0, 0, 1, 1), new Vector2(1, 1));
		Assert.Equal(new[] { Color.red, new Color(0, 1, 0, 0.2f), new Color(10 / 255f, 0, 1), Color.blue }, clone.GetPixels());
		Assert.Null(RenderTexture.active);
		var square = new Texture2D(2, 2);
		square.SetPixels(new[] { Color.black, Color.white, Color.white, Color.white });
		Assert.Equal(new[] { 0, 0.5f, 0.5f, 0.75f }, FPLTextureUtils.ScaleTexture(square, 2, 2).GetPixels().Select(c => c.r));
		Assert.False(FPLTextureUtils.IsErrorImage(new Texture2D(16, 8)));
		var error = new Texture2D(8, 8);
		// An 8×8 texture counts as an error image and is destroyed by the check; a 16×8 one does
		// not.
		Assert.True(FPLTextureUtils.IsErrorImage(error));
		Assert.True(error == null);
	}

	[Fact]
	public void TextureMegabytesFollowFormatAndMipmaps()
	{
		// 1024 × 1024 × 3 bytes is 3 MB with 1 MB as 1,048,576 bytes; the render texture's
		// expected 1 MB is 512 × 512 × 4 bytes.
		Assert.Equal(3f, FPLTextureUtils.GetTextureMegabytes(new Texture2D(1024, 1024, TextureFormat.RGB24, false)));
		Assert.Equal(3.99f, FPLTextureUtils.GetTextureMegabytes(new Texture2D(1024, 1024, TextureFormat.RGB24, true)), 4);
		Assert.Equal(1f, FPLTextureUtils.GetTextureMegabytes(new RenderTexture(512, 512, 24)));
	}

	[Fact]
	public void MemoryProfileListsTexturesAndAudio()
	{
		new Texture2D(512, 512, TextureFormat.ARGB32, false) { name = "hero" };
		new Texture2D(1024, 1024, TextureFormat.ARGB32, false) { name = "Font Texture" };
		new AudioClip { name = "music", length = 2, samples = 88200 };
		string list = FPLMemoryProfileUtils.ListLoadedTextures();
		// The hero line is expected twice; at 4 bytes a pixel, the 512 × 512 ARGB32 texture is 1
		// MB, and the font texture is left out of both the list and the total.
		Assert.Equal(2, list.Split("NAME = 'hero' SIZE = '512X512' FORMAT = 'ARGB32' hasMipmaps = 'False' MEGABYTES = '1'").Length - 1);
		Assert.DoesNotContain("Font Texture", list);
		Assert.Contains("Total textures megabytes = '1'", list);
		Assert.Equal(1f, FPLMemoryProfileUtils.GetAllTexturesMegabytes());
		Assert.Contains("NAME = 'music' SECONDS = '2' SAMPLES = '88200'\n", FPLMemoryProfileUtils.ListLoadedAudio());
	}
}
