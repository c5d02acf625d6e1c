// Stand-in for the Unity engine (UnityEngine), which can't be had here: the player loop that wakes the
// scene's scripts and runs their frames (Engine, for the host and the tests), and Time, Input, Screen,
// Application, Debug, PlayerPrefs, Resources and TextAsset as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static bool loading = true;

		// the host's part of physics, run after each fixed step: trigger and collision messages
		public static Action fixedStep;

		// empties the scene; objects made after this wait for Load to wake
		public static void Reset() {
			objects.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			fixedStep = null;
			loading = true;
			Time.Reset();
			Input.Reset();
		}

		// wakes the scene built since Reset, in the order its objects were made
		public static void Load() {
			loading = false;
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy) WakeComponents(go);
		}

		// takes an object and its children out of the scene, as a prefab asset that Instantiate copies
		public static void MakePrefab(GameObject go) {
			go.inScene = false;
			objects.Remove(go);
			foreach (Transform child in go.transform) MakePrefab(child.gameObject);
		}

		// the scene's objects, in the order they were made
		public static GameObject[] Scene() { return objects.ToArray(); }

		// one frame: Start, FixedUpdate, physics, Update, coroutines, LateUpdate, then pending destroys
		public static void Frame() {
			Time.Advance();
			foreach (MonoBehaviour mb in Live())
				if (!mb.started) { mb.started = true; Messages.Send(mb, "Start"); }
			// FixedUpdate runs exactly once per frame here, unlike Unity, which runs it as many
			// times as fixed steps fit into the frame time, possibly none.
			Call("FixedUpdate");
			foreach (GameObject go in objects.ToArray()) {
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb != null && go.activeInHierarchy) rb.Integrate(Time.deltaTime);
			}
			if (fixedStep != null) fixedStep();
			Call("Update");
			foreach (Coroutine co in coroutines.ToArray()) {
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
				if (Time.frameCount > co.frame && Time.time >= co.resumeAt - 1e-4f && !Step(co)) coroutines.Remove(co);
			}
			Call("LateUpdate");
			foreach (Object obj in pendingDestroy.ToArray()) Object.DestroyImmediate(obj);
			pendingDestroy.Clear();
			Input.EndFrame();
		}

		static void Call(string message) {
			foreach (MonoBehaviour mb in Live())
				if (mb.started) Messages.Send(mb, message);
		}

		// the enabled scripts of active objects, in the order the objects were made
		static List<MonoBehaviour> Live() {
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && mb.enabled && !mb.destroyed) live.Add(mb);
				}
			}
			return live;
		}

		internal static bool Step(Coroutine co) {
			if (!co.routine.MoveNext()) return false;
			WaitForSeconds wait = co.routine.Current as WaitForSeconds;
			co.frame = Time.frameCount;
			co.resumeAt = Time.time + (wait != null ? wait.seconds : 0);
			return true;
		}

		internal static void Register(GameObject go) {
			go.inScene = true;
			objects.Add(go);
		}

		internal static void OnAdded(Component c) {
			if (!loading && c.gameObject.activeInHierarchy) Wake(c);
		}

		internal static void AwakeTree(GameObject go) {
			if (loading || !go.activeInHierarchy) return;
			WakeComponents(go);
			foreach (Transform child in go.transform) AwakeTree(child.gameObject);
		}

		static void WakeComponents(GameObject go) {
			foreach (Component c in go.components.ToArray())
				if (!c.awoken && go.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c) {
			c.awoken = true;
			if (c is MonoBehaviour) Messages.Send(c, "Awake");
		}
	}

	// copies a GameObject tree for Instantiate: the serialized fields of its scripts, with the
	// references that lead inside the original pointed at the copy, as Unity does
	static class Cloner
	{
		public static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> pairs = new List<Component>();
			GameObject copy = CopyTree(original, null, map, pairs);
			copy.name = original.name + "(Clone)";
			for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			Engine.AwakeTree(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject o, Transform parent, Dictionary<Object, Object> map, List<Component> pairs) {
			GameObject c = new GameObject(o.name);
			c.active = o.active;
			map[o] = c;
			map[o.transform] = c.transform;
			c.transform.localPosition = o.transform.localPosition;
			c.transform.localRotation = o.transform.localRotation;
			c.transform.localScale = o.transform.localScale;
			if (parent != null) {
				c.transform.parentTrans = parent;
				parent.children.Add(c.transform);
			}
			foreach (Component comp in o.components) {
				if (comp is Transform || comp.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(comp.GetType());
				nc.go = c;
				c.components.Add(nc);
				map[comp] = nc;
				pairs.Add(comp);
				pairs.Add(nc);
			}
			foreach (Transform child in o.transform) CopyTree(child.gameObject, c.transform, map, pairs);
			return c;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (engine) f.SetValue(to, Remap(f.GetValue(from), map));
					else if (Serialized(f)) f.SetValue(to, Copy(f.GetValue(from), map));
				}
			}
			Renderer r = to as Renderer;
			if (r != null) r.ownMaterial = false;
			MeshFilter mf = to as MeshFilter;
			if (mf != null) mf.ownMesh = false;
		}

		static bool Serialized(FieldInfo f) {
			if (!f.IsPublic || f.IsNotSerialized || f.IsInitOnly) return false;
			Type t = f.FieldType;
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsValueType || IsSerializableClass(t);
		}

		static bool IsSerializableClass(Type t) {
			return t.IsClass && t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t);
		}

		static object Remap(object value, Dictionary<Object, Object> map) {
			Object o = value as Object;
			Object mapped;
			if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped)) return mapped;
			return value;
		}

		static object Copy(object value, Dictionary<Object, Object> map) {
			if (value == null) return null;
			Type t = value.GetType();
			if (value is Object) return Remap(value, map);
			if (t.IsArray) {
				Array from = (Array)value;
				Array to = Array.CreateInstance(t.GetElementType(), from.Length);
				for (int i = 0; i < from.Length; i++) to.SetValue(Copy(from.GetValue(i), map), i);
				return to;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				System.Collections.IList from = (System.Collections.IList)value;
				System.Collections.IList to = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (object item in from) to.Add(Copy(item, map));
				return to;
			}
			if (!IsSerializableClass(t)) return value;
			object copy = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (Serialized(f)) f.SetValue(copy, Copy(f.GetValue(value), map));
			return copy;
		}
	}

	public static class Time
	{
		static double now;
		/// <summary>
		/// deltaTime stays 0.02 seconds for every frame here, unlike Unity, where it follows the
		/// real time between frames.
		/// </summary>
		public static float deltaTime = 0.02f;
		public static float time { get { return (float)now; } }
		/// <summary>
		/// This equals time here, while Unity restarts it at each scene load.
		/// </summary>
		public static float timeSinceLevelLoad { get { return (float)now; } }
		public static int frameCount;

		internal static void Reset() { now = 0; frameCount = 0; }
		internal static void Advance() { now += deltaTime; frameCount++; }
	}

	public static class Input
	{
		static HashSet<string> down = new HashSet<string>(), held = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Dictionary<string, float> frameAxes = new Dictionary<string, float>();
		static bool mouseDown;

		public static Vector3 mousePosition { get; set; }
		public static string inputString = "";

		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static bool GetButton(string name) { return down.Contains(name) || held.Contains(name); }
		public static float GetAxis(string name) {
			float v;
			if (frameAxes.TryGetValue(name, out v)) return v;
			return axes.TryGetValue(name, out v) ? v : 0;
		}
		/// <summary>
		/// GetAxisRaw gives the same value as GetAxis in this stub, while Unity smooths GetAxis and
		/// not GetAxisRaw.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		/// <summary>
		/// Only button 0 can read as pressed here, unlike Unity, which reports every mouse button.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

		// set from outside, for the frame to come
		public static void PressButton(string name) { down.Add(name); }
		public static void HoldButton(string name, bool hold) {
			if (hold && held.Add(name)) down.Add(name);
			if (!hold) held.Remove(name);
		}
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetAxisForFrame(string name, float value) { frameAxes[name] = value; }
		public static void ClickMouse() { mouseDown = true; }

		internal static void EndFrame() {
			down.Clear();
			frameAxes.Clear();
			mouseDown = false;
			inputString = "";
		}

		internal static void Reset() {
			EndFrame();
			held.Clear();
			axes.Clear();
			mousePosition = new Vector3(0, 0, 0);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 800 by 600, unlike Unity, which reports the real window.
		/// </summary>
		public static int width = 800;
		public static int height = 600;
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
	}

	public static class Debug
	{
		/// <summary>
		/// Always false here, unlike Unity, where it is true in the editor.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("ERROR: " + message); }

		/// <summary>
		/// These drawing calls do nothing here; Unity draws the lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	// kept in a file, so that progress outlives a run
	public static class PlayerPrefs
	{
		/// <summary>
		/// Only ints are kept here, read once from a key=value text file and written back whole on
		/// Save, unlike Unity, whose store also holds floats and strings.
		/// </summary>
		static Dictionary<string, int> values;
		static string file = "playerprefs.txt";

		public static string path {
			set { file = value; values = null; }
		}

		static Dictionary<string, int> Values() {
			if (values != null) return values;
			values = new Dictionary<string, int>();
			if (File.Exists(file)) {
				foreach (string line in File.ReadAllLines(file)) {
					int eq = line.LastIndexOf('=');
					if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1), CultureInfo.InvariantCulture);
				}
			}
			return values;
		}

		public static int GetInt(string key, int defaultValue) {
			int v;
			return Values().TryGetValue(key, out v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value) { Values()[key] = value; }

		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in Values()) lines.Add(kv.Key + "=" + kv.Value.ToString(CultureInfo.InvariantCulture));
			File.WriteAllLines(file, lines);
		}
	}

	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	// the files under the Resources folder beside the program
	public static class Resources
	{
		/// <summary>
		/// Loads from a Resources folder on disk beside the program: .txt and .xml give a TextAsset
		/// with the file's text, .wav, .ogg and .mp3 give an AudioClip with only a name, and
		/// anything else gives null.
		/// </summary>
		public static Object Load(string path) {
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, name + ".*")) {
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (ext == ".txt" || ext == ".xml") return new TextAsset(File.ReadAllText(file)) { name = name };
				if (ext == ".wav" || ext == ".ogg" || ext == ".mp3") return new AudioClip { name = name };
			}
			return null;
		}
	}
}
