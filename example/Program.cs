// The host: plays the engine's part for a player. It builds the scenes (Scenes.cs), loads the logo scene, then
// reads commands from standard input, one per line, and prints what a player would see:
//   click OBJECT [METHOD [ARG]]   a button: its onClick, or the public handler METHOD of one of OBJECT's scripts
//   swipe X Y X Y ...             a finger drawn over screen points (the ball lies at 640 152 in the play scenes)
//   hit OBJECT X Y Z              the ball touches OBJECT at that point
//   type OBJECT TEXT | select OBJECT N   an input field's text, a dropdown's choice
//   key escape | wait SECONDS | quit
// OBJECT is a name; NAME#N is the Nth object of that name (list rows).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host {

	public static void Main() {
		Start();
		for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
			Do(line);
	}

	public static void Start() {
		Scenes.Register();
		Engine.LoadScene("logo");
		Engine.Frame();
		Engine.Flush();
	}

	public static void Do(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		Engine.Print("> " + line.Trim());
		try {
			switch (w[0]) {
				case "click": Click(w); break;
				case "swipe": Swipe(w.Skip(1).Select(Number).ToArray()); break;
				case "hit": Engine.Hit(Find("ball"), Find(w[1]), new Vector3(Number(w[2]), Number(w[3]), Number(w[4]))); break;
				case "type": Find(w[1]).GetComponent<InputField>().text = string.Join(" ", w.Skip(2)); break;
				case "select": Find(w[1]).GetComponent<Dropdown>().value = int.Parse(w[2]); break;
				case "key" when w[1] == "escape": Engine.Key(KeyCode.Escape); break;
				case "wait": Engine.Run(Number(w[1])); break;
				case "quit": Application.Quit(); break;
				default: throw new ArgumentException("unknown command");
			}
			if (w[0] != "wait" && w[0] != "swipe" && !Engine.quit) Engine.Frame();
		} catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException) {
			Engine.Print("[host] " + e.Message);
		}
		Engine.Flush();
	}

	// Commands write numbers with a decimal point, whatever the device's culture.
	static float Number(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

	static GameObject Find(string name) {
		string[] p = name.Split('#');
		int n = p.Length > 1 ? int.Parse(p[1]) : 1;
		return Engine.All().Where(g => g.name == p[0]).Skip(n - 1).FirstOrDefault() ?? throw new ArgumentException("no object " + name);
	}

	static void Click(string[] w) {
		GameObject g = Find(w[1]);
		Selectable s = g.GetComponent<Selectable>();
		if (!g.activeInHierarchy || s != null && !s.interactable)
			throw new ArgumentException(w[1] + " can't be clicked now");
		if (w.Length == 2) {
			Button button = g.GetComponent<Button>() ?? throw new ArgumentException(w[1] + " is not a button");
			try { button.onClick.Invoke(); } catch (Exception e) { Debug.LogError(e); }
			return;
		}
		foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>()) {
			MethodInfo m = b.GetType().GetMethods().FirstOrDefault(x => x.Name == w[2] && x.GetParameters().Length == w.Length - 3);
			if (m == null) continue;
			object[] args = m.GetParameters().Select(p => Convert.ChangeType(w[3], p.ParameterType)).ToArray();
			try { m.Invoke(b, args); } catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
			return;
		}
		throw new ArgumentException(w[1] + " has no handler " + w[2]);
	}

	// The finger goes down on the first point, moves one point a frame and is lifted at the last.
	static void Swipe(float[] p) {
		for (int i = 0; i < p.Length / 2; i++) {
			Engine.Mouse(new Vector3(p[2 * i], p[2 * i + 1], 0), i == 0, true, false);
			Engine.Frame();
		}
		Engine.Mouse(new Vector3(p[p.Length - 2], p[p.Length - 1], 0), false, false, true);
		Engine.Frame();
	}
}
