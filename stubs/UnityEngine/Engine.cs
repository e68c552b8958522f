// Stand-in for the Unity engine, which can't run here: the scene, its frames and the messages sent by
// name, time, the application, and PlayerPrefs kept in a file. Engine is the stand-in's own hook for
// the program that plays the engine's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> roots = new List<GameObject>();
		static HashSet<Component> awake = new HashSet<Component>();
		static HashSet<Component> started = new HashSet<Component>();
		static bool loaded;
		static bool quitting;

		public static bool running { get; private set; }

		/// <summary>
		/// Starts an empty scene: no objects, time 0, no input, and PlayerPrefs read again from their file.
		/// </summary>
		public static void Reset() {
			roots.Clear();
			awake.Clear();
			started.Clear();
			loaded = quitting = false;
			running = true;
			Time.time = 0f;
			Input.EndFrame();
			PlayerPrefs.Reset();
		}

		/// <summary>
		/// Takes an object out of the scene, as a prefab that only its copies join.
		/// </summary>
		public static GameObject Prefab(GameObject go) {
			roots.Remove(go);
			return go;
		}

		/// <summary>
		/// Loads the scene once all of its fields are set: its active objects wake and are enabled.
		/// </summary>
		public static void Load() {
			loaded = true;
			foreach (GameObject go in roots.ToList())
				Enable(go);
		}

		/// <summary>
		/// One frame: Start for behaviours that have not started, then Update, then OnGUI, for the
		/// objects active when the frame began and still active.
		/// </summary>
		public static void Frame() {
			Time.time += Time.deltaTime;
			List<MonoBehaviour> live = Behaviours(Active());
			foreach (MonoBehaviour b in live) {
				if (started.Add(b))
					Send(b, "Start");
			}
			foreach (MonoBehaviour b in live)
				SendIfActive(b, "Update");
			GUI.buttons.Clear();
			foreach (MonoBehaviour b in live)
				SendIfActive(b, "OnGUI");
			Input.EndFrame();
			GUI.click = null;
			if (quitting && running) {
				Send(Active(), "OnApplicationQuit");
				PlayerPrefs.Save();
				running = false;
			}
		}

		internal static void Quit() {
			quitting = true;
		}

		internal static void AddToScene(GameObject go) {
			roots.Add(go);
			Enable(go);
		}

		internal static void Enable(GameObject go) {
			if (!loaded || !roots.Contains(Root(go)))
				return;
			foreach (MonoBehaviour b in Behaviours(Tree(go))) {
				if (awake.Add(b))
					Send(b, "Awake");
				Send(b, "OnEnable");
			}
		}

		static GameObject Root(GameObject go) {
			return go.transform.parent == null ? go : Root(go.transform.parent.gameObject);
		}

		/// <summary>
		/// The object and its descendants that are active in the hierarchy, parents first.
		/// </summary>
		internal static IEnumerable<GameObject> Tree(GameObject go) {
			if (!go.activeInHierarchy)
				return Enumerable.Empty<GameObject>();
			return new[] { go }.Concat(go.transform.children.SelectMany(child => Tree(child.gameObject)));
		}

		internal static IEnumerable<GameObject> Active() {
			return roots.ToList().SelectMany(Tree);
		}

		static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects) {
			return objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
		}

		internal static void Send(IEnumerable<GameObject> objects, string message) {
			foreach (MonoBehaviour b in Behaviours(objects))
				Send(b, message);
		}

		static void SendIfActive(MonoBehaviour b, string message) {
			if (b.gameObject.activeInHierarchy)
				Send(b, message);
		}

		/// <summary>
		/// Calls the behaviour's method of that name with no parameters, private ones included.
		/// </summary>
		static void Send(MonoBehaviour b, string message) {
			MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null)
				method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public static class Time {
		public static float time;
		public static float deltaTime = 1f / 60f;
	}

	public enum SystemLanguage {
		English,
		Japanese,
		Chinese,
		Korean
	}

	public static class Application {
		/// <summary>
		/// From the environment's LANG: ja_JP.UTF-8 gives Japanese; English where no language fits.
		/// </summary>
		public static SystemLanguage systemLanguage {
			get {
				string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
				switch (lang.Length < 2 ? lang : lang.Substring(0, 2)) {
				case "ja":
					return SystemLanguage.Japanese;
				case "zh":
					return SystemLanguage.Chinese;
				case "ko":
					return SystemLanguage.Korean;
				default:
					return SystemLanguage.English;
				}
			}
		}

		/// <summary>
		/// The application quits at the end of the frame: OnApplicationQuit, then PlayerPrefs are saved.
		/// </summary>
		public static void Quit() {
			Engine.Quit();
		}
	}

	/// <summary>
	/// Ints and strings kept in the file that UNITY_PLAYERPREFS names (PlayerPrefs.txt in the working
	/// folder by default), one "int|string TAB key TAB value" a line. A missing key reads the default
	/// given, 0 or empty.
	/// </summary>
	public static class PlayerPrefs {
		static Dictionary<string, int> ints;
		static Dictionary<string, string> strings;

		static string path {
			get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt"; }
		}

		internal static void Reset() {
			ints = null;
		}

		static void Read() {
			if (ints != null)
				return;
			ints = new Dictionary<string, int>();
			strings = new Dictionary<string, string>();
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path)) {
				string[] parts = line.Split('\t', 3);
				if (parts[0] == "int")
					ints[parts[1]] = int.Parse(parts[2]);
				else
					strings[parts[1]] = parts[2];
			}
		}

		public static int GetInt(string key, int defaultValue = 0) {
			Read();
			int value;
			return ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetString(string key) {
			Read();
			string value;
			return strings.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static void SetInt(string key, int value) {
			Read();
			ints[key] = value;
		}

		public static void SetString(string key, string value) {
			Read();
			strings[key] = value;
		}

		public static void Save() {
			Read();
			File.WriteAllLines(path, ints.Select(p => "int\t" + p.Key + "\t" + p.Value)
				.Concat(strings.Select(p => "string\t" + p.Key + "\t" + p.Value)));
		}
	}
}
