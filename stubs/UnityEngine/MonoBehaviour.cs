// Plain stand-in for part of UnityEngine, written for this project: MonoBehaviour (coroutines,
// Invoke by name, print).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal int _createdFrame;
		internal bool _awoken;
		internal bool _started;

		// Runs at once up to the first yield; refused (null) when the object is inactive.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (_destroyed || gameObject._isPrefab || !gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Engine._coroutines.Add(c);
			c.Advance();
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		// Looks the IEnumerator method up by name (private too), with no parameter or one.
		public Coroutine StartCoroutine(string methodName, object value)
		{
			for (System.Type k = GetType(); k != null && k != typeof(MonoBehaviour); k = k.BaseType) {
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
						continue;
					int n = m.GetParameters().Length;
					if (n > 1 || (n == 0 && value != null))
						continue;
					IEnumerator routine = (IEnumerator)Engine.Invoke(m, this, n == 0 ? null : new[] { value });
					return routine == null ? null : StartCoroutine(routine);
				}
			}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		// Calls the method after time seconds (scaled), never at once.
		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
