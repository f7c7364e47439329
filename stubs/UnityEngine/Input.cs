// Plain stand-in for part of UnityEngine, written for this project: Input, whose state the harness
// sets (Engine.PressKey); no mouse here.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

		internal static void Press(KeyCode k)
		{
			_pressed.Add(k);
		}

		// Keys pressed since the last frame are down during this one.
		internal static void BeginFrame()
		{
			_down.Clear();
			_down.UnionWith(_pressed);
			_pressed.Clear();
		}

		internal static void Clear()
		{
			_pressed.Clear();
			_down.Clear();
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _down.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return false;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static Vector3 mousePosition { get { return Vector3.zero; } }
	}
}
