/*
 * Makes an object float on water. It evaluates on the CPU a four-wave Gerstner sum whose
 * parameters are read from the water material's _G vectors and _GerstnerIntensity. Start records
 * the spawn position and caches the parameters; with m_runtimeUpdate set, Update rereads them
 * every frame so material edits take effect. Each frame the displacement at the object's current
 * XZ is added to the spawn position plus m_offset, and position and rotation ease toward that
 * target and toward the surface normal. GetWaveAtPosition is a static single query that reads the
 * material on every call.
 */
using UnityEngine;

public class GerstnerWaveFloater : MonoBehaviour
{
	/// <summary>
	/// The easing rate is deltaTime * m_lerpFactor. With 2 at 60 fps each frame closes about 3.3%
	/// of the remaining gap; once the product reaches 1, Lerp clamps and the object snaps.
	/// </summary>
	public float m_lerpFactor = 2.0f;

	public GameObject m_water4Object;
	public Vector3 m_offset;
	public bool m_runtimeUpdate;

	/// <summary>
	/// Kept as a field so OnDrawGizmos can draw the last computed displacement.
	/// </summary>
	private Vector3 m_waveOffset;
	private Vector3 m_initPosition;

	private Material m_water4Material;

	private Vector4 m_steepness;
	private Vector4 m_amp;
	private Vector4 m_freq;
	private Vector4 m_speed;
	private Vector4 m_dirAB;
	private Vector4 m_dirCD;
	private float m_intensity;

	public static Vector3 GetWaveAtPosition(Vector3 pos, GameObject water4)
	{
		Vector2 xzVtx = new Vector2(pos.x, pos.z);
		Material m = water4.renderer.material;

		Vector4 gSteepness = m.GetVector("_GSteepness");
		Vector4 amp = m.GetVector("_GAmplitude");
		Vector4 freq = m.GetVector("_GFrequency");
		Vector4 speed = m.GetVector("_GSpeed");
		Vector4 dirAB = m.GetVector("_GDirectionAB");
		Vector4 dirCD = m.GetVector("_GDirectionCD");
		
		Vector3 offs = GerstnerOffset4(xzVtx, gSteepness, amp, freq, speed, dirAB, dirCD);

		// Returns the displaced world point, not just the offset.
		Vector3 vtxInWorld = offs + pos;

		return vtxInWorld;
	}

	// Use this for initialization
	void Start()
	{
		// The base is captured once, and offsets are added to it rather than to the current
		// position, so wave motion does not accumulate over frames.
		m_initPosition = transform.position;

		Initialize();
	}
	
	void Initialize()
	{
		// Without a water object the parameters stay unset, and Update returns early on the same
		// check.
		if (m_water4Object == null)
		{
			Debug.LogError("Water object was null.  Cannot float " + gameObject.name + ".");

			return;
		}

		m_water4Material = m_water4Object.renderer.material;
		
		m_steepness = m_water4Material.GetVector("_GSteepness");
		m_amp = m_water4Material.GetVector("_GAmplitude");
		m_freq = m_water4Material.GetVector("_GFrequency");
		m_speed = m_water4Material.GetVector("_GSpeed");
		m_dirAB = m_water4Material.GetVector("_GDirectionAB");
		m_dirCD = m_water4Material.GetVector("_GDirectionCD");
		m_intensity = m_water4Material.GetFloat("_GerstnerIntensity");
	}

	// Update is called once per frame
	void Update()
	{
		if (m_water4Object == null)
		{
			return;
		}

		if (m_runtimeUpdate)
		{
			Initialize();
		}

		Vector3 pos = transform.position;
		// The wave is sampled at the current XZ, which already includes eased horizontal motion,
		// not at the spawn XZ.
		Vector2 xzVtx = new Vector2(pos.x, pos.z);
		
		m_waveOffset = GerstnerOffset4(xzVtx, m_steepness, m_amp, m_freq, m_speed, m_dirAB, m_dirCD);
		Vector3 nrml = GerstnerNormal4(xzVtx, m_amp, m_freq, m_speed, m_dirAB, m_dirCD, m_intensity);
		
		Vector3 position = m_initPosition + m_waveOffset + m_offset;

		transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime * m_lerpFactor);

		// Rotating up onto the surface normal tilts the object to match the local slope.
		Quaternion q = Quaternion.FromToRotation(Vector3.up, nrml);
		transform.rotation = Quaternion.Lerp(transform.rotation, q, Time.deltaTime * m_lerpFactor);
	}

	public void OnDrawGizmos()
	{
		if (m_water4Object != null)
		{
			Vector3 scale = m_water4Object.transform.localScale;

			// Draws a radius-1 sphere at the last offset, scaled component-wise by the water
			// object's local scale, plus m_offset and the spawn position.
			Gizmos.DrawWireSphere(new Vector3(m_waveOffset.x * scale.x, m_waveOffset.y * scale.y , m_waveOffset.z * scale.z ) + m_offset + m_initPosition, 1.0f);
		}
	}

	static Vector3 GerstnerOffset4(Vector2 xzVtx, Vector4 steepness, Vector4 amp, Vector4 freq, Vector4 speed, Vector4 dirAB, Vector4 dirCD)
	{
		Vector3 offs;
		
		// Steepness times amplitude times direction: waves A and B use dirAB (x,y then z,w), and
		// stAmp2 does the same for waves C and D with dirCD.
		Vector4 stAmp = new Vector4 (
			steepness.x * amp.x * dirAB.x,
			steepness.x * amp.x * dirAB.y,
			steepness.y * amp.y * dirAB.z,
			steepness.y * amp.y * dirAB.w);
		
		Vector4 stAmp2 = new Vector4(
			steepness.z * amp.z * dirCD.x,
			steepness.z * amp.z * dirCD.y,
			steepness.w * amp.w * dirCD.z,
			steepness.w * amp.w * dirCD.w);
		
		// Each component is one wave's spatial phase: its frequency times the dot product of its
		// 2D direction with the sample point.
		Vector4 kDir = new Vector4 (
			freq.x * Vector2.Dot(new Vector2( dirAB.x,  dirAB.y ), xzVtx),
			freq.y * Vector2.Dot(new Vector2( dirAB.z,  dirAB.w ), xzVtx),
			freq.z * Vector2.Dot(new Vector2( dirCD.x,  dirCD.y ), xzVtx),
			freq.w * Vector2.Dot(new Vector2( dirCD.z,  dirCD.w ), xzVtx)
			);
		
		// The phase advances with Time.time times each wave's speed.
		Vector4 tSpd = new Vector4(Time.time * speed.x, Time.time * speed.y, Time.time * speed.z, Time.time * speed.w);
		
		Vector4 cosk = new Vector4(Mathf.Cos (kDir.x + tSpd.x), Mathf.Cos (kDir.y + tSpd.y), Mathf.Cos (kDir.z + tSpd.z), Mathf.Cos (kDir.w + tSpd.w));
		Vector4 sink = new Vector4(Mathf.Sin (kDir.x + tSpd.x), Mathf.Sin (kDir.y + tSpd.y), Mathf.Sin (kDir.z + tSpd.z), Mathf.Sin (kDir.w + tSpd.w));
		
		// The horizontal offset sums cos(phase) terms, with x taking each direction's first
		// component and z its second; the vertical offset sums sin(phase) times amplitude. For one
		// wave with amplitude 1, steepness 0.5, direction (1,0) and phase 0, the offset is (0.5,
		// 0, 0).
		offs.x = Vector4.Dot(cosk, new Vector4( stAmp.x, stAmp.z, stAmp2.x, stAmp2.z ));
		offs.z = Vector4.Dot(cosk, new Vector4( stAmp.y, stAmp.w, stAmp2.y, stAmp2.w ));
		offs.y = Vector4.Dot(sink, new Vector4( amp.x, amp.y, amp.z, amp.w) );
		
		return offs;
	}
	
	static Vector3 GerstnerNormal4(Vector2 xzVtx, Vector4 amp, Vector4 freq, Vector4 speed, Vector4 dirAB, Vector4 dirCD, float intensity)
	{
		// The y component stays 2 while x and z subtract the slope terms, scaled by intensity; an
		// intensity of 0 gives a normal pointing straight up.
		Vector3 nrml = new Vector3(0.0f, 2.0f, 0.0f);
		
		Vector4 wa = new Vector4(freq.x * amp.x * dirAB.x, freq.x * amp.x * dirAB.y, freq.y * amp.y * dirAB.z, freq.y * amp.y * dirAB.w);
		Vector4 wa2 = new Vector4(freq.z * amp.z * dirCD.x, freq.z * amp.z * dirCD.y, freq.w * amp.w * dirCD.z, freq.w * amp.w * dirCD.w);
		Vector4 kDir = new Vector4(freq.x * Vector2.Dot(new Vector2(dirAB.x, dirAB.y), xzVtx), freq.y * Vector2.Dot(new Vector2(dirAB.z, dirAB.w), xzVtx),
									freq.z * Vector2.Dot(new Vector2(dirCD.x, dirCD.y), xzVtx), freq.w * Vector2.Dot(new Vector2(dirCD.z, dirCD.w), xzVtx));
		
		Vector4 tSpd = new Vector4(Time.time * speed.x, Time.time * speed.y, Time.time * speed.z, Time.time * speed.w);
		Vector4 cosk = new Vector4(Mathf.Cos (kDir.x + tSpd.x), Mathf.Cos (kDir.y + tSpd.y), Mathf.Cos (kDir.z + tSpd.z), Mathf.Cos (kDir.w + tSpd.w));
		
		// For a single slope term of 0.5 on x with intensity 1 the vector is (-0.5, 2, 0), which
		// normalizes to about (-0.243, 0.970, 0).
		nrml.x -= Vector4.Dot(new Vector4(wa.x, wa.z, wa2.x, wa2.z), cosk);
		nrml.z -= Vector4.Dot(new Vector4(wa.y, wa.w, wa2.y, wa2.w), cosk); 
		
		nrml.x *= intensity;
		nrml.z *= intensity;
		
		// The Vector3 converts to a Vector4 with w = 0, so normalizing it gives the same direction
		// as a 3D normalize.
		nrml = Vector4.Normalize(nrml);
		
		return nrml;
	}
}
