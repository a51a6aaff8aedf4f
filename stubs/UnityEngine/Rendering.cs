// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering): cameras, lights, materials,
// shaders, meshes, renderers, textures, sprites, fonts and render/quality/screen settings. They hold
// their values and draw nothing; a camera's projection math is real.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> s_All = new List<Camera>();

		Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		float m_Far = 1000f, m_Near = 0.3f, m_FieldOfView = 60f, m_OrthographicSize = 5f;
		bool m_Orthographic;

		Camera() { s_All.Add(this); }

		internal static void Reset() { s_All.Clear(); }

		// The first enabled camera of an active object (the scene's only camera in practice; tags are
		// not described).
		public static Camera main
		{
			get
			{
				s_All.RemoveAll(c => c.m_Destroyed);
				foreach (Camera c in s_All)
					if (c.m_Enabled && c.m_GameObject.IsActive)
						return c;
				return null;
			}
		}

		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public float far { get { return m_Far; } set { m_Far = value; } }
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }

		float Aspect { get { return (float)Screen.width / Screen.height; } }
		float TanHalfFov { get { return (float)Math.Tan(m_FieldOfView * Math.PI / 360.0); } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			float vx = position.x / Screen.width * 2f - 1f, vy = position.y / Screen.height * 2f - 1f;
			if (m_Orthographic)
			{
				var local = new Vector3(vx * m_OrthographicSize * Aspect, vy * m_OrthographicSize, m_Near);
				return new Ray(t.TransformPoint(local), t.TransformDirection(Vector3.forward));
			}
			var dir = new Vector3(vx * TanHalfFov * Aspect, vy * TanHalfFov, 1f);
			Vector3 world = t.TransformDirection(dir);
			return new Ray(t.position + world * m_Near, world);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 d = Quaternion.Rotate(Quaternion.Inverse(t.rotation), position - t.position);
			if (m_Orthographic)
				return new Vector3((d.x / (m_OrthographicSize * Aspect) + 1f) * 0.5f, (d.y / m_OrthographicSize + 1f) * 0.5f, d.z);
			if (Math.Abs(d.z) < 1E-06f)
				return new Vector3(0.5f, 0.5f, d.z);
			return new Vector3((d.x / (d.z * TanHalfFov * Aspect) + 1f) * 0.5f, (d.y / (d.z * TanHalfFov) + 1f) * 0.5f, d.z);
		}
	}

	public sealed class Light : Behaviour
	{
		Color m_Color = Color.white;

		Light() { }

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		internal Shader() { }

		internal static void Reset() { s_Shaders.Clear(); }

		/// <summary>
		/// A name not seen before gets a new shader made and cached, so this never returns null for
		/// a non-null name, whereas Unity returns null when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (name == null)
				return null;
			if (!s_Shaders.TryGetValue(name, out s))
				s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Shader m_Shader;
		Texture m_MainTexture;

		internal Material() { }

		public Material(Material source)
		{
			if ((object)source == null)
				return;
			name = source.name;
			m_Shader = source.m_Shader;
			m_MainTexture = source.m_MainTexture;
			foreach (var kv in source.m_Colors)
				m_Colors[kv.Key] = kv.Value;
			foreach (var kv in source.m_Floats)
				m_Floats[kv.Key] = kv.Value;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }

		public Color color
		{
			get
			{
				Color c;
				return m_Colors.TryGetValue("_Color", out c) ? c : Color.white;
			}
			set { SetColor("_Color", value); }
		}

		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public void SetFloat(string name, float value) { m_Floats[name] = value; }
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];
		internal Bounds m_Bounds;

		public Mesh() { }

		/// <summary>
		/// These setters copy the array. Unlike Unity, they check no array's length against the
		/// vertex count and no triangle index against it. Assigning triangles does not recompute
		/// m_Bounds as Unity's setter does; only RecalculateBounds sets it here.
		/// </summary>
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; } }
		public int vertexCount { get { return m_Vertices.Length; } }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Colors = new Color[0];
			m_Triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		MeshFilter() { }

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

		/// <summary>
		/// Unity gives the filter its own copy of the shared mesh on the first read. This returns
		/// the shared mesh itself and creates an empty one only when none is set.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if ((object)m_Mesh == null)
					m_Mesh = new Mesh();
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		bool m_ReceiveShadows = true;
		Material[] m_Materials;
		LightProbeUsage m_LightProbeUsage = (LightProbeUsage)1;
		ReflectionProbeUsage m_ReflectionProbeUsage = (ReflectionProbeUsage)1;
		ShadowCastingMode m_ShadowCastingMode = (ShadowCastingMode)1;
		MotionVectorGenerationMode m_MotionVectorGenerationMode = (MotionVectorGenerationMode)1;

		internal Renderer() { }

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
		public LightProbeUsage lightProbeUsage { get { return m_LightProbeUsage; } set { m_LightProbeUsage = value; } }
		public ReflectionProbeUsage reflectionProbeUsage { get { return m_ReflectionProbeUsage; } set { m_ReflectionProbeUsage = value; } }
		public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
		public MotionVectorGenerationMode motionVectorGenerationMode { get { return m_MotionVectorGenerationMode; } set { m_MotionVectorGenerationMode = value; } }

		// A model's renderer has its material; with no art here, it is a blank one.
		Material[] Shared
		{
			get
			{
				if (m_Materials == null)
					m_Materials = new[] { new Material { name = "Default-Material" } };
				return m_Materials;
			}
		}

		public Material sharedMaterial
		{
			get { return Shared.Length > 0 ? Shared[0] : null; }
			set
			{
				if (Shared.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		// As Unity: reading material(s) gives this renderer its own copies.
		public Material material
		{
			get
			{
				Material[] m = materials;
				return m.Length > 0 ? m[0] : null;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] m = Shared;
				for (int i = 0; i < m.Length; i++)
					if ((object)m[i] != null && !m[i].name.EndsWith(" (Instance)"))
						m[i] = new Material(m[i]) { name = m[i].name + " (Instance)" };
				return (Material[])m.Clone();
			}
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}
	}

	public class MeshRenderer : Renderer
	{
		MeshRenderer() { }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Transform[] m_Bones = new Transform[0];
		Transform m_RootBone;

		SkinnedMeshRenderer() { }

		public Transform[] bones { get { return (Transform[])m_Bones.Clone(); } set { m_Bones = value != null ? (Transform[])value.Clone() : new Transform[0]; } }
		public Transform rootBone { get { return m_RootBone; } set { m_RootBone = value; } }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;

		internal Texture() { }
	}

	public sealed class Texture2D : Texture
	{
		Texture2D() { }

		/// <summary>
		/// The format and mip chain are ignored; only the size is kept.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width;
			m_Height = height;
		}

		// Nothing is drawn, so the screen has no pixels to copy and there is nothing to upload.
		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }
	}

	public enum TextureFormat
	{
		RGB24 = 3,
	}

	public sealed class Sprite : Object
	{
		Sprite() { }
	}

	public sealed class Font : Object
	{
		Font() { }
	}

	public enum MotionVectorGenerationMode
	{
		ForceNoMotion = 2,
	}

	public sealed class RenderSettings
	{
		public static Color ambientGroundColor { get; set; }
		public static Color ambientSkyColor { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }

		internal static void Reset()
		{
			ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
			ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogStartDistance = 0f;
			fogEndDistance = 300f;
		}
	}

	public sealed class QualitySettings
	{
		internal static int s_Level;

		public static void SetQualityLevel(int index) { s_Level = index; }
		public static int vSyncCount { get; set; }
	}

	public sealed class Screen
	{
		// The screen the host stands for: a landscape phone display.
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	internal static class Settings
	{
		internal static void Reset()
		{
			RenderSettings.Reset();
			QualitySettings.s_Level = 0;
			QualitySettings.vSyncCount = 1;
			Screen.sleepTimeout = -2;
			AudioListener.volume = 1f;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum LightProbeUsage
	{
		Off = 0,
	}

	public enum ReflectionProbeUsage
	{
		Off = 0,
	}

	public enum ShadowCastingMode
	{
		Off = 0,
	}
}
