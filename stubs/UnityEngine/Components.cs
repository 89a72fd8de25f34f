// Stand-in for the Unity engine's components, physics, cameras, media and WWW: only the members that the game's
// scripts and the host call. There is no rendering, sound or flight simulation; see Engine.Hit for ball hits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {

	// Plays clips from the host's table: each has a length and, where the scripts expect one, the animation event
	// sent to the object's scripts at its end.
	public class Animator : Behaviour {
		public static Dictionary<string, (float length, string evt)> clips = new Dictionary<string, (float, string)>();
		[NonSerialized] public string clip;
		[NonSerialized] float elapsed;
		[NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void Play(string name) {
			Engine.Print("[anim] " + this.name + ": " + name);
			clip = name;
			elapsed = 0;
		}

		public void SetBool(string name, bool value) => bools[name] = value;
		internal void Stop() => clip = null;

		internal void Advance(float dt) {
			if (clip == null) return;
			clips.TryGetValue(clip, out var c);
			elapsed += dt;
			if (elapsed + 1e-4f < c.length) return;
			clip = null;
			if (c.evt != null) Engine.Send(gameObject, c.evt);
		}
	}

	public class AudioSource : Behaviour {
		float vol = 1;
		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		public void Play() => Engine.Print("[sound] " + name + " at volume " + vol.ToString("0.00"));
	}

	public class Material {
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class TrailRenderer : Renderer {
		public void Clear() { }
	}

	public class Texture : Object {
		public int width, height;
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Texture {
		[NonSerialized] byte[] data = new byte[0];
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		public bool LoadImage(byte[] bytes) { data = bytes; return true; }
		// No image coding here: the texture hands back the image bytes it holds.
		public byte[] EncodeToJPG() => data;
	}

	public class Sprite : Object {
		public Texture2D texture;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public enum ForceMode { Force }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1;
		public void AddForce(Vector3 force) => velocity += force / mass * Time.fixedDeltaTime;
		public void AddRelativeForce(Vector3 force) => AddForce(transform.rotation * force);
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public GameObject gameObject;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public float distance;
	}

	// Rays against the box colliders of active objects.
	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask = DefaultRaycastLayers) {
			hit = default;
			float best = maxDistance;
			foreach (BoxCollider b in Engine.All().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
					.SelectMany(g => g.components).OfType<BoxCollider>().Where(b => b.enabled)) {
				Transform t = b.transform;
				Vector3 o = t.InverseTransformPoint(ray.origin) - b.center;
				Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - b.center - o;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				bool miss = false;
				for (int i = 0; i < 3; i++) {
					float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
					float h = (i == 0 ? b.size.x : i == 1 ? b.size.y : b.size.z) / 2;
					if (Math.Abs(di) < 1e-8f) { miss |= oi < -h || oi > h; continue; }
					float t1 = (-h - oi) / di, t2 = (h - oi) / di;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				float at = near >= 0 ? near : far;
				if (miss || near > far || at < 0) continue;
				Vector3 point = t.TransformPoint(o + d * at + b.center);
				float dist = Vector3.Distance(ray.origin, point);
				if (dist <= best) { best = dist; hit = new RaycastHit { collider = b, point = point, distance = dist }; }
			}
			return hit.collider != null;
		}
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public bool orthographic;
		public float orthographicSize = 5;
		public float depth;

		public static Camera main => All().FirstOrDefault(c => c.CompareTag("MainCamera"));
		internal static IEnumerable<Camera> All() => Engine.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Camera>().Where(c => c.enabled);

		// The screen point as a direction in the camera's space, scaled to a depth of 1 (or the half-size for orthographic).
		Vector3 Local(Vector3 p) {
			float aspect = (float)Screen.width / Screen.height;
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector3((2 * p.x / Screen.width - 1) * h * aspect, (2 * p.y / Screen.height - 1) * h, 1);
		}

		public Ray ScreenPointToRay(Vector3 p) {
			Vector3 l = Local(p);
			return orthographic
				? new Ray(transform.position + transform.rotation * new Vector3(l.x, l.y, 0), transform.forward)
				: new Ray(transform.position, transform.rotation * l);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 l = Local(p);
			return transform.position + transform.rotation * (orthographic ? new Vector3(l.x, l.y, p.z) : l * p.z);
		}
	}

	// A real HTTP GET, sent through the proxy that the WWW_PROXY setting names (read at each request); it is done
	// when the coroutine that yields it resumes.
	public class WWW {
		static Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
		readonly Task<HttpResponseMessage> request;
		bool finished;
		string body = string.Empty, failure;
		byte[] data = new byte[0];
		public string url;
		public string text { get { Finish(); return body; } }
		public string error { get { Finish(); return failure; } }
		public byte[] bytes { get { Finish(); return data; } }

		public WWW(string url) {
			this.url = url;
			string proxy = Environment.GetEnvironmentVariable("WWW_PROXY") ?? string.Empty;
			if (!clients.TryGetValue(proxy, out HttpClient client))
				clients[proxy] = client = new HttpClient(proxy == string.Empty ? new HttpClientHandler { UseProxy = false }
					: new HttpClientHandler { Proxy = new WebProxy(proxy), UseProxy = true }) { Timeout = TimeSpan.FromSeconds(10) };
			// The server stand-in speaks plain HTTP: through it, an https address is asked for as http.
			request = client.GetAsync(proxy != string.Empty && url.StartsWith("https://") ? "http://" + url.Substring(8) : url);
		}

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

		internal bool Finish() {
			if (finished) return true;
			finished = true;
			try {
				HttpResponseMessage r = request.GetAwaiter().GetResult();
				data = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				body = System.Text.Encoding.UTF8.GetString(data);
				if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
			} catch (Exception e) {
				failure = e.GetBaseException().Message;
			}
			return true;
		}

		public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
	}
}
