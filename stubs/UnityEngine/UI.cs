// Stand-in for Unity's UI, scene management, event system and events: only the members that the game's scripts
// and the host call. Texts print what they show (see Engine.Print).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {

	public class Graphic : MonoBehaviour {
		public Color color = new Color(1, 1, 1);
	}

	public class Text : Graphic {
		string value = string.Empty;
		public string text {
			get => value;
			set {
				this.value = value ?? string.Empty;
				Engine.Show(this, name + ": " + this.value.Replace("\n", "\\n"));
			}
		}
	}

	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;
	}

	public class Button : Selectable {
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	public class Dropdown : Selectable {
		public int value;
	}

	public class InputField : Selectable {
		public string text = string.Empty;
	}

	public class LayoutElement : MonoBehaviour {
		public float preferredHeight;
	}
}

namespace UnityEngine.SceneManagement {

	public class AsyncOperation : YieldInstruction { }

	public struct Scene {
		public string name;
	}

	// Loads happen at the end of the frame: the current scene's objects go and the host builds the named one.
	public static class SceneManager {
		public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
		public static Scene GetActiveScene() => new Scene { name = Engine.scene };

		public static AsyncOperation LoadSceneAsync(string sceneName) {
			Engine.RequestScene(sceneName);
			return new AsyncOperation();
		}
	}
}

namespace UnityEngine.EventSystems {

	public class EventSystem {
		public static EventSystem current = new EventSystem();
		// The host clicks buttons by their handlers, so the pointer is never over a UI object.
		public bool IsPointerOverGameObject() => false;
	}
}

namespace UnityEngine.Events {

	public delegate void UnityAction();

	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }

		// A copied object's event: a listener on a component inside the copy calls the copy's component.
		internal UnityEvent Copy(Dictionary<Object, Object> map) {
			var copy = new UnityEvent();
			foreach (UnityAction a in listeners)
				copy.listeners.Add(a.Target is Object o && map.TryGetValue(o, out Object c) ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, a.Method) : a);
			return copy;
		}
	}
}
