// Stand-in for the Unity engine's player loop, scenes, time, input, settings and resources, with the small API
// (class Engine) that the host in example/ uses to build scenes, run frames and deliver input and ball hits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		public const float frameTime = 0.02f;
		public static TextWriter output = Console.Out;
		public static List<string> errors = new List<string>();
		public static string scene;
		public static bool quit;
		internal static List<GameObject> roots = new List<GameObject>();
		internal static bool building;
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static List<Action> posted = new List<Action>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string pendingScene;
		static object pendingKey;
		static string pendingLine;
		internal static int frame;

		internal class Invocation { public MonoBehaviour owner; public string method; public double at; public float rate; }

		/// <summary>
		/// Every thread's culture is set to invariant, so number parsing and printing in the
		/// scripts always use a dot here, unlike Unity, which leaves the device's culture in place.
		/// </summary>
		static Engine() { CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }

		public static void AddScene(string name, Action build) => scenes[name] = build;

		public static void AddPrefab(string path, GameObject go) { roots.Remove(go); prefabs[path] = go; }

		// Builds a scene's objects in code; nothing is awoken until the build returns.
		public static T Build<T>(Func<T> build) {
			bool was = building;
			building = true;
			try { return build(); } finally { building = was; }
		}

		internal static void RequestScene(string name) => pendingScene = name;

		public static void LoadScene(string name) {
			if (!scenes.TryGetValue(name, out Action build)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not one of the host's scenes");
				return;
			}
			foreach (GameObject g in roots.ToList()) DestroyNow(g);
			roots.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			scene = name;
			Print("[scene] " + name);
			Build(() => { build(); return 0; });
			foreach (GameObject g in roots.ToList())
				if (g.activeSelf) ActivateTree(g, true);
			// The new scene starts before any input reaches it.
			Starts();
		}

		public static void Post(Action a) => posted.Add(a);

		public static void Run(float seconds) {
			for (int i = 0; i < Mathf.CeilToInt(seconds / frameTime - 1e-3f) && !quit; i++) Frame();
		}

		public static void Frame() {
			frame++;
			List<Action> now = posted.ToList();
			posted.Clear();
			foreach (Action a in now) Guard(a);
			Starts();
			Time.Advance();
			// FixedUpdate runs exactly once per frame of a fixed 0.02 seconds, while Unity runs it
			// as many times as real time calls for, which can be zero or several per frame.
			if (Time.timeScale > 0)
				foreach (MonoBehaviour b in Behaviours()) if (b.started && Live(b)) Call(b, "FixedUpdate");
			MouseOver();
			foreach (MonoBehaviour b in Behaviours()) if (b.started && Live(b)) Call(b, "Update");
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && Ready(c)) Step(c);
			coroutines.RemoveAll(c => c.done);
			foreach (Invocation i in invokes.OrderBy(i => i.at).ToList()) {
				if (!invokes.Contains(i) || i.at > Time.time + 1e-4 || !i.owner.gameObject.activeInHierarchy) continue;
				if (i.rate < 0) invokes.Remove(i); else i.at += i.rate;
				Call(i.owner, i.method);
			}
			foreach (Animator a in All().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Animator>().ToList())
				a.Advance(Time.deltaTime);
			foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
			destroyQueue.Clear();
			Input.EndFrame();
			if (pendingScene != null) {
				string s = pendingScene;
				pendingScene = null;
				LoadScene(s);
			}
		}

		static void Starts() {
			for (List<MonoBehaviour> fresh; (fresh = Behaviours().Where(b => !b.started).ToList()).Count > 0;)
				foreach (MonoBehaviour b in fresh)
					if (Live(b)) { b.started = true; Call(b, "Start"); }
		}

		// A ball hit as the physics engine would report it: OnCollisionEnter on both objects, with the contact point.
		public static void Hit(GameObject ball, GameObject other, Vector3 point) {
			Rigidbody rb = ball.GetComponent<Rigidbody>();
			Vector3 v = rb == null ? Vector3.zero : rb.velocity;
			ContactPoint[] contacts = { new ContactPoint { point = point } };
			Send(ball, "OnCollisionEnter", new Collision { gameObject = other, relativeVelocity = v, contacts = contacts });
			Send(other, "OnCollisionEnter", new Collision { gameObject = ball, relativeVelocity = v, contacts = contacts });
		}

		public static void Mouse(Vector3 position, bool down, bool held, bool up) {
			Input.mousePosition = position;
			Input.down = down;
			Input.held = held;
			Input.up = up;
		}

		public static void Key(KeyCode k) => Input.keys.Add(k);

		public static IEnumerable<GameObject> All() => roots.ToList().SelectMany(Tree);

		internal static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToList().SelectMany(t => Tree(t.gameObject)));

		static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

		static List<MonoBehaviour> Behaviours() =>
			All().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();

		// What a player would see, one line each; successive changes of one text show as its last value.
		public static void Print(string line) {
			Flush();
			output.WriteLine(line);
		}

		internal static void Show(object key, string line) {
			if (building) return;
			if (key != pendingKey) Flush();
			pendingKey = key;
			pendingLine = line;
		}

		public static void Flush() {
			if (pendingLine != null) output.WriteLine(pendingLine);
			pendingLine = null;
			pendingKey = null;
		}

		static void MouseOver() {
			Camera cam = Camera.All().OrderByDescending(c => c.depth).FirstOrDefault();
			if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 1000))
				Send(hit.collider.gameObject, "OnMouseOver");
		}

		internal static void Send(GameObject go, string method, object arg = null) {
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
				if (arg == null) Call(b, method); else Call(b, method, arg);
		}

		internal static void Call(Component c, string method, params object[] args) {
			MethodInfo m = Method(c.GetType(), method, args.Length);
			if (m == null && args.Length > 0) { m = Method(c.GetType(), method, 0); args = new object[0]; }
			if (m != null) Guard(() => m.Invoke(c, args));
		}

		static MethodInfo Method(Type type, string name, int count) {
			if (methods.TryGetValue((type, name, count), out MethodInfo found)) return found;
			MethodInfo m = null;
			for (Type t = type; m == null && t != null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == count);
			return methods[(type, name, count)] = m;
		}

		static void Guard(Action a) {
			try { a(); } catch (Exception e) {
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			}
		}

		internal static void Activate(Component c) {
			if (!(c is MonoBehaviour b)) return;
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.destroyed) Call(b, "OnEnable");
		}

		internal static void ActivateTree(GameObject go, bool active) {
			foreach (Component c in go.components.ToList()) {
				if (active) Activate(c);
				else if (c is Animator a) a.Stop();
				else if (c is MonoBehaviour b) {
					foreach (Coroutine co in coroutines.Where(co => co.owner == b)) co.done = true;
					if (b.awoken && b.enabled) Call(b, "OnDisable");
				}
			}
			foreach (Transform t in go.transform.children.ToList())
				if (t.gameObject.activeSelf) ActivateTree(t.gameObject, active);
		}

		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			// A lone component is only detached and marked: no OnDestroy is called and its
			// coroutines keep running, unlike Unity, which calls OnDestroy on a destroyed script
			// and stops its coroutines.
			if (o is Component c) {
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			GameObject g = (GameObject)o;
			Transform p = g.transform.parent;
			if (p != null) p.children.Remove(g.transform); else roots.Remove(g);
			foreach (GameObject x in Tree(g).ToList()) {
				x.destroyed = true;
				foreach (Component k in x.components) {
					// OnDestroy comes without OnDisable first, whereas Unity calls OnDisable on
					// each enabled script of an active object before OnDestroy.
					if (k is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
					k.destroyed = true;
					coroutines.RemoveAll(co => co.owner == k);
					invokes.RemoveAll(i => i.owner == k);
				}
			}
		}

		internal static GameObject Clone(GameObject src, Dictionary<Object, Object> map) {
			GameObject copy = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> p in map.ToList())
				if (p.Key is Component) CopyFields(p.Key, p.Value, map);
			roots.Add(copy);
			if (!building && copy.activeSelf) ActivateTree(copy, true);
			return copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			var g = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, activeSelfState = src.activeSelf };
			map[src] = g;
			foreach (Component c in src.components) map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType()));
			foreach (Transform t in src.transform.children) {
				GameObject child = CloneTree(t.gameObject, map);
				child.transform.parentT = g.transform;
				g.transform.children.Add(child.transform);
			}
			return g;
		}

		// Copies what Unity would serialize (all the engine's own fields; a script's public and [SerializeField]
		// ones); references into the copied hierarchy point at the copy.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool engine = t.Assembly == typeof(Object).Assembly;
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || !engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = f.GetValue(from);
					if (v is Object o && map.TryGetValue(o, out Object m)) v = m;
					else if (v is Material mat) v = new Material { mainTexture = mat.mainTexture, mainTextureOffset = mat.mainTextureOffset };
					else if (v is Events.UnityEvent ev) v = ev.Copy(map);
					else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
						Array b = (Array)a.Clone();
						for (int i = 0; i < b.Length; i++)
							if (b.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) b.SetValue(me, i);
						v = b;
					}
					f.SetValue(to, v);
				}
		}

		internal static void Step(Coroutine c) {
			while (!c.done && c.stack.Count > 0) {
				IEnumerator top = c.stack.Peek();
				bool more = false;
				Guard(() => more = top.MoveNext());
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = y;
				c.frame = frame;
				if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
				return;
			}
			c.done = true;
		}

		static bool Ready(Coroutine c) {
			switch (c.wait) {
				// Finish blocks the frame until the response arrives, so a download never spans
				// frames here, unlike Unity, where the game keeps running while a WWW loads.
				case WWW w: return w.Finish();
				case Coroutine other: return other.done;
				case WaitForSeconds _: return frame > c.frame && Time.time >= c.until - 1e-4f;
				default: return frame > c.frame;
			}
		}

		// Starts over on a fresh data folder (the tests' runs).
		public static void Reset(string dataPath) {
			foreach (GameObject g in roots.ToList()) DestroyNow(g);
			roots.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); posted.Clear(); errors.Clear();
			pendingScene = null; pendingLine = null; pendingKey = null; quit = false; scene = null;
			Time.timeScale = 1;
			Application.dataPath = dataPath;
		}
	}

	public static class Time {
		public static float timeScale = 1;
		static double scaled;
		public static float time => (float)scaled;
		public static float deltaTime => Engine.frameTime * timeScale;
		public static float fixedDeltaTime = Engine.frameTime;
		internal static void Advance() => scaled += deltaTime;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input {
		public static Vector3 mousePosition;
		internal static bool down, held, up;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		/// <summary>
		/// Only button 0 ever reports, unlike Unity, which also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		internal static void EndFrame() { down = up = false; keys.Clear(); }
	}

	public static class Screen {
		/// <summary>
		/// A fixed size that the host may set, where Unity reports the real window's size.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public static class QualitySettings {
		static int level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
		public static int GetQualityLevel() => level;
	}

	public static class Debug {
		public static void Log(object message) => Console.Error.WriteLine("[log] " + message);
		public static void LogError(object message) {
			Engine.errors.Add(message.ToString());
			Console.Error.WriteLine("[error] " + message);
		}
	}

	public static class Application {
		static string data;
		public static string version = "1.0";

		// The data folder: the GAME_DATA setting, else run/Data; avatars/ lies beside it.
		public static string dataPath {
			get {
				if (data == null) dataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? "run/Data";
				return data;
			}
			// Unity's dataPath is read-only; setting it here also creates the folders and drops
			// the cached prefs, so they reload from the new folder.
			set {
				data = Path.GetFullPath(value);
				Directory.CreateDirectory(data);
				Directory.CreateDirectory(Path.Combine(data, "..", "avatars"));
				PlayerPrefs.Reload();
			}
		}

		/// <summary>
		/// Only prints the link, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) => Engine.Print("[url] " + url);

		/// <summary>
		/// Only prints and sets the flag that stops Engine.Run's loop, where Unity's closes the
		/// player.
		/// </summary>
		public static void Quit() {
			Engine.Print("[quit]");
			Engine.quit = true;
		}
	}

	// Typed values with the scripts' defaults, kept in prefs.txt in the data folder.
	public static class PlayerPrefs {
		static Dictionary<string, object> values;
		static string file => Path.Combine(Application.dataPath, "prefs.txt");

		static Dictionary<string, object> Values {
			get {
				if (values != null) return values;
				string path = file;
				values = new Dictionary<string, object>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path)) {
						string[] p = line.Split('\t');
						string v = Uri.UnescapeDataString(p[2]);
						values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return values;
			}
		}

		internal static void Reload() => values = null;

		public static void Save() => File.WriteAllLines(file, Values.Select(p =>
			(p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t" +
			Uri.EscapeDataString(p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : p.Value.ToString())));

		/// <summary>
		/// Each set rewrites the whole file at once, while Unity keeps changes in memory until Save
		/// or quitting.
		/// </summary>
		static void Set(string key, object v) { Values[key] = v; Save(); }
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
	}

	public class TextAsset : Object {
		public string text;
	}

	// Text assets from the files under Resources/ beside the program; sprites and textures are blank placeholders;
	// prefabs come from the host.
	public static class Resources {
		public static Object Load(string path, Type type) {
			if (type == typeof(GameObject)) return Engine.prefabs.TryGetValue(path, out GameObject g) ? g : null;
			if (type == typeof(Sprite)) return new Sprite { name = path };
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(1, 1) { name = path };
			if (type != typeof(TextAsset) || path.EndsWith("/")) return null;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return found == null ? null : new TextAsset { name = path, text = File.ReadAllText(found) };
		}

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
	}
}
