// Stand-in for the Unity engine's object model: objects, components, the transform hierarchy and MonoBehaviour
// (coroutines, Invoke by name). Only the members that the game's scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class SerializeField : Attribute { }

	public class Object {
		string objectName;
		public virtual string name { get => objectName; set => objectName = value; }
		[NonSerialized] internal bool destroyed;

		// Destroyed objects compare equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) => (a is null || a.destroyed) ? (b is null || b.destroyed) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// This gives only the name, while Unity adds the type in parentheses, as in "Player
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() => name;

		public static void Destroy(Object o) { if (o != null) Engine.destroyQueue.Add(o); }

		public static T Instantiate<T>(T original) where T : Object {
			GameObject src = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = Engine.Clone(src, map);
			return (T)map[original];
		}

		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			GameObject copy = Instantiate(original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal List<Component> components = new List<Component>();
		internal bool activeSelfState = true;
		public string tag = "Untagged";
		public int layer;

		internal GameObject(string name, bool bare) { this.name = name; }

		public GameObject(string name, params Type[] types) {
			this.name = name;
			Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			Engine.roots.Add(this);
			foreach (Type t in types)
				if (t != typeof(RectTransform)) AddComponent(t);
		}

		public GameObject() : this("New Game Object") { }

		internal Component Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => activeSelfState;
		public bool activeInHierarchy => activeSelfState && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public Component AddComponent(Type t) {
			Component c = Attach((Component)Activator.CreateInstance(t));
			if (!Engine.building && activeInHierarchy) Engine.Activate(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		/// <summary>
		/// This only compares strings, so a tag that is not defined gives false, while Unity
		/// reports an error for it.
		/// </summary>
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value) {
			if (activeSelfState == value) return;
			bool was = activeInHierarchy;
			activeSelfState = value;
			// The "[show]" or "[hide]" line printed here outside a scene build has no counterpart
			// in Unity, which prints nothing.
			if (!Engine.building) Engine.Print((value ? "[show] " : "[hide] ") + name);
			if (activeInHierarchy != was) Engine.ActivateTree(this, value);
		}

		/// <summary>
		/// A name with "/" is compared as one whole string here, while Unity reads it as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object {
		[NonSerialized] public GameObject gameObject;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => Engine.Tree(gameObject).Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
		public bool CompareTag(string t) => gameObject.CompareTag(t);
	}

	public class Transform : Component {
		public Vector3 localPosition;
		internal Quaternion localRotationValue = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Transform parent => parentT;
		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];

		public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value.Normalized(); }
		public Vector3 position {
			get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentT == null ? localRotationValue : parentT.rotation * localRotationValue;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value.Normalized();
		}
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 q = localPosition + localRotationValue * Vector3.Scale(localScale, p);
			return parentT == null ? q : parentT.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			Vector3 q = Quaternion.Inverse(localRotationValue) * (p - localPosition);
			return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
		}

		public void Translate(Vector3 v) => position += rotation * v;
		public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position, Vector3.up);

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(gameObject);
			parentT = p;
			if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject);
			// Only position and rotation are kept, while Unity also changes localScale so that the
			// world scale stays.
			if (worldPositionStays) { position = pos; rotation = rot; }
			if (!Engine.building && gameObject.activeInHierarchy != was) Engine.ActivateTree(gameObject, !was);
		}

		public void SetAsLastSibling() {
			// A root object stays where it is here, while Unity moves it to the end of the scene's
			// root objects.
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Add(this);
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
	}

	public class Behaviour : Component {
		/// <summary>
		/// This is a plain field, so changing it runs no OnEnable or OnDisable, unlike Unity's
		/// enabled property.
		/// </summary>
		public bool enabled = true;
		[NonSerialized] internal bool awoken, started;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame;
		internal float until;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (destroyed || !gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this };
			c.stack.Push(routine);
			Engine.coroutines.Add(c);
			Engine.Step(c);
			return c;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this)) c.done = true;
		}

		public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);

		public void InvokeRepeating(string method, float time, float repeatRate) =>
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = method, at = Time.time + time, rate = repeatRate });

		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string method) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == method);
	}
}
