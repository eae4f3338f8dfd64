// Stand-in for the Unity engine's rendering (textures, render textures, materials, shaders, meshes, renderers, cameras, lights, fog, lightmaps): a plain replacement, no shader is run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BigGustave;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8, ARGB4444, RGB24, RGBA32, ARGB32, RGB565, DXT1, DXT5, PVRTC_RGB2, PVRTC_RGBA2, PVRTC_RGB4, PVRTC_RGBA4, ETC_RGB4, ATC_RGB4, ATC_RGBA8, BGRA32, ATF_RGB_DXT1, ATF_RGBA_JPG, ATF_RGB_JPG }

	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, ARGBFloat, Default }

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }

		// The pixel at (x, y), row 0 at the bottom.
		internal virtual Color Texel(int x, int y)
		{
			return default(Color);
		}
	}

	public class Texture2D : Texture
	{
		int m_width, m_height;
		bool m_mipmap;
		Color[] m_pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			m_mipmap = mipmap;
			Resize(width, height);
		}

		/// <summary>
		/// The format is only recorded. Pixels are kept as full floating-point colours, where Unity
		/// would store them at the format's precision.
		/// </summary>
		public TextureFormat format { get; private set; }
		public override int width { get { return m_width; } }
		public override int height { get { return m_height; } }

		public int mipmapCount
		{
			get
			{
				int count = 1;
				for (int size = Math.Max(m_width, m_height); m_mipmap && size > 1; size >>= 1)
					count++;
				return count;
			}
		}

		void Resize(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
		}

		internal override Color Texel(int x, int y)
		{
			return m_pixels[y * m_width + x];
		}

		public Color[] GetPixels()
		{
			return GetPixels(0);
		}

		public Color[] GetPixels(int miplevel)
		{
			CheckLevel(miplevel);
			return (Color[])m_pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(colors, 0);
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			CheckLevel(miplevel);
			if (colors == null || colors.Length != m_pixels.Length)
				throw new ArgumentException("SetPixels needs " + m_pixels.Length + " colours");
			colors.CopyTo(m_pixels, 0);
		}

		/// <summary>
		/// Only level 0 is stored, so any other level throws, unlike Unity, which keeps and returns
		/// each mip level.
		/// </summary>
		static void CheckLevel(int miplevel)
		{
			if (miplevel != 0)
				throw new NotSupportedException("Only mip level 0 is kept");
		}

		// Coordinates outside the texture are clamped to its edge.
		public Color GetPixel(int x, int y)
		{
			return Texel(Mathf.Clamp(x, 0, m_width - 1), Mathf.Clamp(y, 0, m_height - 1));
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_width && y < m_height)
				m_pixels[y * m_width + x] = color;
		}

		// Texel centres sit at (i + 0.5) / size; outside them the edge texels are used.
		public Color GetPixelBilinear(float u, float v)
		{
			float x = Mathf.Clamp(u * m_width - 0.5f, 0, m_width - 1);
			float y = Mathf.Clamp(v * m_height - 0.5f, 0, m_height - 1);
			int x0 = (int)x, y0 = (int)y;
			int x1 = Math.Min(x0 + 1, m_width - 1), y1 = Math.Min(y0 + 1, m_height - 1);
			Color bottom = Color.Lerp(Texel(x0, y0), Texel(x1, y0), x - x0);
			Color top = Color.Lerp(Texel(x0, y1), Texel(x1, y1), x - x0);
			return Color.Lerp(bottom, top, y - y0);
		}

		public void Apply() { }

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		// Reads the rectangle of RenderTexture.active's pixels (bottom-left origin) into this
		// texture at (destX, destY); pixels outside either texture are skipped.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			// Unity reads from the screen when no render texture is active, but this stub throws
			// instead.
			var active = RenderTexture.active;
			if (active == null)
				throw new InvalidOperationException("ReadPixels reads from RenderTexture.active, which is not set");
			int sx = (int)source.x, sy = (int)source.y;
			for (int j = 0; j < (int)source.height; j++)
			{
				for (int i = 0; i < (int)source.width; i++)
				{
					if (sx + i >= 0 && sy + j >= 0 && sx + i < active.width && sy + j < active.height)
						SetPixel(destX + i, destY + j, active.Texel(sx + i, sy + j));
				}
			}
		}

		public byte[] EncodeToPNG()
		{
			var builder = PngBuilder.Create(m_width, m_height, true);
			for (int y = 0; y < m_height; y++)
			{
				for (int x = 0; x < m_width; x++)
				{
					Color c = Texel(x, y);
					builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, m_height - 1 - y);
				}
			}
			return builder.Save();
		}

		public bool LoadImage(byte[] data)
		{
			Png png;
			try
			{
				png = Png.Open(data);
			}
			catch (Exception)
			{
				return false;
			}
			Resize(png.Width, png.Height);
			for (int y = 0; y < m_height; y++)
			{
				for (int x = 0; x < m_width; x++)
				{
					Pixel p = png.GetPixel(x, m_height - 1 - y);
					m_pixels[y * m_width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
				}
			}
			return true;
		}

		static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp01(f) * 255);
		}
	}

	public class RenderTexture : Texture
	{
		int m_width, m_height;
		// One colour for every pixel until a single pixel differs; then m_pixels holds them all.
		internal Color m_fill;
		internal Color[] m_pixels;

		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_width = width;
			m_height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; private set; }
		public RenderTextureFormat format { get; private set; }
		public override int width { get { return m_width; } }
		public override int height { get { return m_height; } }

		internal override Color Texel(int x, int y)
		{
			return m_pixels == null ? m_fill : m_pixels[y * m_width + x];
		}

		internal void Fill(Color color)
		{
			m_fill = color;
			m_pixels = null;
		}
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest)
		{
			Blit(source, dest, null, -1);
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			Blit(source, dest, mat, -1);
		}

		// Copies the source's pixels (nearest texel when the sizes differ); the material's shader
		// is not run. A null dest is the screen, where nothing is kept.
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
			if (source == null || dest == null || source == dest)
				return;
			var rt = source as RenderTexture;
			if (rt != null && rt.m_pixels == null)
			{
				dest.Fill(rt.m_fill);
				return;
			}
			int w = dest.width, h = dest.height;
			var pixels = new Color[w * h];
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
					pixels[y * w + x] = source.Texel(x * source.width / w, y * source.height / h);
			}
			dest.m_pixels = pixels;
		}
	}

	public static class GL
	{
		/// <summary>
		/// No depth buffer is kept, so clearDepth has no effect.
		/// </summary>
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			if (clearColor && RenderTexture.active != null)
				RenderTexture.active.Fill(backgroundColor);
		}
	}

	public class Shader : Object
	{
		public bool isSupported { get; set; } = true; // setter host side
		public readonly List<string> properties = new List<string>(); // host side: the property names the shader declares

		/// <summary>
		/// Any name gives a new shader, unlike Unity, which returns null when no shader by that
		/// name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		// Colours are kept as vectors, so SetColor and GetVector see the same value, as in Unity.
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_values = new Dictionary<string, object>(source.m_values);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		T Get<T>(string name)
		{
			object value;
			return m_values.TryGetValue(name, out value) && value is T ? (T)value : default(T);
		}

		public void SetFloat(string name, float value) { m_values[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetVector(string name, Vector4 value) { m_values[name] = value; }
		public Vector4 GetVector(string name) { return Get<Vector4>(name); }
		public void SetColor(string name, Color value) { m_values[name] = new Vector4(value.r, value.g, value.b, value.a); }
		public void SetTexture(string name, Texture value) { m_values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }

		public Color GetColor(string name)
		{
			Vector4 v = Get<Vector4>(name);
			return new Color(v.x, v.y, v.z, v.w);
		}

		/// <summary>
		/// A name set on the material counts even if the shader does not declare it, while Unity
		/// checks only the shader's properties.
		/// </summary>
		public bool HasProperty(string name)
		{
			return m_values.ContainsKey(name) || (shader != null && shader.properties.Contains(name));
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		int[] m_triangles = new int[0];

		public Bounds bounds { get; set; }

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		// Like Unity, assigning triangles recalculates the bounds.
		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			// Indices are not checked against the vertex count, unlike Unity, which rejects
			// out-of-range triangles with an error.
			set
			{
				m_triangles = value == null ? new int[0] : (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			var b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (var v in m_vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		internal Mesh Copy()
		{
			return new Mesh { name = name + " Instance", m_vertices = m_vertices, m_triangles = m_triangles, bounds = bounds };
		}

		// A unit cube centred at the origin; each triangle winds clockwise seen from outside.
		internal static Mesh Cube()
		{
			var mesh = new Mesh { name = "Cube" };
			var v = new Vector3[8];
			for (int i = 0; i < 8; i++)
				v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
			mesh.vertices = v;
			mesh.triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 7, 6, 4, 5, 7, 0, 4, 6, 0, 6, 2, 1, 7, 5, 1, 3, 7, 0, 1, 5, 0, 5, 4, 2, 7, 3, 2, 6, 7 };
			return mesh;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_instance;

		public Mesh sharedMesh;

		// The first read copies the shared mesh, and the copy becomes the shared mesh too.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && sharedMesh != m_instance)
					sharedMesh = m_instance = sharedMesh.Copy();
				return sharedMesh;
			}
			set { sharedMesh = m_instance = value; }
		}
	}

	public class Renderer : Component
	{
		Material[] m_shared = new Material[0];
		// Materials this renderer owns: its copies and those assigned through material(s).
		readonly List<Material> m_owned = new List<Material>();

		public bool enabled = true;

		/// <summary>
		/// Unity reports whether any camera sees the renderer. Here it only means the renderer is
		/// enabled, not destroyed and active in the hierarchy.
		/// </summary>
		public bool isVisible
		{
			get { return enabled && !m_destroyed && gameObject.activeInHierarchy; }
		}

		public Material sharedMaterial
		{
			get { return m_shared.Length > 0 ? m_shared[0] : null; }
			set
			{
				if (m_shared.Length == 0)
					m_shared = new Material[1];
				m_shared[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_shared.Clone(); }
			set { m_shared = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material material
		{
			get { return materials.FirstOrDefault(); }
			set
			{
				sharedMaterial = value;
				m_owned.Add(value);
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_shared.Length; i++)
				{
					if (m_shared[i] != null && !m_owned.Any(m => ReferenceEquals(m, m_shared[i])))
					{
						m_shared[i] = new Material(m_shared[i]) { name = m_shared[i].name + " (Instance)" };
						m_owned.Add(m_shared[i]);
					}
				}
				return sharedMaterials;
			}
			set
			{
				sharedMaterials = value;
				m_owned.AddRange(m_shared);
			}
		}
	}

	public class Camera : Behaviour
	{
		RenderTexture m_frame;
		readonly List<RenderTexture> m_temporaries = new List<RenderTexture>();

		public Rect rect = new Rect(0, 0, 1, 1);
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public DepthTextureMode depthTextureMode;
		public bool hdr;

		public RenderTexture image { get; private set; } // host side: what the camera showed in the last frame

		public static Camera main
		{
			get { return Object.s_objects.OfType<Camera>().FirstOrDefault(c => Renders(c) && c.gameObject.tag == "MainCamera"); }
		}

		float pixelRectWidth { get { return Screen.width * rect.width; } }
		float pixelRectHeight { get { return Screen.height * rect.height; } }
		public int pixelWidth { get { return (int)Math.Round(pixelRectWidth); } }
		public int pixelHeight { get { return (int)Math.Round(pixelRectHeight); } }
		public float aspect { get { return pixelRectWidth / pixelRectHeight; } }

		// Screen pixels from the bottom-left of the screen; z is the distance along the camera's
		// forward axis.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			float halfWidth = halfHeight * aspect;
			return new Vector3(
				rect.x * Screen.width + (p.x / halfWidth + 1) / 2 * pixelRectWidth,
				rect.y * Screen.height + (p.y / halfHeight + 1) / 2 * pixelRectHeight,
				p.z);
		}

		static bool Renders(Camera c)
		{
			return !c.m_destroyed && c.enabled && c.gameObject.activeInHierarchy;
		}

		// Each camera gets OnPreRender, then its frame, cleared to the background colour, goes
		// through the OnRenderImage effects on its object in component order into image.
		internal static void RenderAll()
		{
			foreach (var camera in Object.s_objects.OfType<Camera>().Where(Renders).ToList())
			{
				foreach (var b in camera.gameObject.GetComponents<Behaviour>())
					Host.Send(b, "OnPreRender", true);
				if (Renders(camera))
					camera.Render();
			}
		}

		/// <summary>
		/// No scene geometry is drawn, so the frame holds only the background colour before the
		/// image effects run.
		/// </summary>
		void Render()
		{
			int w = Math.Max(1, pixelWidth), h = Math.Max(1, pixelHeight);
			var effects = gameObject.GetComponents<Behaviour>().Where(b => b.enabled && b.m_awoken && HasImageEffect(b.GetType())).ToList();
			m_frame = Sized(m_frame, w, h);
			m_frame.Fill(backgroundColor);
			image = Sized(image, w, h);
			while (m_temporaries.Count < effects.Count - 1)
				m_temporaries.Add(null);
			RenderTexture source = m_frame;
			for (int i = 0; i < effects.Count; i++)
			{
				RenderTexture dest = image;
				if (i < effects.Count - 1)
					dest = m_temporaries[i] = Sized(m_temporaries[i], w, h);
				Host.Send(effects[i], "OnRenderImage", true, source, dest);
				source = dest;
			}
			if (effects.Count == 0)
				Graphics.Blit(m_frame, image);
		}

		static RenderTexture Sized(RenderTexture texture, int w, int h)
		{
			if (texture != null && texture.width == w && texture.height == h)
				return texture;
			if (texture != null)
				DestroyImmediate(texture);
			return new RenderTexture(w, h, 24);
		}

		static bool HasImageEffect(Type type)
		{
			var args = new[] { typeof(RenderTexture), typeof(RenderTexture) };
			for (var t = type; t != null; t = t.BaseType)
			{
				if (t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null) != null)
					return true;
			}
			return false;
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor;
		public static float fogDensity;
		public static float fogStartDistance;
		public static float fogEndDistance;

		internal static void Reset()
		{
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
		}

		static RenderSettings() { Reset(); }
	}

	public class LightmapData
	{
		public Texture2D lightmapFar;
		public Texture2D lightmapNear;
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}

	public static class Profiler
	{
		/// <summary>
		/// Gives the managed heap size from the garbage collector, capped at uint.MaxValue, not the
		/// memory allocated by the Unity engine.
		/// </summary>
		public static uint GetTotalAllocatedMemory()
		{
			return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue);
		}
	}
}
