// Stand-in for the Unity engine (UnityEngine), which can't be had here: a renderer's plain stand-in.
// Camera maps screen pixels to the world orthographically; meshes, materials, texts and textures hold
// what the game sets so that the host can print what the screen would show. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main {
			get {
				foreach (GameObject go in Engine.objects) {
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled && go.activeInHierarchy) return cam;
				}
				return null;
			}
		}

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 local = new Vector3((p.x / Screen.width * 2 - 1) * HalfWidth, (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / HalfWidth + 1) / 2 * Screen.width, (local.y / orthographicSize + 1) / 2 * Screen.height, local.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p) { return ScreenToViewportPoint(WorldToScreenPoint(p)); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }

		public Ray ScreenPointToRay(Vector3 p) {
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.rotation * Vector3.forward);
		}
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Texture mainTexture;

		public Material() { color = Color.white; }
		public Material(Material source) {
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			mainTexture = source.mainTexture;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string prop) { Color c; return colors.TryGetValue(prop, out c) ? c : Color.white; }
		public void SetColor(string prop, Color c) { colors[prop] = c; }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		int[] tris = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Vector3[] normals = new Vector3[0];
		public Bounds bounds;

		public Vector3[] vertices { get { return verts; } set { verts = value ?? new Vector3[0]; } }
		public int[] triangles { get { return tris; } set { tris = value ?? new int[0]; } }
		public int vertexCount { get { return verts.Length; } }

		public void Clear() {
			verts = new Vector3[0];
			tris = new int[0];
			uv = new Vector2[0];
			normals = new Vector3[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds() {
			bounds = new Bounds();
			if (verts.Length == 0) return;
			bounds = new Bounds(verts[0], Vector3.zero);
			foreach (Vector3 v in verts) bounds.Encapsulate(v);
		}

		// each vertex's normal is the sum of its triangles' normals, normalized
		public void RecalculateNormals() {
			Vector3[] n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3) {
				Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
				Vector3 face = Vector3.Cross(b - a, c - a);
				n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		internal bool ownMesh;

		// like Unity, the first use makes this filter its own copy of the shared mesh
		public Mesh mesh {
			get {
				if (!ownMesh) {
					Mesh m = new Mesh();
					if (sharedMesh != null) {
						m.vertices = (Vector3[])sharedMesh.vertices.Clone();
						m.triangles = (int[])sharedMesh.triangles.Clone();
						m.uv = (Vector2[])sharedMesh.uv.Clone();
						m.normals = (Vector3[])sharedMesh.normals.Clone();
						m.bounds = sharedMesh.bounds;
					}
					sharedMesh = m;
					ownMesh = true;
				}
				return sharedMesh;
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		internal bool ownMaterial;

		// like Unity, the first use makes this renderer its own copy of the shared material
		public Material material {
			get {
				if (!ownMaterial) {
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					ownMaterial = true;
				}
				return sharedMaterial;
			}
		}

		// the world box of its mesh, or of a unit quad (a sprite) where it has none
		public Bounds bounds {
			get {
				MeshFilter mf = GetComponent<MeshFilter>();
				Vector3[] pts = mf != null && mf.sharedMesh != null && mf.sharedMesh.vertexCount > 0
					? mf.sharedMesh.vertices
					: new Vector3[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0) };
				Bounds b = new Bounds(transform.TransformPoint(pts[0]), Vector3.zero);
				foreach (Vector3 p in pts) b.Encapsulate(transform.TransformPoint(p));
				return b;
			}
		}
	}

	// a text drawn at its transform's viewport position (0..1), centred there
	public class GUIText : Behaviour
	{
		public string text = "";
		public int fontSize;
		Material mat;

		public Material material {
			get { if (mat == null) mat = new Material(); return mat; }
			set { mat = value; }
		}

		public Rect GetScreenRect() {
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			float size = fontSize > 0 ? fontSize : 16;
			float w = longest * size * 0.5f, h = lines.Length * size;
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width - w / 2, p.y * Screen.height - h / 2, w, h);
		}
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
	}
}
