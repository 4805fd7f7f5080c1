// The host's side of the engine stand-in, for example/ and tests/ alone: scenes by index and name,
// prefabs, resources, running frames, taps, the device's tilt and orientation, what the last frame drew,
// and the file that holds the saves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<Tuple<int, string, Action>> scenes = new List<Tuple<int, string, Action>>();

		/// <summary>Starts over: no objects, scenes, resources or saves, time at zero.</summary>
		public static void Reset()
		{
			Engine.Unload(true);
			Engine.later.Clear();
			Engine.touching.Clear();
			Engine.pendingLevel = null;
			Array.Clear(Engine.ignore, 0, Engine.ignore.Length);
			scenes.Clear();
			Resources.assets.Clear();
			PlayerPrefs.Load(null);
			StoreKitManager.Reset();
			Random.rng = new System.Random(1);
			Time.frameCount = 0;
			Time.time = 0;
			Time.timeSinceLevelLoad = 0;
			Time.timeScale = 1;
			Input.acceleration = new Vector3(0, 0, -1);
			Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			GUI.drawn = new List<Drawn>();
		}

		public static void AddScene(int index, string name, Action build) { scenes.Add(Tuple.Create(index, name, build)); }

		/// <summary>Marks an object and its children as an asset outside the scene.</summary>
		public static T Prefab<T>(T obj) where T : Object
		{
			List<GameObject> tree = new List<GameObject>();
			Engine.Tree(obj as GameObject ?? (obj as Component).gameObject, tree);
			foreach (GameObject go in tree) {
				go.prefab = true;
			}
			return obj;
		}

		/// <summary>Registers an asset under a path for Resources.Load; it outlasts every scene.</summary>
		public static void Resource(string path, Object asset)
		{
			GameObject go = asset as GameObject ?? (asset is Component ? ((Component)asset).gameObject : null);
			if (go != null) {
				Prefab(go);
				go.persistent = true;
			}
			Resources.assets.Add(new KeyValuePair<string, Object>(path, asset));
		}

		/// <summary>Builds assets: objects made here get no messages until they are copied into a scene.</summary>
		public static void Assets(Action build)
		{
			Engine.building = true;
			try {
				build();
			} finally {
				Engine.building = false;
			}
		}

		public static void PrefsFile(string path) { PlayerPrefs.Load(path); }

		/// <summary>Loads a scene now, by index or by name.</summary>
		public static void LoadLevel(object level)
		{
			Tuple<int, string, Action> scene = scenes.First(s => level.Equals(s.Item1) || level.Equals(s.Item2));
			Engine.Unload(false);
			int before = Engine.objects.Count;
			Assets(scene.Item3);
			Time.timeSinceLevelLoad = 0;
			Engine.AwakeAll(Engine.objects.Skip(before));
		}

		public static void Frame() { Engine.Frame(); }

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += Time.step) {
				Engine.Frame();
			}
		}

		public static void Tap(float x, float y) { GUI.tap = new Vector2(x, y); }

		/// <summary>Queues a tap on the centre of the first button the last frame drew with this text or texture name.</summary>
		public static bool Tap(string name)
		{
			Drawn d = GUI.drawn.FirstOrDefault(b => b.kind == "button" && b.text == name);
			if (d == null) {
				return false;
			}
			Tap(d.rect.x + d.rect.width / 2, d.rect.y + d.rect.height / 2);
			return true;
		}

		public static void Tilt(float x, float y) { Input.acceleration = new Vector3(x, y, -1); }
		public static void Orient(DeviceOrientation orientation) { Input.deviceOrientation = orientation; }

		public static IList<Drawn> Drawn { get { return GUI.drawn; } }
	}
}
