// Stand-in for the rest of Unity 3's scripting API that the game calls: time, screen, device input,
// application, saves, resources, sound, meshes, particles, camera, colliders and physics queries,
// random numbers and logging. No rendering and no sound device: a sound prints a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Tab, Space, RightArrow, LeftArrow }

	public static class Time
	{
		internal const float step = 1f / 30;
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 960 by 640 in this stub, unlike Unity, which reports the actual
		/// display's size.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public struct Touch
	{
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 acceleration { get; internal set; } = new Vector3(0, 0, -1);
		public static DeviceOrientation deviceOrientation { get; internal set; } = DeviceOrientation.LandscapeLeft;
		/// <summary>
		/// No touches ever arrive in this stub, unlike Unity.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
		/// <summary>
		/// Keys never register here; both queries always give false.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
	}

	public static class Application
	{
		/// <summary>
		/// Always iPhone in this stub, unlike Unity, which reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		/// <summary>
		/// Only logs the address, unlike Unity, which opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		internal static string file;

		internal static void Load(string path)
		{
			file = path;
			values.Clear();
			if (path != null && File.Exists(path)) {
				foreach (string line in File.ReadAllLines(path)) {
					int tab = line.IndexOf('\t');
					if (tab > 0) {
						values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n").Replace("\\\\", "\\");
					}
				}
			}
		}

		static void Set(string key, string value)
		{
			values[key] = value ?? "";
			if (file != null) {
				// The whole file is rewritten on every set, unlike Unity, which writes on quit or
				// on Save.
				File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value.Replace("\\", "\\\\").Replace("\n", "\\n")));
			}
		}

		public static int GetInt(string key)
		{
			string v;
			int i;
			// Values are kept as text, so a string key holding digits reads as an int here. Unity
			// keeps types apart and gives 0 for a key set with SetString.
			return values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : 0;
		}
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static string GetString(string key)
		{
			string v;
			return values.TryGetValue(key, out v) ? v : "";
		}
		public static void SetString(string key, string value) { Set(key, value); }
	}

	public static class Resources
	{
		internal static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			return assets.Where(a => a.Key == path && type.IsInstanceOfType(a.Value)).Select(a => a.Value).FirstOrDefault();
		}
		public static Object[] LoadAll(string folder)
		{
			return assets.Where(a => a.Key.StartsWith(folder + "/")).Select(a => a.Value).ToArray();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// Both draw methods are empty in this stub, unlike Unity, which draws them in the scene
		/// view.
		/// </summary>
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class Random
	{
		/// <summary>
		/// The fixed seed gives the same sequence every run, unlike Unity, which seeds differently
		/// at startup.
		/// </summary>
		internal static System.Random rng = new System.Random(1);

		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>
		/// The result never reaches max here, since NextDouble stays below 1; Unity's float Range
		/// can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(rng.NextDouble(), 1 / 3.0); } }
		public static Vector3 onUnitSphere {
			get {
				Vector3 v;
				do {
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				} while (v.sqrMagnitude > 1 || v.sqrMagnitude < 1e-4f);
				return v.normalized;
			}
		}
		public static Vector2 insideUnitCircle {
			get {
				Vector2 v;
				do {
					v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				} while (v.sqrMagnitude > 1);
				return v;
			}
		}
	}

	public class Texture : Object { }
	public class AudioClip : Object { }

	public class Material : Object
	{
		public Vector2 mainTextureOffset;
		public Vector2 mainTextureScale = new Vector2(1, 1);
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying;
		public void Play()
		{
			// isPlaying stays true until Stop, unlike Unity, where it turns false when a
			// non-looping clip ends.
			isPlaying = true;
			Debug.Log("sound " + (clip ? clip.name : "none"));
		}
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Only logs here, unlike Unity, which creates a temporary sound object at the position.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Debug.Log("sound " + (clip ? clip.name : "none")); }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			colors = new Color[0];
		}

		public Bounds bounds {
			get {
				if (vertices.Length == 0) {
					return new Bounds();
				}
				Vector3 min = vertices[0], max = vertices[0];
				foreach (Vector3 v in vertices) {
					min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
					max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
				}
				return new Bounds((min + max) / 2, max - min);
			}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public class Renderer : Component
	{
		internal bool visible;
		public Material material;
		public bool enabled = true;
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text;
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEmission, maxEmission;
		public int emitted;
		/// <summary>
		/// Only counts calls in this stub; Unity spawns particles.
		/// </summary>
		public void Emit() { emitted++; }
	}

	public class ParticleAnimator : Behaviour
	{
		public bool autodestruct;

		void Update()
		{
			ParticleEmitter e = GetComponent<ParticleEmitter>();
			// The object is destroyed as soon as emitting stops, unlike Unity, which waits until
			// no particles are left alive.
			if (autodestruct && (!e || !e.emit)) {
				Object.Destroy(gameObject);
			}
		}
	}

	/// <summary>A 60° perspective camera with the screen's aspect.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		/// <summary>
		/// Any camera found first is returned here, unlike Unity, which returns the first camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }
		public static Camera mainCamera { get { return main; } }

		float HalfHeight(float depth) { return depth * Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(Math.Abs(local.z) < 1e-5f ? 1e-5f : local.z);
			return new Vector3(0.5f + local.x / (2 * h * Aspect), 0.5f + local.y / (2 * h), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			Vector3 local = new Vector3((v.x - 0.5f) * 2 * h * Aspect, (v.y - 0.5f) * 2 * h, v.z);
			return transform.position + transform.rotation * local;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		internal virtual bool Overlaps(Collider other) { return false; }
		/// <summary>Distance along a unit ray to where it enters this collider, or -1.</summary>
		internal virtual float Cast(Vector3 origin, Vector3 dir, out Vector3 normal) { normal = Vector3.zero; return -1; }

		internal static float MaxScale(Transform t)
		{
			Vector3 s = t.lossyScale;
			return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;

		internal Vector3 Center { get { return transform.TransformPoint(center); } }
		internal float Radius { get { return radius * MaxScale(transform); } }

		internal override bool Overlaps(Collider other)
		{
			SphereCollider s = other as SphereCollider;
			if (s != null) {
				float r = Radius + s.Radius;
				return (Center - s.Center).sqrMagnitude < r * r;
			}
			return other.Overlaps(this);
		}

		internal override float Cast(Vector3 origin, Vector3 dir, out Vector3 normal)
		{
			normal = Vector3.zero;
			Vector3 oc = origin - Center;
			float r = Radius, b = Vector3.Dot(oc, dir), c = oc.sqrMagnitude - r * r;
			if (c <= 0 || b > 0 || b * b - c < 0) {
				return -1;
			}
			float t = -b - Mathf.Sqrt(b * b - c);
			normal = (origin + dir * t - Center).normalized;
			return t;
		}
	}

	/// <summary>An axis-aligned box.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// The box ignores the transform's rotation, unlike Unity's BoxCollider, which turns with
		/// its object.
		/// </summary>
		internal Vector3 Min { get { return transform.position + Vector3.Scale(center, transform.lossyScale) - Half; } }
		internal Vector3 Max { get { return transform.position + Vector3.Scale(center, transform.lossyScale) + Half; } }
		Vector3 Half {
			get {
				Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			}
		}

		internal override bool Overlaps(Collider other)
		{
			Vector3 min = Min, max = Max;
			SphereCollider s = other as SphereCollider;
			if (s != null) {
				Vector3 c = s.Center;
				Vector3 p = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
				return (p - c).sqrMagnitude < s.Radius * s.Radius;
			}
			BoxCollider b = other as BoxCollider;
			return b != null && min.x < b.Max.x && b.Min.x < max.x && min.y < b.Max.y && b.Min.y < max.y && min.z < b.Max.z && b.Min.z < max.z;
		}

		internal override float Cast(Vector3 origin, Vector3 dir, out Vector3 normal)
		{
			normal = Vector3.zero;
			Vector3 min = Min, max = Max;
			float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			bool inside = true;
			for (int i = 0; i < 3; i++) {
				inside &= o[i] > lo[i] && o[i] < hi[i];
			}
			if (inside) {
				return -1;
			}
			float near = 0, far = float.MaxValue;
			int axis = -1;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-8f) {
					if (o[i] < lo[i] || o[i] > hi[i]) {
						return -1;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) {
					float t = t1; t1 = t2; t2 = t;
				}
				if (t1 > near) {
					near = t1;
					axis = i;
				}
				far = Math.Min(far, t2);
				if (near > far) {
					return -1;
				}
			}
			if (axis < 0) {
				return -1;
			}
			float[] n = new float[3];
			n[axis] = d[axis] > 0 ? -1 : 1;
			normal = new Vector3(n[0], n[1], n[2]);
			return near;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			Engine.ignore[layer1, layer2] = ignore;
			Engine.ignore[layer2, layer1] = ignore;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			Vector3 dir = direction.normalized;
			foreach (Collider c in Engine.colliders) {
				Vector3 normal;
				float t;
				if (c.enabled && Engine.Live(c.gameObject) && (layerMask & (1 << c.gameObject.layer)) != 0
					&& (t = c.Cast(origin, dir, out normal)) >= 0 && t <= distance && t < hit.distance) {
					hit = new RaycastHit { point = origin + dir * t, normal = normal, distance = t, collider = c };
				}
			}
			return hit.collider != null;
		}
	}
}
