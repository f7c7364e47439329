// Plain stand-in for part of UnityEngine, written for this project: Input, whose state the harness
// sets (Engine.PressKey, Engine.HoldMouse/ReleaseMouse): keys and the left mouse button.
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
		static bool _mouseHeld, _mouseWasHeld, _mouseDown;
		static Vector3 _mousePosition;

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
			// The button is down in the first frame it is held.
			_mouseDown = _mouseHeld && !_mouseWasHeld;
			_mouseWasHeld = _mouseHeld;
		}

		internal static void HoldMouse(bool held, Vector3 position)
		{
			_mouseHeld = held;
			_mousePosition = position;
		}

		internal static void Clear()
		{
			_pressed.Clear();
			_down.Clear();
			_mouseHeld = _mouseWasHeld = _mouseDown = false;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _down.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && _mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && _mouseDown;
		}

		public static Vector3 mousePosition { get { return _mousePosition; } }
	}
}
