/*
 * Scene tests that build water volumes, ripple surfaces, floating bodies and perturbers, set their
 * serialized private fields by name through Set and Get, then advance the simulation with
 * Host.Step, Run or RunFor and assert on the resulting state. Water builds a trigger box to stand
 * for a water volume. Surface builds one rippling surface that most ripple tests share and
 * activate only after configuring. Offsets and Queue read back simulation state for the
 * assertions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MIVIRO;
using UnityEngine;
using Xunit;

public class WaterTests : SceneTest
{
	/// <summary>
	/// Surface uses this as its simulation period and the ripple tests step by the same delta, so
	/// each step covers one period.
	/// </summary>
	const float F = 1 / 64f;

	// kind: 1 water, 0 another surface, -1 no receiver
	static BoxCollider Water(float top, int kind = 1)
	{
		var o = new GameObject("w" + top);
		var c = o.AddComponent<BoxCollider>();
		c.isTrigger = true;
		c.size = new Vector3(10, 2, 10);
		// The box is 2 high and centred one unit below top, so Water(1) spans y from -1 to 1.
		o.transform.position = new Vector3(0, top - 1, 0);
		// A negative kind adds no SurfaceEffectReceiver at all; zero or more is cast straight to a
		// SurfaceType.
		if (kind >= 0)
			o.AddComponent<SurfaceEffectReceiver>().m_surfaceType = (SurfaceEffectTable.SurfaceType)kind;
		return c;
	}

	// 8x4 buffer over an 8x2x4 water trigger, mesh of 4 rows of 8 vertices at height 1
	static WaterRippleSurface Surface(bool cpu = true, Shader sim = null)
	{
		// Created inactive so the fields set below are in place before the component first runs.
		var o = Inactive("s");
		var c = o.AddComponent<BoxCollider>();
		c.isTrigger = true;
		c.size = new Vector3(8, 2, 4);
		o.AddComponent<SurfaceEffectReceiver>().m_surfaceType = SurfaceEffectTable.SurfaceType.Water;
		// Vertex i sits at x = i % 8, z = i / 8, so each row of 8 vertices lines up with the 8
		// offsets of one cross section.
		o.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = Enumerable.Range(0, 32).Select(i => new Vector3(i % 8, 1, i / 8)).ToArray() };
		var s = o.AddComponent<WaterRippleSurface>();
		Set(s, "mBufferWidth", 8);
		Set(s, "mBufferHeight", 4);
		Set(s, "mCpuCalcEnable", cpu);
		Set(s, "mSimulationPeriod", F);
		Set(s, "mWaterSimulationShader", sim);
		return s;
	}

	static Shader Sh(params string[] p)
	{
		// The shader's properties list declares which properties it exposes, which lets a test add
		// or omit required ones.
		var s = Shader.Find("x");
		s.properties.AddRange(p);
		return s;
	}

	static float[] Offsets(WaterRippleSurface s, int n = 8)
	{
		var o = new float[n];
		s.GetCrossSectionVertexOffsets(ref o);
		return o;
	}

	static float[] Queue(WaterRippleSurface s, string p = "Strength")
	{
		// Reads the pending perturbance queue by reflection, taking property p of each entry as a
		// float.
		return Get<IList>(s, "mPerturbances").Cast<object>().Select(q => (float)q.GetType().GetProperty(p).GetValue(q)).ToArray();
	}

	static void Near(Vector3 a, Vector3 b)
	{
		Assert.True(Vector3.Distance(a, b) < 1e-3f, a + " " + b);
	}

	[Fact]
	public void DetectionTracksWaterCollidersOnly()
	{
		var w1 = Water(1);
		var w2 = Water(1.5f);
		Water(1.2f, 0);
		Water(1.2f, -1);
		var d = new GameObject("b").AddComponent<WaterDetectionController>();
		d.gameObject.AddComponent<BoxCollider>();
		var log = new List<string>();
		d.WaterEnterHandlers += (s, e) => log.Add("in");
		d.WaterLeaveHandlers += (s, e) => log.Add("out " + e.WaterCollider.name);
		// Three frames per move give the trigger callbacks time to report entering or leaving.
		Action<float> go = y => { d.transform.position = new Vector3(0, y, 0); Host.Run(3); };
		go(10);
		go(0.25f);
		// Only the two Water-typed volumes count; the other-surface and receiver-less boxes at 1.2
		// are ignored, and Depth is measured from the highest top, 1.5 - 0.25 = 1.25.
		Assert.Equal(2, d.OccupiedWaterColliders.Count);
		Assert.Equal(1.25f, d.Depth, 4);
		// The unit box now spans -1.7 to -0.7, overlapping w1 (-1 to 1) but not w2 (-0.5 to 1.5),
		// so depth is 1 - (-1.2) = 2.2.
		go(-1.2f);
		Assert.Equal(new Collider[] { w1 }, d.OccupiedWaterColliders);
		Assert.Equal(2.2f, d.Depth, 4);
		go(0.25f);
		// Destroying an occupied volume drops it from the list, and depth falls back to w1's top:
		// 1 - 0.25 = 0.75.
		UnityEngine.Object.Destroy(w2.gameObject);
		Host.Step();
		Assert.Equal(new Collider[] { w1 }, d.OccupiedWaterColliders);
		Assert.Equal(0.75f, d.Depth, 4);
		// Still touching w1, but the centre is above its top, so depth is 0 rather than -0.2.
		go(1.2f);
		Assert.Equal(0, d.Depth);
		go(10);
		// Enter fires once for the first volume and leave once for the last, and destroying w2
		// raised no leave.
		Assert.Equal(new[] { "in", "out w1" }, log);
		// a water volume destroyed while occupied, then another entered and left
		go(0.25f);
		UnityEngine.Object.Destroy(w1.gameObject);
		Host.Step();
		// The replacement volume is also named w1, which is why the final leave reads "out w1".
		Water(1);
		go(0.25f);
		go(10);
		// Destroying the last occupied volume raised no leave, yet entering the new one raised a
		// second enter.
		Assert.Equal(new[] { "in", "out w1", "in", "in", "out w1" }, log);
	}

	[Fact]
	public void BuoyancySettlesBodiesByDensity()
	{
		Water(0);
		// density, drop height, resting height
		var cases = new[] { new[] { 550f, 0, -0.005f }, new[] { 500f, 3, 0 }, new[] { 250f, 1, 0.375f } };
		var bodies = cases.Select((c, i) =>
		{
			var b = new GameObject("b" + i);
			b.AddComponent<BoxCollider>();
			b.transform.position = new Vector3(3 * i - 3, c[1], 0);
			Set(b.AddComponent<WaterBuoyancyController>(), "m_density", c[0]);
			return b;
		}).ToArray();
		// The body never gets a Rigidbody from the test, yet one is read below after settling.
		Host.RunFor(60);
		// 8 voxels of half height 0.25, each 1000/(8*density) of the weight: a voxel's share is
		// sqrt of 0 half a voxel above the surface up to 1 half a voxel below
		for (int i = 0; i < 3; i++)
		{
			// For density 250 each voxel carries 0.5 of the weight; at y 0.375 the lower voxel
			// centres sit at 0.125, share sqrt((0.25 - 0.125) / 0.5) = 0.5, and four of them give
			// 4 * 0.5 * 0.5 = 1, while the upper centres at 0.625 share 0.
			Assert.Equal(cases[i][2], bodies[i].transform.position.y, 4);
			Assert.Equal(0, bodies[i].GetComponent<Rigidbody>().velocity.magnitude, 4);
		}
	}

	[Fact]
	public void BuoyancyConcaveMeshKeepsInsideVoxels()
	{
		var cube = GameObject.CreatePrimitive(PrimitiveType.Cube).GetComponent<MeshFilter>().sharedMesh;
		Vector3[] v = cube.vertices;
		int[] t = cube.triangles;
		var b = Inactive("b");
		var mc = b.AddComponent<MeshCollider>();
		mc.convex = true;
		// Two unit cubes at x = -1 and x = 1 in one mesh; the gap between them is what the concave
		// test must leave empty.
		mc.sharedMesh = new Mesh { vertices = v.Select(p => p + Vector3.left).Concat(v.Select(p => p + Vector3.right)).ToArray(), triangles = t.Concat(t.Select(i => i + 8)).ToArray() };
		var f = b.AddComponent<WaterBuoyancyController>();
		Set(f, "m_isConcave", true);
		Set(f, "m_slicesPerAxis", 3);
		b.SetActive(true);
		Host.Step();
		// 27 cell centres, 18 inside the two cubes, welded to 16
		var vox = Get<List<Vector3>>(f, "voxels");
		Assert.Equal(16, vox.Count);
		Assert.All(vox, p => Assert.Equal(1, Mathf.Abs(p.x), 4));
		// The collider is still convex after voxelizing.
		Assert.True(mc.convex);
	}

	[Fact]
	public void RippleCpuSpreadsDampsAndMovesMesh()
	{
		var s = Surface();
		s.gameObject.SetActive(true);
		Host.Step(F);
		s.Perturb(new Bounds(new Vector3(-3, 0, 0), Vector3.one), 1);
		Host.Step(F);
		float[] o = Offsets(s);
		Assert.Equal(0.75f * 0.99625f, o[0], 5);
		// The perturbed column rises and one step spreads it to column 2 but not column 3.
		Assert.True(o[2] > 0 && o[3] == 0);
		Vector3[] v = s.GetComponent<MeshFilter>().mesh.vertices;
		// Row r moves by offset * 0.5 * (1 - r / 4), so row 0 takes the full half offset and row 3
		// a quarter of it.
		for (int j = 0; j < 32; j++)
			Assert.Equal(1 + o[j % 8] * 0.5f * (1 - j / 8 / 4f), v[j].y, 5);
		s.renderer.enabled = false;
		s.Perturb(new Vector2(0.9f, 0), 0, 1);
		Host.Run(5, F);
		// While the renderer is disabled the offsets stay frozen, even with a perturbance queued.
		Assert.Equal(o, Offsets(s));
		s.renderer.enabled = true;
		Host.Step(F);
		o = Offsets(s);
		// Once rendering resumes, one step shows the queued perturbance at column 3 without
		// reaching column 6.
		Assert.True(o[3] > 0 && o[6] == 0);
		Host.RunFor(60, F);
		// Damping brings every offset back to exactly zero, not merely near it.
		Assert.All(Offsets(s), x => Assert.Equal(0, x));
	}

	[Fact]
	public void RippleGpuValidatesShadersAndBlits()
	{
		var sim = Sh("_MainTex", "_PrevTex", "_PerturbPosition", "_PerturbRadius", "_PerturbStrength", "_Damping", "_SleepThreshold");
		var s = Surface(false, sim);
		s.renderer.material = new Material(Sh("_BumpTex", "_Height"));
		s.gameObject.SetActive(true);
		Host.Step(F);
		s.Perturb(new Vector2(2, -1), 0, 5);
		Host.Step(F);
		var m = Get<Material>(s, "mWaterSimulationMaterial");
		// The asserted values show position and strength clamped into 0 to 1 and the zero radius
		// raised to 0.01.
		Assert.Equal(new Vector4(1, 0, 0, 0), m.GetVector("_PerturbPosition"));
		Assert.Equal(0.01f, m.GetFloat("_PerturbRadius"));
		Assert.Equal(1, m.GetFloat("_PerturbStrength"));
		Assert.Equal(0.005f, m.GetFloat("_SleepThreshold"));
		Material r = s.renderer.material;
		var bump = (RenderTexture)r.GetTexture("_BumpTex");
		Assert.Equal(new[] { 8, 4 }, new[] { bump.width, bump.height });
		// The previous buffer is the texture the material renders as bumps, while the simulation
		// writes into a different one.
		Assert.Same(m.GetTexture("_PrevTex"), bump);
		Assert.NotSame(bump, m.GetTexture("_MainTex"));
		r.SetFloat("_Height", 2);
		// VertexOffsetScale follows the material's _Height as it changes.
		Assert.Equal(2, s.VertexOffsetScale);
		var bad = Surface(false, sim);
		bad.renderer.material = new Material(Sh("_BumpTex"));
		// Activating without _Height on the material throws, naming the missing property.
		Assert.Equal("_Height", Assert.Throws<ArgumentNullException>(() => bad.gameObject.SetActive(true)).ParamName);
	}

	[Fact]
	public void CrossSectionFollowsVisibleSurface()
	{
		var s = Surface();
		s.gameObject.SetActive(true);
		var c = Inactive("c");
		var mf = c.AddComponent<MeshFilter>();
		mf.sharedMesh = new Mesh { vertices = Enumerable.Repeat(Vector3.one, 6).ToArray() };
		var x = c.AddComponent<WaterRippleCrossSection>();
		Set(x, "m_observedWaterRippleSurfaceBehavior", s);
		Set(x, "m_observedWaterRippleSurfaceRenderer", s.renderer);
		Set(x, "m_bufferWidth", 4);
		c.SetActive(true);
		Host.Step(F);
		s.Perturb(new Vector2(0.5f, 0), 0.1f, 1);
		Host.Run(3, F);
		float[] o = Offsets(s, 4);
		Assert.True(o[1] > 0);
		// The first m_bufferWidth vertices take 1 + offset * 0.5; the remaining two stay at their
		// original height of 1.
		Assert.Equal(o.Select(h => 1 + h * 0.5f).Concat(new[] { 1f, 1f }), mf.mesh.vertices.Select(p => p.y));
		s.renderer.enabled = false;
		mf.mesh.vertices = new Vector3[6];
		Host.Step(F);
		// With the surface renderer hidden the cross-section mesh is left unwritten.
		Assert.All(mf.mesh.vertices, p => Assert.Equal(0, p.y));
	}

	[Fact]
	public void PerturberPerturbsOnEnterStayAndLeave()
	{
		var s = Surface();
		s.gameObject.SetActive(true);
		// With the surface disabled, every perturbance the perturber sends is still in the queue
		// for the final assert.
		s.enabled = false;
		var b = new GameObject("b");
		b.AddComponent<BoxCollider>();
		b.transform.position = Vector3.up * 9;
		var p = b.AddComponent<WaterRippleSurfacePerturber>();
		Set(p, "m_perturbanceStrengthOnEnter", 0.9f);
		Set(p, "m_perturbanceStrengthOnStay", 0.2f);
		Set(p, "m_perturbanceStrengthOnLeave", 0.4f);
		Host.Run(3, F);
		b.transform.position = new Vector3(-3, 0, 0);
		Host.Run(30, F);
		Set(p, "m_perturbancePeriodOnStay", 0.5f);
		// Over 1.1 s with a 0.5 s stay period, three stay perturbances are queued, between the
		// enter and the leave.
		Host.RunFor(1.1f, F);
		Set(p, "m_perturbancePeriodOnStay", 0f);
		b.transform.position = Vector3.up * 9;
		Host.Run(3, F);
		Assert.Equal(new[] { 0.9f, 0.2f, 0.2f, 0.2f, 0.4f }, Queue(s));
		Assert.Equal(0.0625f, Queue(s, "Radius")[0]);
	}

	[Fact]
	public void FloaterFollowsGerstnerWaves()
	{
		var w = new GameObject("w");
		var m = new Material(Shader.Find("w"));
		w.AddComponent<Renderer>().material = m;
		m.SetVector("_GSteepness", new Vector4(0.5f, 0, 0, 0));
		m.SetVector("_GAmplitude", new Vector4(1, 0, 0, 0));
		m.SetVector("_GFrequency", new Vector4(1, 0, 0, 0));
		m.SetVector("_GDirectionAB", new Vector4(1, 0, 0, 0));
		m.SetFloat("_GerstnerIntensity", 1);
		var f = new GameObject("f").AddComponent<GerstnerWaveFloater>();
		f.m_water4Object = w;
		f.m_offset = Vector3.up;
		Host.Step();
		Near(new Vector3(0.5f, 1, 0) / 30, f.transform.position);
		Host.RunFor(20);
		Vector3 q = f.transform.position;
		// Settled on the wave, the floater's x satisfies x = 0.5 cos x and its height is the
		// offset 1 plus sin x.
		Near(new Vector3(0.5f * Mathf.Cos(q.x), 1 + Mathf.Sin(q.x), 0), q);
		Near(new Vector3(-Mathf.Cos(q.x), 2, 0).normalized, f.transform.rotation * Vector3.up);
		m.SetVector("_GSpeed", new Vector4(1, 0, 0, 0));
		float ph = 1 + Time.time;
		// With a speed set, the phase at (1, 7, 2) is x plus time, and steepness and amplitude
		// displace x and y.
		Near(new Vector3(1 + 0.5f * Mathf.Cos(ph), 7 + Mathf.Sin(ph), 2), GerstnerWaveFloater.GetWaveAtPosition(new Vector3(1, 7, 2), w));
		var n = new GameObject("n").AddComponent<GerstnerWaveFloater>();
		n.transform.position = Vector3.one;
		Host.Run(5);
		Assert.Equal(Vector3.one, n.transform.position);
		// A floater with no wave object stays put and logs that it cannot float.
		Assert.Contains(Debug.messages, e => e.Contains("Cannot float n"));
	}

	[Fact]
	public void RippleErrorPaths()
	{
		var s = Surface();
		s.gameObject.SetActive(true);
		((BoxCollider)s.collider).size = Vector3.zero;
		// A zero-size collider makes bounds perturbances queue nothing.
		s.Perturb(new Bounds(Vector3.zero, Vector3.one), 1);
		Assert.Empty(Queue(s));
		// Adding a cross section with no observed surface set throws, naming that field.
		Assert.Equal("m_observedWaterRippleSurfaceBehavior", Assert.Throws<ArgumentNullException>(() => new GameObject().AddComponent<WaterRippleCrossSection>()).ParamName);
	}
}
