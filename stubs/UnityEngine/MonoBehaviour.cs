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

		// Looks the IEnumerator method up by name (private too), with one parameter or none (the
		// value, an inspector string that may be empty, is then not passed).
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo found = null;
			for (System.Type k = GetType(); k != null && k != typeof(MonoBehaviour); k = k.BaseType) {
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
						continue;
					int n = m.GetParameters().Length;
					if ((n == 1 && (found == null || found.GetParameters().Length == 0)) || (n == 0 && found == null))
						found = m;
				}
			}
			if (found == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			bool takesValue = found.GetParameters().Length == 1;
			IEnumerator routine = (IEnumerator)Engine.Invoke(found, this, takesValue ? new[] { value } : null);
			return routine == null ? null : StartCoroutine(routine);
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
