// The host's commands: what a player does on the screen, as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class HostCommands
{
	/// <summary>Runs one command line; false when the session ends.</summary>
	public static bool Execute(string line, TextWriter output)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) {
			return true;
		}
		string[] parts = line.Split(new[] { ' ' }, 2);
		string rest = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0]) {
		case "tap":
			Tap(rest, output);
			Engine.Run(0.1f);
			break;
		case "type":
			TypeText(rest, output);
			Engine.Run(0.1f);
			break;
		case "menu":
			Menu(rest, output);
			Engine.Run(0.1f);
			break;
		case "wait":
			Engine.Run(Number(rest));
			break;
		case "screen":
			Screen(output);
			break;
		case "key":
			Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
			Engine.Step();
			break;
		case "swipe":
			FingerGestures.RaiseSwipe((FingerGestures.SwipeDirection)Enum.Parse(typeof(FingerGestures.SwipeDirection), rest));
			Engine.Step();
			break;
		case "stick":
			Stick(rest.Split(' '), output);
			break;
		case "mouse":
			string[] mouse = rest.Split(' ');
			Engine.HoldMouse(new Vector3(Number(mouse[0]), Number(mouse[1]), 0));
			Engine.Run(Number(mouse[2]));
			Engine.ReleaseMouse();
			Engine.Step();
			break;
		case "quit":
			return false;
		default:
			output.WriteLine("unknown command: " + parts[0]);
			break;
		}
		return !Engine.QuitRequested;
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>The n-th active object carrying the component ("Component[#n]"), or null, said in one line.</summary>
	static Component Find(string target, TextWriter output)
	{
		int index = 0;
		int hash = target.IndexOf('#');
		if (hash >= 0) {
			index = int.Parse(target.Substring(hash + 1));
			target = target.Substring(0, hash);
		}
		List<Component> found = FindActive(target);
		if (index >= found.Count) {
			output.WriteLine("no active " + target + " #" + index);
			return null;
		}
		return found[index];
	}

	/// <summary>
	/// tap Component[#n].Handler [button]: a tap on a shown button that the scene wires to that
	/// handler of the n-th active object carrying the component. A handler that takes a
	/// GameObject gets the button's own object; where several buttons call it, the argument names
	/// the button.
	/// </summary>
	static void Tap(string target, TextWriter output)
	{
		string[] parts = target.Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1] : null;
		int dot = parts[0].LastIndexOf('.');
		string handler = parts[0].Substring(dot + 1);
		Component component = Find(parts[0].Substring(0, dot), output);
		if (component == null) {
			return;
		}
		List<GameObject> buttons = Buttons.Holders(component, handler).FindAll(b => b.activeInHierarchy && SwitchedOn(b) && (arg == null || b.name == arg));
		MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(m => m.Name == handler && (m.GetParameters().Length == 0 && arg == null
				|| m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(GameObject)))
			.FirstOrDefault();
		if (buttons.Count == 0 || method == null) {
			output.WriteLine("no button for " + parts[0] + (arg == null ? "" : " " + arg) + " on the screen");
			return;
		}
		GameObject blocker = Blocker(buttons[0]);
		if (blocker != null) {
			output.WriteLine("blocked by " + PathOf(blocker.transform));
			return;
		}
		object result;
		try {
			result = method.Invoke(component, method.GetParameters().Length == 0 ? new object[0] : new object[] { buttons[0] });
		} catch (TargetInvocationException e) {
			// A handler's exception is logged, as the engine logs it, and the session goes on.
			output.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
			return;
		}
		if (result is IEnumerator && component is MonoBehaviour) {
			((MonoBehaviour)component).StartCoroutine((IEnumerator)result);
		}
	}

	/// <summary>type UIInput[#n] text: the text typed into the n-th shown input field.</summary>
	static void TypeText(string target, TextWriter output)
	{
		string[] parts = target.Split(new[] { ' ' }, 2);
		UIInput input = Find(parts[0], output) as UIInput;
		if (input == null) {
			return;
		}
		GameObject blocker = Blocker(input.gameObject);
		if (blocker != null) {
			output.WriteLine("blocked by " + PathOf(blocker.transform));
			return;
		}
		input.value = parts.Length > 1 ? parts[1] : "";
	}

	/// <summary>menu Item: the editor's context-menu item of that name, on the first active component that has it.</summary>
	static void Menu(string item, TextWriter output)
	{
		foreach (GameObject go in Engine.SceneObjects.ToList()) {
			if (go == null || !go.activeInHierarchy) {
				continue;
			}
			foreach (Component c in go.GetComponents<Component>()) {
				MethodInfo method = c == null ? null : c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == item));
				if (method != null) {
					method.Invoke(c, null);
					return;
				}
			}
		}
		output.WriteLine("no menu item " + item);
	}

	/// <summary>stick x y seconds: the on-screen joystick held at (x, y) (each -1 to 1) for that long, where it is shown.</summary>
	static void Stick(string[] values, TextWriter output)
	{
		Component stick = FindActive("SimpleJoystick").FirstOrDefault(Drawn);
		if (stick == null) {
			output.WriteLine("no joystick on the screen");
			return;
		}
		CnControls.CnInputManager.SetAxis("Horizontal", Number(values[0]));
		CnControls.CnInputManager.SetAxis("Vertical", Number(values[1]));
		Engine.Run(Number(values[2]));
		CnControls.CnInputManager.SetAxis("Horizontal", 0);
		CnControls.CnInputManager.SetAxis("Vertical", 0);
		Engine.Step();
	}

	/// <summary>Whether no Canvas above the object is switched off (a switched-off Canvas draws nothing).</summary>
	static bool Drawn(Component component)
	{
		for (Transform t = component.transform; t != null; t = t.parent) {
			Canvas canvas = t.GetComponent<Canvas>();
			if (canvas != null && !canvas.enabled) {
				return false;
			}
		}
		return true;
	}

	/// <summary>Whether the button takes taps: its UIButton and its collider, where it has them, are not switched off.</summary>
	static bool SwitchedOn(GameObject button)
	{
		UIButton ui = button.GetComponent<UIButton>();
		Collider collider = button.GetComponent<Collider>();
		return (ui == null || ui.enabled && ui.isEnabled) && (collider == null || collider.enabled);
	}

	/// <summary>
	/// The topmost open modal dialog (a panel with a full-screen collider) above the button's own
	/// panel, which takes the tap: panels are stacked by depth, then the one opened last on top.
	/// </summary>
	static GameObject Blocker(GameObject button)
	{
		List<GameObject> order = Engine.SceneObjects.ToList();
		Transform own = button.transform;
		while (own != null && own.GetComponent<UIPanel>() == null) {
			own = own.parent;
		}
		(int, int, int) top = own == null ? (0, 0, -1) : Rank(own.gameObject, order);
		GameObject dialog = null;
		foreach (Component c in FindActive("BoxCollider")) {
			if (c.GetComponent<UIPanel>() == null || IsInside(button.transform, c.transform)) {
				continue;
			}
			(int, int, int) rank = Rank(c.gameObject, order);
			if (rank.CompareTo(top) > 0) {
				dialog = c.gameObject;
				top = rank;
			}
		}
		return dialog;
	}

	/// <summary>Where a panel stands in the stack: its depth, when it was opened, its place in the scene.</summary>
	static (int, int, int) Rank(GameObject panel, List<GameObject> order)
	{
		return (panel.GetComponent<UIPanel>().depth, Engine.ShownOrder(panel), order.IndexOf(panel));
	}

	static bool IsInside(Transform t, Transform dialog)
	{
		for (; t != null; t = t.parent) {
			if (t == dialog) {
				return true;
			}
		}
		return false;
	}

	/// <summary>Every active object's component of the named type, in scene order.</summary>
	public static List<Component> FindActive(string componentName)
	{
		List<Component> found = new List<Component>();
		foreach (GameObject go in Engine.SceneObjects.ToList()) {
			if (go == null || !go.activeInHierarchy) {
				continue;
			}
			foreach (Component c in go.GetComponents<Component>()) {
				if (c != null && IsNamed(c.GetType(), componentName)) {
					found.Add(c);
				}
			}
		}
		return found;
	}

	static bool IsNamed(Type type, string name)
	{
		for (; type != null; type = type.BaseType) {
			if (type.Name == name) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// screen: where the player stands on the map, every open panel (a dialog, the battle, the
	/// charm bar), then every active label, with its object's path and its text.
	/// </summary>
	static void Screen(TextWriter output)
	{
		if (MapControl.Instance != null && MapControl.Instance._player != null && MapControl.Instance._player.gameObject.activeInHierarchy) {
			// Where the map's picture shows the player: the map's index (-100 the village) and the tile.
			object index = typeof(MapControl).GetField("_cur_map_index", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MapControl.Instance);
			Vector2 tile = MapControl.Instance.GetPlayerPos();
			output.WriteLine("player: map " + index + ", tile (" + tile.x + ", " + tile.y + ")");
		}
		foreach (Component c in FindActive("UIPanel")) {
			output.WriteLine(PathOf(c.transform) + " [open]");
		}
		foreach (Component c in FindActive("UILabel")) {
			UILabel label = (UILabel)c;
			if (!string.IsNullOrEmpty(label.text)) {
				output.WriteLine(PathOf(label.transform) + ": " + label.text);
			}
		}
	}

	public static string PathOf(Transform t)
	{
		string path = t.name;
		while (t.parent != null) {
			t = t.parent;
			path = t.name + "/" + path;
		}
		return path;
	}
}
