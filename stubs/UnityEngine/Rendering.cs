// Part of the stand-in of the Unity engine (UnityEngine.dll).
// Covers rendering as data holders that keep what is set (nothing is drawn): Renderer, MeshRenderer, MeshFilter,
// Mesh, Material, Texture, Texture2D, TextureFormat, Font, TextMesh, GUITexture, ParticleEmitter, Gizmos;
// and Camera with real orthographic or perspective math between world, viewport and screen.

namespace UnityEngine
{
	internal static class Geometry
	{
		// the world box around a local box carried by the transform (its 8 corners)
		internal static Bounds WorldBox(Transform t, Bounds local)
		{
			Vector3 min = local.min, max = local.max;
			Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
				world.Encapsulate(t.TransformPoint(corner));
			}
			return world;
		}
	}

	public class Renderer : Component
	{
		internal Renderer() { }

		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		// the copies made by .material/.materials, per slot
		[System.NonSerialized] Material[] instances = new Material[0];

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		// this renderer's own copy of its material, made on first access, as Unity
		public Material material
		{
			get { return Instance(0); }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
				return result;
			}
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		Material Instance(int slot)
		{
			if (slot >= m_Materials.Length) return null;
			Material m = m_Materials[slot];
			if ((object)m == null) return null;
			if (instances.Length != m_Materials.Length) System.Array.Resize(ref instances, m_Materials.Length);
			if (ReferenceEquals(instances[slot], m)) return m;
			Material copy = (Material)m.MemberwiseCopy();
			copy.destroyed = false;
			copy.m_name = m.m_name + " (Instance)";
			instances[slot] = copy;
			m_Materials[slot] = copy;
			return copy;
		}

		// the world box of its MeshFilter's mesh, else a unit box at the transform
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Bounds local = filter && filter.m_Mesh ? filter.m_Mesh.m_Bounds : new Bounds(Vector3.zero, Vector3.one);
				return Geometry.WorldBox(transform, local);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		internal MeshRenderer() { }
	}

	public class MeshFilter : Component
	{
		internal MeshFilter() { }

		internal Mesh m_Mesh;
		// the copy made by .mesh for this filter, as Unity: a mesh shared with a prefab or other objects is copied on first access
		[System.NonSerialized] Mesh instance;

		public Mesh mesh
		{
			get
			{
				if (m_Mesh && !ReferenceEquals(instance, m_Mesh))
				{
					Mesh copy = (Mesh)m_Mesh.MemberwiseCopy();
					copy.destroyed = false;
					copy.m_name = m_Mesh.m_name + " Instance";
					m_Mesh = instance = copy;
				}
				return m_Mesh;
			}
			set { m_Mesh = instance = value; }
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector2[] m_Uv = new Vector2[0];
		internal Bounds m_Bounds;

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }

		// assigning triangles recomputes the bounds, as Unity
		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				m_Triangles = value == null ? new int[0] : (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }

		public int vertexCount { get { return m_Vertices.Length; } }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			m_Bounds = b;
		}

		/// <summary>
		/// This does nothing in the stub. Unity computes the vertex normals from the triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public class Material : Object
	{
		Color m_Color = Color.white;
		Texture m_MainTexture;
		Vector2 m_MainTextureOffset = Vector2.zero;
		Vector2 m_MainTextureScale = Vector2.one;

		internal Material() { }

		internal Material(string name) { m_name = name; }

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
		public Vector2 mainTextureOffset { get { return m_MainTextureOffset; } set { m_MainTextureOffset = value; } }
		public Vector2 mainTextureScale { get { return m_MainTextureScale; } set { m_MainTextureScale = value; } }

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			// Only "_MainTex" is recognised here, and any other property name is ignored. Unity
			// sets the scale of whichever texture property is named.
			if (propertyName == "_MainTex") m_MainTextureScale = scale;
		}
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		internal Texture() { }

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			// The format and mipmap arguments are ignored; the stub keeps only the size.
			m_Width = width;
			m_Height = height;
		}

		/// <summary>
		/// SetPixel and Apply store nothing here. In Unity, SetPixel changes the pixel and Apply
		/// uploads the changes.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }

		public void Apply() { }
	}

	public sealed class Font : Object
	{
		internal Font() { }

		internal Font(string name) { m_name = name; }
	}

	public sealed class TextMesh : Component
	{
		internal TextMesh() { }

		Font m_Font;
		string m_Text = "";

		public Font font { get { return m_Font; } set { m_Font = value; } }
		public string text { get { return m_Text; } set { m_Text = value; } }
	}

	public sealed class GUITexture : Behaviour
	{
		internal GUITexture() { }

		Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		Rect m_PixelInset;

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public Rect pixelInset { get { return m_PixelInset; } set { m_PixelInset = value; } }
	}

	public class ParticleEmitter : Component
	{
		internal ParticleEmitter() { }

		bool m_Enabled = true;
		bool m_Emit = true;
		Vector3 m_WorldVelocity;
		internal int emitted;   // Emit() calls

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool emit { get { return m_Emit; } set { m_Emit = value; } }
		public Vector3 worldVelocity { get { return m_WorldVelocity; } set { m_WorldVelocity = value; } }

		public void Emit() { emitted++; }
	}

	public sealed class Gizmos
	{
		Gizmos() { }

		/// <summary>
		/// This draws nothing. Unity draws the line in the Scene view when gizmos are shown.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public sealed class Camera : Behaviour
	{
		internal Camera() { }

		float m_OrthographicSize = 5f;
		int m_CullingMask = -1;
		/// <summary>
		/// The stub uses a fixed 1024 by 768 rect. In Unity the rect follows the screen size and
		/// the camera's viewport rect.
		/// </summary>
		Rect m_PixelRect = new Rect(0f, 0f, 1024f, 768f);

		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public Rect pixelRect { get { return m_PixelRect; } set { m_PixelRect = value; } }
		public float pixelWidth { get { return m_PixelRect.width; } }
		public float pixelHeight { get { return m_PixelRect.height; } }

		// the first enabled camera on an active object tagged "MainCamera"
		public static Camera main
		{
			get
			{
				foreach (Component c in Engine.components)
				{
					Camera cam = c as Camera;
					if ((object)cam != null && !cam.destroyed && cam.m_enabled && cam.m_gameObject.m_active && cam.m_gameObject.InScene
						&& cam.m_gameObject.tag == "MainCamera") return cam;
				}
				return null;
			}
		}

		// orthographic unless a scene's table makes it a perspective camera (Unity's default camera: a 60 degree view)
		internal bool orthographic = true;
		internal float fieldOfView = 60f;
		/// <summary>
		/// The near plane is fixed here at Unity's default. In Unity a camera's nearClipPlane can
		/// be changed.
		/// </summary>
		const float NearClip = 0.3f;

		// half the view's height and width at that depth in front of the camera
		float HalfHeight(float depth)
		{
			return orthographic ? m_OrthographicSize : depth * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		float HalfWidth(float depth) { return m_PixelRect.height == 0f ? 0f : HalfHeight(depth) * m_PixelRect.width / m_PixelRect.height; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Rotate(Quaternion.Inverse(t.rotation), position - t.position);
			float w = HalfWidth(local.z), h = HalfHeight(local.z);
			return new Vector3(w == 0f ? 0.5f : local.x / (2f * w) + 0.5f, h == 0f ? 0.5f : local.y / (2f * h) + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * HalfWidth(position.z), (position.y - 0.5f) * 2f * HalfHeight(position.z), position.z);
			return t.position + Quaternion.Rotate(t.rotation, local);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(m_PixelRect.x + position.x * m_PixelRect.width, m_PixelRect.y + position.y * m_PixelRect.height, position.z);
		}

		Vector3 ScreenToViewportPoint(Vector3 position)
		{
			float w = m_PixelRect.width, h = m_PixelRect.height;
			return new Vector3(w == 0f ? 0f : (position.x - m_PixelRect.x) / w, h == 0f ? 0f : (position.y - m_PixelRect.y) / h, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// orthographic: from the point on the camera's plane, along its forward; perspective: from the camera through
		// the point on the near plane
		public Ray ViewportPointToRay(Vector3 position)
		{
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, NearClip));
			return new Ray(near, near - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
