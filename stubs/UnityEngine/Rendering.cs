// Stand-in for the Unity engine (UnityEngine): renderers, meshes, materials, textures, cameras, lights.
// Inert holders that keep what is set on them; meshes compute their bounds, cameras do
// the real projection maths from their transform, field of view and the screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
	public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		int[] m_Triangles = new int[0];

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = Copy(value); } }
		/// <summary>Setting the triangles recalculates the bounds, as in Unity.</summary>
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = Copy(value); RecalculateBounds(); } }
		public Bounds bounds { get; set; }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>Nothing is lit or drawn, so no normals are kept.</summary>
		public void RecalculateNormals() { }

		public void Optimize() { }

		/// <summary>Concatenates the meshes, each carried by its transform, into this one (one submesh).</summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null)
					continue;
				int offset = verts.Count;
				foreach (Vector3 p in ci.mesh.m_Vertices)
					verts.Add(ci.transform.MultiplyPoint3x4(p));
				uvs.AddRange(ci.mesh.m_Uv);
				foreach (int i in ci.mesh.m_Triangles)
					tris.Add(i + offset);
			}
			m_Vertices = verts.ToArray();
			m_Uv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
			triangles = tris.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>Every shader name is known to the stand-in: the same Shader object per name.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s) || s == null)
				shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	/// <summary>Placeholders have no pixels.</summary>
	public class Texture : Object
	{
		public int width { get; }
	}

	public class Texture2D : Texture { }

	/// <summary>A movie without frames (none is decoded, so its duration is 0): plays for its duration until stopped.</summary>
	public class MovieTexture : Texture
	{
		float start = -1f;

		public AudioClip audioClip { get; }
		public float duration { get; }
		public bool isReadyToPlay { get { return true; } }
		public bool isPlaying { get { return start >= 0f && Time.Within(start, start + duration); } }
		public void Play() { start = Time.time; }
		public void Pause() { start = -1f; }
		public void Stop() { start = -1f; }
	}

	public class Material : Object
	{
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }

		/// <summary>Every stand-in shader has a main colour and a main texture.</summary>
		public bool HasProperty(string propertyName) { return propertyName == "_Color" || propertyName == "_MainTex"; }

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			if (propertyName == "_MainTex")
				mainTextureOffset = offset;
		}
	}

	public class Renderer : Component
	{
		// readonly, so a clone of the renderer gets its own slot and instantiates its own material
		readonly Material[] instance = new Material[1];

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapTilingOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		/// <summary>This renderer's own copy of the shared material, made on first use, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (sharedMaterial == null)
					return null;
				if (instance[0] != sharedMaterial)
				{
					instance[0] = new Material(sharedMaterial);
					instance[0].name = sharedMaterial.name + " (Instance)";
					sharedMaterial = instance[0];
				}
				return instance[0];
			}
			set { sharedMaterial = instance[0] = value; }
		}

		/// <summary>World box of the object's mesh (a point at the position when it has none).</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				Mesh mesh = mf != null ? mf.sharedMesh : null;
				return mesh != null ? mesh.bounds.Transformed(transform.LocalToWorld) : new Bounds(transform.position, Vector3.zero);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();

		public Camera() { cameras.Add(this); }

		/// <summary>The first enabled camera, on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c == null);
				return cameras.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.474509805f, 0.0196078438f);
		/// <summary>Viewport rectangle, normalized to the screen.</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
		public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

		/// <summary>World to camera space, OpenGL style: the camera looks down -z.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		/// <summary>Perspective: the game makes no camera orthographic.</summary>
		public Matrix4x4 projectionMatrix
		{
			get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
		}

		/// <summary>Pixel position (origin bottom left) and, in z, the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector4 v = worldToCameraMatrix * new Vector4(position.x, position.y, position.z, 1f);
			Vector4 c = projectionMatrix * v;
			Rect r = pixelRect;
			return new Vector3(r.x + (c.x / c.w + 1f) * 0.5f * r.width, r.y + (c.y / c.w + 1f) * 0.5f * r.height, -v.z);
		}

		/// <summary>The ray from the near plane through the pixel.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect r = pixelRect;
			float x = (position.x - r.x) / r.width * 2f - 1f, y = (position.y - r.y) / r.height * 2f - 1f;
			Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
			Vector3 near = inv.MultiplyPoint(new Vector3(x, y, -1f)), far = inv.MultiplyPoint(new Vector3(x, y, 1f));
			return new Ray(near, far - near);
		}
	}

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public int cullingMask { get; set; } = -1;
		public LightShadows shadows { get; set; }
		public LightRenderMode renderMode { get; set; }
		public float shadowBias { get; set; } = 0.05f;
		public float shadowSoftness { get; set; } = 4f;
		public float shadowSoftnessFade { get; set; } = 1f;
	}

	public class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public class LightProbes : Object { }

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightProbes lightProbes { get; set; }
	}

	public class LightProbeGroup : Component
	{
		public Vector3[] probePositions { get; set; } = new Vector3[0];
	}

	public static class StaticBatchingUtility
	{
		/// <summary>Batching only speeds up drawing; nothing to do without a renderer.</summary>
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
