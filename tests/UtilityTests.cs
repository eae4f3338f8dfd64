using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class UtilityTestsPart : MonoBehaviour { public int a; public float B { get; set; } public float C { get; set; } }
public class UtilityTestsMark : MonoBehaviour { }

public class UtilityTests : SceneTest
{
	/// <summary>
	/// Each test gets its own folder, which Dispose removes.
	/// </summary>
	readonly string dir = Directory.CreateTempSubdirectory().FullName;
	static readonly byte[] id = Encoding.ASCII.GetBytes("standin-device-0001"), der = { 0x30, 6, 2, 1, 1, 2, 1, 1 };

	public override void Dispose() { base.Dispose(); Directory.Delete(dir, true); }

	/// <summary>
	/// Four big-endian bytes: 19 gives 00 00 00 13, and -1 gives FF FF FF FF.
	/// </summary>
	static byte[] BE(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
	static byte[] Cat(params byte[][] parts) { return parts.SelectMany(p => p).ToArray(); }

	[Fact]
	public void UtilityTests_GetDeviceQuitsWithoutValidToken()
	{
		Application.persistentDataPath = dir;
		string drm = dir + "/DRM.bin";
		new GameObject().AddComponent<GetDevice>();
		Host.Step();
		// Each failing start adds one quit.
		Assert.Equal(1, Application.quitCount);
		Assert.Contains(Debug.messages, m => m.StartsWith("DRM.bin file not Found"));
		// Token layout: the id length, the id, the length of a second field, that field's bytes,
		// then der.
		File.WriteAllBytes(drm, Cat(BE(id.Length), id, BE(0), der));
		new GameObject().AddComponent<GetDevice>();
		Host.Step();
		Assert.Equal(2, Application.quitCount);
		Assert.Contains(Debug.messages, m => m.StartsWith("Invalid Token"));
		File.Delete(drm);
		// With a directory in the file's place the read throws. The exception text is logged and
		// the component still quits.
		Directory.CreateDirectory(drm);
		new GameObject().AddComponent<GetDevice>();
		Host.Step();
		Assert.Equal(3, Application.quitCount);
		Assert.Contains(Debug.messages, m => m.StartsWith("System.UnauthorizedAccessException"));
	}

	[Fact]
	public void UtilityTests_TokenCheckRefusesBadTokens()
	{
		string path = dir + "/DRM.bin";
		Assert.Throws<FileNotFoundException>(() => TokenCheck.validateDevice(path));
		// Each token breaks one rule: too short for a length, a negative or overlong id length, a
		// negative or overlong second length, a non-empty second field, or a tail other than der.
		foreach (var token in new[] {
			new byte[] { 0, 0, 0 },
			Cat(BE(-1), id, BE(0), der),
			Cat(BE(int.MaxValue), id, BE(0), der),
			Cat(BE(id.Length), id, BE(-1), der),
			Cat(BE(id.Length), id, BE(100), der),
			Cat(BE(id.Length), id, BE(2), new byte[] { 7, 7 }, der),
			Cat(BE(id.Length), id, BE(0), new byte[] { 1, 2, 3 }) })
		{
			File.WriteAllBytes(path, token);
			Assert.Throws<InvalidToken>(() => TokenCheck.validateDevice(path));
		}
		// Only two tokens reach the signature check; the rest fail on their lengths.
		Assert.Equal(2, Debug.messages.Count(m => m == "signature verification failed."));
	}

	[Fact]
	public void UtilityTests_ParentSearchAndHierarchyPath()
	{
		var root = new GameObject("Root");
		var mid = new GameObject("Child");
		var leaf = new GameObject("Leaf");
		mid.transform.parent = root.transform;
		leaf.transform.parent = mid.transform;
		Assert.Null(GameObjectUtils.GetComponentInParents<UtilityTestsPart>(leaf.transform));
		var onRoot = root.AddComponent<UtilityTestsPart>();
		// The search starts at the given transform, and the nearest match wins.
		Assert.Same(onRoot, GameObjectUtils.GetComponentInParents<UtilityTestsPart>(leaf.transform));
		Assert.Same(onRoot, GameObjectUtils.GetComponentInParents<UtilityTestsPart>(root.transform));
		var onMid = mid.AddComponent<UtilityTestsPart>();
		Assert.Same(onMid, GameObjectUtils.GetComponentInParents<UtilityTestsPart>(leaf.transform));
		Assert.Equal("Root/Child/Leaf", FPLUtils.GetHierarchyPath(leaf.transform));
		Assert.Equal("", FPLUtils.GetHierarchyPath(null));
	}

	[Fact]
	public void UtilityTests_CopyComponent()
	{
		var src = new GameObject("src");
		var s = src.AddComponent<UtilityTestsPart>();
		s.a = 3; s.B = 4; s.C = 5; s.enabled = false;
		var dst = new GameObject("dst");
		var d = dst.AddComponent<UtilityTestsPart>();
		// Copies fields and enabled, not properties.
		GameObjectUtils.CopyComponentValues<UtilityTestsPart>(dst, src);
		Assert.Equal(3, d.a);
		Assert.Equal(0, d.B);
		Assert.False(d.enabled);
		// Property names match ignoring case, and only the named property is copied.
		GameObjectUtils.CopyComponentPropertyValue<UtilityTestsPart>("b", dst, src);
		Assert.Equal(4, d.B);
		Assert.Equal(0, d.C);
		d.a = 0;
		// Copies both fields and properties.
		GameObjectUtils.CopyComponent<UtilityTestsPart>(dst, src);
		Assert.Equal(3, d.a);
		Assert.Equal(5, d.C);
		// Copying from an object without the component removes it from dst once the frame ends.
		GameObjectUtils.CopyComponent<UtilityTestsPart>(dst, new GameObject());
		Host.Step();
		Assert.Null(dst.GetComponent<UtilityTestsPart>());
	}

	[Fact]
	public void UtilityTests_CopyInChildFindsChildByMarker()
	{
		GameObject[] objs = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			objs[i] = new GameObject();
			objs[i].AddComponent<UtilityTestsPart>();
			var child = new GameObject();
			child.transform.parent = objs[i].transform;
			child.AddComponent<UtilityTestsMark>();
			var p = child.AddComponent<UtilityTestsPart>();
			p.a = i * 7; p.B = i * 7;
		}
		var d = objs[0].GetComponentInChildren<UtilityTestsMark>().GetComponent<UtilityTestsPart>();
		// Copies between the children that carry the marker; the parents' components stay
		// untouched.
		GameObjectUtils.CopyComponentValuesInChild<UtilityTestsPart, UtilityTestsMark>(objs[0], objs[1]);
		Assert.Equal(7, d.a);
		Assert.Equal(0, d.B);
		GameObjectUtils.CopyComponentPropertyValueInChild<UtilityTestsPart, UtilityTestsMark>("B", objs[0], objs[1]);
		Assert.Equal(7, d.B);
		Assert.Equal(0, objs[0].GetComponent<UtilityTestsPart>().a);
		GameObjectUtils.CopyComponentValuesInChild<UtilityTestsPart, UtilityTestsMark>(objs[0], new GameObject());
		Assert.Contains(Debug.messages, m => m.StartsWith("Could not find component UtilityTestsMark in source object!"));
	}

	[Fact]
	public void UtilityTests_DumpObjectsToFile()
	{
		new GameObject("Dumped").AddComponent<UtilityTestsPart>().a = 42;
		string file = dir + "/dump.txt";
		GameObjectUtils.DumpObjectsToFile(file);
		string text = File.ReadAllText(file);
		Assert.StartsWith("1 active objects...\n[0]---", text);
		Assert.Contains("Dumped Pos: ", text);
		Assert.Contains("  [UtilityTestsPart] - Enabled\n", text);
		Assert.Contains("    a [System.Int32] 42\n", text);
		// Auto-properties appear through their backing fields.
		Assert.Contains("    <B>k__BackingField [System.Single] 0\n", text);
	}

	[Fact]
	public void UtilityTests_JsonFileAndGetters()
	{
		var file = new JSONFile();
		var e = file.CreateEntry();
		e.AddField("ID", 2.9f);
		e.AddField("NAME", new JSONObject(JSONObject.Type.STRING) { str = "x" });
		e.AddField("ON", new JSONObject(JSONObject.Type.BOOL) { b = true });
		file.CreateEntry().AddField("ID", 5);
		string path = dir + "/j.json";
		Assert.True(file.Save(path));
		int reads = 0;
		var got = new List<JSONObject>();
		// The first callback runs once per file read, the second once per entry.
		Assert.True(new JSONFile().Load(path, () => reads++, got.Add));
		Assert.Equal(1, reads);
		Assert.Equal(2, got.Count);
		// GetInt truncates 2.9 to 2. A field of another type gives the default.
		Assert.Equal(2, JSONUtil.GetInt(got[0], "ID"));
		Assert.Equal(2.9f, JSONUtil.GetFloat(got[0], "ID"));
		Assert.Equal("x", JSONUtil.GetString(got[0], "NAME"));
		Assert.True(JSONUtil.GetBool(got[0], "ON"));
		Assert.Equal(5, JSONUtil.GetInt(got[1], "ID"));
		Assert.Equal(9, JSONUtil.GetInt(got[0], "NAME", 9));
		Assert.Equal(1f, JSONUtil.GetFloat(got[1], "NAME", 1f));
		Assert.Equal("d", JSONUtil.GetString(got[0], "ID", "d"));
		Assert.True(JSONUtil.GetBool(got[1], "ON", true));
		File.WriteAllText(path, "");
		// An empty file loads as a success with no callbacks; a missing file fails.
		Assert.True(new JSONFile().Load(path, () => reads++, got.Add));
		Assert.False(new JSONFile().Load(dir + "/none.json", () => reads++, got.Add));
		Assert.Equal(1, reads);
		Assert.Equal(2, got.Count);
		var json = new JSONObject(JSONUtil.DictionaryToJson(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }));
		// Keys keep their insertion order.
		Assert.Equal(new[] { "a", "b" }, json.keys);
		Assert.Equal("2", json["b"].str);
	}

	[Fact]
	public void UtilityTests_Logging()
	{
		Host.Run(3);
		// Every line carries the frame count. Only Log adds the prefix, and only LogForTest adds
		// the caller.
		Logging.Log("a");
		Logging.LogWarning("b");
		Logging.LogError("c");
		Logging.LogForTest("d");
		Logging.StartBufferedLog();
		Logging.BufferedLog("x");
		Logging.BufferedLog("y");
		// Buffered lines are held until StopBufferedLog joins them into one message, each followed
		// by a newline.
		Assert.Equal(4, Debug.messages.Count);
		Logging.StopBufferedLog();
		Assert.Equal(new[] { "Lornetra Log: a [fm: 3]", "b [fm: 3]", "c [fm: 3]",
			"[UtilityTests.UtilityTests_Logging]:d [fm: 3]", "x\ny\n" }, Debug.messages);
		Debug.messages.Clear();
		// Outside a debug build nothing is logged, buffered output included.
		Debug.isDebugBuild = false;
		Logging.Log("a");
		Logging.LogWarning("b");
		Logging.LogError("c");
		Logging.LogForTest("d");
		Logging.StopBufferedLog();
		Assert.Empty(Debug.messages);
	}

	[Fact]
	public void UtilityTests_LockFreeQueue()
	{
		var q = new LockFreeQueue<int>();
		// Four producers add 1000 values each. Each producer's values must come out in its own
		// order, and none may be lost.
		Parallel.For(0, 4, t => { for (int i = 0; i < 1000; i++) q.Enqueue(t * 1000 + i); });
		var got = new List<int>();
		while (q.Dequeue(out int v)) got.Add(v);
		for (int t = 0; t < 4; t++)
			Assert.Equal(Enumerable.Range(t * 1000, 1000), got.Where(x => x / 1000 == t));
		Assert.Equal(4000, got.Count);
		Assert.False(q.Dequeue(out int none));
		var s = new LockFreeQueue<string>();
		// Dequeue without an out parameter gives null when the queue is empty.
		Assert.Null(s.Dequeue());
		s.Enqueue("a");
		s.Enqueue("b");
		Assert.Equal("a", s.Dequeue());
		Assert.Equal("b", s.Dequeue());
	}
}
