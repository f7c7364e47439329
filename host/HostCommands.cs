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
		case "wait":
			Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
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
		case "quit":
			return false;
		default:
			output.WriteLine("unknown command: " + parts[0]);
			break;
		}
		return !Engine.QuitRequested;
	}

	/// <summary>tap Component[#n].Method [arg]: the n-th active object carrying the component.</summary>
	static void Tap(string target, TextWriter output)
	{
		string[] parts = target.Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1] : null;
		int dot = parts[0].LastIndexOf('.');
		string componentName = parts[0].Substring(0, dot);
		string methodName = parts[0].Substring(dot + 1);
		int index = 0;
		int hash = componentName.IndexOf('#');
		if (hash >= 0) {
			index = int.Parse(componentName.Substring(hash + 1));
			componentName = componentName.Substring(0, hash);
		}
		List<Component> found = FindActive(componentName);
		if (index >= found.Count) {
			output.WriteLine("no active " + componentName + " #" + index);
			return;
		}
		Component component = found[index];
		GameObject blocker = Blocker(component);
		if (blocker != null) {
			output.WriteLine("blocked by " + PathOf(blocker.transform));
			return;
		}
		MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1));
		if (method == null) {
			output.WriteLine("no method " + methodName + " on " + componentName);
			return;
		}
		object[] values = arg == null ? new object[0] : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
		object result;
		try {
			result = method.Invoke(component, values);
		} catch (TargetInvocationException e) {
			// A handler's exception is logged, as the engine logs it, and the session goes on.
			output.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
			return;
		}
		if (result is IEnumerator && component is MonoBehaviour) {
			((MonoBehaviour)component).StartCoroutine((IEnumerator)result);
		} else if (method.ReturnType != typeof(void)) {
			output.WriteLine("= " + result);
		}
	}

	/// <summary>
	/// The topmost modal dialog (the last open panel with a full-screen collider) takes every tap
	/// while it is open: only its own widgets and the handlers of the component that owns it are
	/// reached.
	/// </summary>
	static GameObject Blocker(Component component)
	{
		GameObject dialog = null;
		foreach (Component c in FindActive("BoxCollider")) {
			if (c.GetComponent<UIPanel>() != null) {
				dialog = c.gameObject;
			}
		}
		if (dialog == null || IsInside(component.transform, dialog.transform)) {
			return null;
		}
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
			if (field.FieldType == typeof(GameObject) && (GameObject)field.GetValue(component) == dialog) {
				return null;
			}
		}
		return dialog;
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

	static object Convert(string arg, Type type)
	{
		if (type == typeof(GameObject)) {
			return Engine.SceneObjects.FirstOrDefault(go => go != null && go.name == arg);
		}
		if (type.IsEnum) {
			return Enum.Parse(type, arg);
		}
		return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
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
	/// screen: every open panel (a dialog, the battle, the charm bar), then every active label,
	/// with its object's path and its text.
	/// </summary>
	static void Screen(TextWriter output)
	{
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
