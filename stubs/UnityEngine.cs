// Stand-in for the Unity engine (UnityEngine): it renders nothing. It keeps the objects, their
// components and hierarchy, and runs frames of a fixed time step (Engine.Frame) with Awake, Start,
// Update and coroutines, so that the game's scripts run as they would in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

	/// <summary>
	/// Only a GameObject can be cloned here, since original is cast to one; Unity can also
	/// instantiate a lone component or asset.
	/// </summary>
	public class Object {
		public virtual string name { get; set; }

		// Clones a GameObject with its children and components; references into the original point
		// to the copies.
		public static T Instantiate<T>(T original) where T : Object {
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = Copy((GameObject)(Object)original, map);
			foreach (object c in map.Values.ToList()) {
				if (c is Component && !(c is Transform)) {
					// Every UnityEvent field on a clone is replaced by an empty event, unlike
					// Unity, which copies the listeners set up in the editor.
					Remap(c, map);
				}
			}
			copy.name = original.name + "(Clone)";
			return (T)(Object)copy;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			T copy = Instantiate(original);
			GameObject obj = (GameObject)(Object)copy;
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			return copy;
		}

		private static GameObject Copy(GameObject src, Dictionary<object, object> map) {
			GameObject dst = new GameObject(src.name);
			dst.tag = src.tag;
			dst.SetActive(src.activeSelf);
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localScale = src.transform.localScale;
			dst.transform.rotation = src.transform.rotation;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.components.Skip(1)) {
				// MemberwiseClone copies every field, private and unserialized ones included,
				// whereas Unity copies only serialized fields.
				Component cc = (Component)c.MemberwiseClone();
				cc.gameObject = dst;
				dst.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.transform) {
				Copy(child.gameObject, map).transform.SetParent(dst.transform, false);
			}
			return dst;
		}

		private static void Remap(object c, Dictionary<object, object> map) {
			for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(c);
					if (v is Events.UnityEvent) {
						f.SetValue(c, new Events.UnityEvent());
					} else if (v is Object[] arr) {
						Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
						for (int i = 0; i < arr.Length; i++) {
							copy.SetValue(arr[i] != null && map.ContainsKey(arr[i]) ? map[arr[i]] : arr[i], i);
						}
						f.SetValue(c, copy);
					} else if (v != null && map.ContainsKey(v)) {
						f.SetValue(c, map[v]);
					}
				}
			}
		}

		/// <summary>
		/// Unity destroys the object at the end of the frame; here a GameObject is detached and
		/// dropped at once, and anything else, such as a component, is left untouched.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f) {
			if (t > 0f) {
				Engine.Run(Engine.DestroyLater(obj, t));
				return;
			}
			if (obj is GameObject go) {
				go.transform.SetParent(null, false);
				go.Forget();
			}
		}
	}

	public class ScriptableObject : Object {
	}

	public sealed class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		private bool active = true;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject(string name, params Type[] components) {
			this.name = name;
			all.Add(this);
			// Every object gets a RectTransform here, where Unity gives a plain Transform to
			// objects outside a UI.
			transform = AddComponent<RectTransform>();
			foreach (Type t in components) {
				Attach((Component)Activator.CreateInstance(t));
			}
		}

		internal void Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			Engine.pending.Add(c);
		}

		internal void Forget() {
			all.Remove(this);
			foreach (Component c in components) {
				Engine.pending.Remove(c);
				Engine.updating.Remove(c);
			}
			foreach (Transform child in transform) {
				child.gameObject.Forget();
			}
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			Attach(c);
			return c;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value) {
			active = value;
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		// Calls the method of that name on each component that has one, with the value when it takes one.
		public void SendMessage(string methodName, object value) {
			foreach (Component c in components.ToList()) {
				MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (m != null) {
					ParameterInfo[] p = m.GetParameters();
					m.Invoke(c, p.Length == 0 ? null : new object[] { Convert.ChangeType(value, p[0].ParameterType) });
				}
			}
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			// An unknown tag just gives an empty array here, while Unity throws for a tag that is
			// not defined.
			return all.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>
		/// Coroutines here belong to no object, so they keep running after the object is destroyed
		/// or hidden; Unity stops them.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			Engine.Run(routine);
		}

		public void StartCoroutine(string methodName) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Engine.Run((IEnumerator)m.Invoke(this, null));
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame {
	}

	// The frame loop: Frame() runs one frame of Time.deltaTime game seconds.
	public static class Engine {
		internal static List<Component> pending = new List<Component>();
		internal static List<Component> updating = new List<Component>();
		private static List<KeyValuePair<float, IEnumerator>> routines = new List<KeyValuePair<float, IEnumerator>>();
		private static int frameCount;

		// Forgets every object, as loading a new scene does.
		public static void Clear() {
			GameObject.all.Clear();
			pending.Clear();
			updating.Clear();
			routines.Clear();
			frameCount = 0;
			Time.time = 0f;
		}

		public static void Frame() {
			frameCount++;
			Time.time = frameCount * Time.deltaTime;
			// A component gets Awake and Start only at the next Frame after it is added to an
			// active hierarchy. Unity calls Awake as soon as the object is created, and Start just
			// before its first Update.
			List<Component> fresh = pending.Where(c => c.gameObject.activeInHierarchy).ToList();
			pending.RemoveAll(fresh.Contains);
			fresh.ForEach(c => Call(c, "Awake"));
			fresh.ForEach(c => Call(c, "Start"));
			updating.AddRange(fresh.Where(c => Method(c, "Update") != null));
			foreach (Component c in updating.ToList()) {
				if (((Behaviour)c).enabled && c.gameObject.activeInHierarchy) {
					Call(c, "Update");
				}
			}
			foreach (KeyValuePair<float, IEnumerator> r in routines.ToList()) {
				if (Time.time >= r.Key - 0.0001f) {
					routines.Remove(r);
					Run(r.Value);
				}
			}
		}

		// Runs a coroutine up to its next yield and schedules the rest.
		internal static void Run(IEnumerator routine) {
			if (routine.MoveNext()) {
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				// A coroutine started during Update is scheduled at the current Time.time, so a
				// plain yield resumes it in that same frame's routine pass; Unity resumes it in
				// the next frame.
				routines.Add(new KeyValuePair<float, IEnumerator>(Time.time + (wait == null ? 0f : wait.seconds), routine));
			}
		}

		internal static IEnumerator DestroyLater(Object obj, float t) {
			yield return new WaitForSeconds(t);
			Object.Destroy(obj);
		}

		private static MethodInfo Method(Component c, string name) {
			return c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}

		private static void Call(Component c, string name) {
			MethodInfo m = Method(c, name);
			if (m != null) {
				m.Invoke(c, null);
			}
		}
	}

	public static class Time {
		/// <summary>
		/// The step is fixed, so 50 frames are always one game second; Unity measures each frame.
		/// </summary>
		public static readonly float deltaTime = 0.02f;
		public static float time;
	}

	public class Transform : Component, IEnumerable {
		private Transform parentTransform;
		private List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public Quaternion rotation;

		public Transform parent {
			get { return parentTransform; }
		}

		public Vector3 position {
			// Only the parents' positions are added; Unity also applies their rotation and scale.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public void SetParent(Transform parent, bool worldPositionStays) {
			Vector3 world = position;
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = parent;
			if (parent != null) {
				parent.children.Add(this);
			}
			if (worldPositionStays) {
				position = world;
			}
		}

		public IEnumerator GetEnumerator() {
			return children.ToList().GetEnumerator();
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v) {
			return new Vector3(v.x, v.y, 0f);
		}

		public static implicit operator Vector2(Vector3 v) {
			return new Vector2(v.x, v.y);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
	}

	public struct Quaternion {
		public Vector3 eulerAngles;

		public static Quaternion Euler(float x, float y, float z) {
			return new Quaternion { eulerAngles = new Vector3(x, y, z) };
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	// Assets come from the Resources folder beside the program: a ScriptableObject from its .json,
	// any other asset is a blank object named after its file.
	public static class Resources {
		public static T Load<T>(string path) where T : Object {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (typeof(ScriptableObject).IsAssignableFrom(typeof(T))) {
				return File.Exists(file + ".json") ? (T)JsonSerializer.Deserialize(File.ReadAllText(file + ".json"), typeof(T), new JsonSerializerOptions { IncludeFields = true }) : null;
			}
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir) || Directory.GetFiles(dir, Path.GetFileName(file) + ".*").Length == 0) {
				return null;
			}
			T asset = (T)Activator.CreateInstance(typeof(T));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		/// <summary>
		/// Does nothing here.
		/// </summary>
		public static void UnloadUnusedAssets() {
		}
	}

	// Kept in memory, written to a file under persistentDataPath on Save and read back at first use.
	public static class PlayerPrefs {
		private static Dictionary<string, string> prefs;

		private static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Dictionary<string, string> Prefs {
			get {
				if (prefs == null) {
					prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		public static void SetString(string key, string value) {
			Prefs[key] = value;
		}

		public static string GetString(string key, string defaultValue = "") {
			return Prefs.TryGetValue(key, out string v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) {
			Prefs[key] = value.ToString();
		}

		public static int GetInt(string key, int defaultValue = 0) {
			return HasKey(key) ? int.Parse(Prefs[key]) : defaultValue;
		}

		public static bool HasKey(string key) {
			return Prefs.ContainsKey(key);
		}

		public static void DeleteAll() {
			Prefs.Clear();
		}

		public static void Save() {
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}
	}

	public enum RuntimePlatform { IPhonePlayer, Android }

	// The game is an Android app; there is no browser and no renderer here.
	public static class Application {
		public static RuntimePlatform platform {
			get { return RuntimePlatform.Android; }
		}

		public static string persistentDataPath {
			get { return Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "save")).FullName; }
		}

		public static void OpenURL(string url) {
			Console.WriteLine("[browser] " + url);
		}

		public static void CaptureScreenshot(string filename) {
			// Writes an empty file at once; Unity writes a PNG of the rendered screen at the end
			// of the frame.
			File.WriteAllBytes(Path.Combine(persistentDataPath, filename), new byte[0]);
		}
	}

	public static class Screen {
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Random {
		private static System.Random random = new System.Random();

		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
	}

	public class Sprite : Object {
	}

	public class AudioClip : Object {
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public int sortingOrder;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public bool isPlaying;

		public void Play() {
			isPlaying = true;
		}

		public void Stop() {
			isPlaying = false;
		}

		/// <summary>
		/// Plays nothing and leaves isPlaying unchanged.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) {
		}
	}

	// The phone's Android plugin is not here: a call prints the class, the method and its arguments.
	public class AndroidJavaObject {
		private string className;

		public AndroidJavaObject(string className) {
			this.className = className;
		}

		public void Call(string methodName, params object[] args) {
			Console.WriteLine("[android] " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		private List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) {
			listeners.Add(call);
		}

		public void Invoke() {
			listeners.ToList().ForEach(call => call());
		}
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = new Color(1f, 1f, 1f);
	}

	public class Image : Graphic {
		private float fill = 1f;
		public Sprite sprite;

		public float fillAmount {
			get { return fill; }
			set { fill = Math.Clamp(value, 0f, 1f); }
		}
	}

	public class Text : Graphic {
		public string text = string.Empty;
	}

	public class Button : Behaviour {
		public bool interactable = true;
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}
}
