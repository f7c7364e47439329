// Plain stand-in for part of UnityEngine, written for this project: Resources as a registry that
// the host fills (no assets exist here).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _items = new Dictionary<string, Object>();

		public static void Register(string path, Object obj)
		{
			_items[path] = obj;
		}

		internal static void Clear()
		{
			_items.Clear();
		}

		public static Object Load(string path)
		{
			Object obj;
			return _items.TryGetValue(path, out obj) ? obj : null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}
	}
}
