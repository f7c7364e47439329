// Plain stand-in for part of UnityEngine, written for this project: the player loop on simulated
// time (Start, Update, coroutines, Invoke, deferred Destroy and level loads) and the harness API.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each Step moves the clock on by exactly this amount times Time.timeScale, whereas
		/// Unity's Time.deltaTime follows the real time that each frame took.
		/// </summary>
		public static float FrameTime = 0.02f;
		public static Action<string> Log = s => Console.WriteLine(s);

		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		public static string CurrentScene { get; private set; }
		public static bool QuitRequested { get; internal set; }

		internal static int _frame;
		internal static double _time;
		[ThreadStatic] internal static GameObject _constructing;

		internal static readonly List<GameObject> _all = new List<GameObject>();
		static readonly List<GameObject> _scene = new List<GameObject>();
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
		static readonly List<DestroyEntry> _destroys = new List<DestroyEntry>();
		static string _pendingLevel;
		static AsyncOperation _pendingAsync;

		class InvokeEntry { public MonoBehaviour Target; public string Method; public double Due; }
		class DestroyEntry { public Object Target; public double Due; }

		public static IList<GameObject> SceneObjects { get { return _scene.AsReadOnly(); } }

		internal static int _shown;

		/// <summary>When the object was last switched on (SetActive(true)), in the order of those calls; 0 if never.</summary>
		public static int ShownOrder(GameObject go)
		{
			return go._shownOrder;
		}

		public static void RegisterScene(string name, Action build)
		{
			_scenes[name] = build;
		}

		public static void LoadScene(string name)
		{
			Action build;
			if (!_scenes.TryGetValue(name, out build))
				throw new ArgumentException("no scene registered under " + name);
			// Every root object is destroyed here, whereas Unity keeps objects marked with
			// DontDestroyOnLoad across a scene load.
			foreach (GameObject go in _scene.ToArray()) {
				if (go.transform._parent == null)
					DestroyNow(go);
			}
			_coroutines.Clear();
			_invokes.Clear();
			_destroys.Clear();
			_pendingStart.Clear();
			CurrentScene = name;
			build();
		}

		public static void Step()
		{
			_frame++;
			Input.BeginFrame();
			Time.deltaTime = FrameTime * Time.timeScale;
			_time += Time.deltaTime;
			Time.time = (float)_time;

			foreach (MonoBehaviour mb in _pendingStart.ToArray()) {
				if (mb._destroyed) { _pendingStart.Remove(mb); continue; }
				if (mb._createdFrame >= _frame || !mb._awoken || !mb.enabled || !mb.gameObject.activeInHierarchy)
					continue;
				_pendingStart.Remove(mb);
				mb._started = true;
				object r = Call(mb, "Start");
				if (r is System.Collections.IEnumerator)
					mb.StartCoroutine((System.Collections.IEnumerator)r);
			}

			// FixedUpdate runs exactly once per Step, just before Update, and LateUpdate is never
			// sent, whereas Unity runs FixedUpdate zero or more times per frame on its fixed
			// timestep and calls LateUpdate after Update.
			foreach (string message in new[] { "FixedUpdate", "Update" }) {
				foreach (MonoBehaviour mb in _behaviours.ToArray()) {
					if (!mb._destroyed && mb._started && mb.enabled && mb.gameObject.activeInHierarchy)
						Call(mb, message);
				}
			}

			ResumeCoroutines();

			foreach (InvokeEntry e in _invokes.ToArray()) {
				if (_time + 1e-5 < e.Due)
					continue;
				_invokes.Remove(e);
				if (e.Target._destroyed)
					continue;
				if (FindMethod(e.Target.GetType(), e.Method) == null)
					Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
				else
					Call(e.Target, e.Method);
			}

			foreach (Coroutine c in _coroutines.ToArray()) {
				if (!c._done && c._waiting is WaitForEndOfFrame && CheckOwner(c))
					c.Advance();
			}
			_coroutines.RemoveAll(c => c._done);

			foreach (DestroyEntry e in _destroys.ToArray()) {
				if (_time + 1e-5 < e.Due)
					continue;
				_destroys.Remove(e);
				DestroyNow(e.Target);
			}

			if (_pendingLevel != null) {
				string level = _pendingLevel;
				AsyncOperation op = _pendingAsync;
				_pendingLevel = null;
				_pendingAsync = null;
				if (_scenes.ContainsKey(level))
					LoadScene(level);
				else
					Debug.LogError("Level '" + level + "' couldn't be loaded: no scene registered");
				if (op != null)
					op.isDone = true;
			}
			_behaviours.RemoveAll(b => b._destroyed);
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < n; i++)
				Step();
		}

		// The left mouse button held at a screen point from the next frame on, until released.
		public static void HoldMouse(Vector3 position)
		{
			Input.HoldMouse(true, position);
		}

		public static void ReleaseMouse()
		{
			Input.HoldMouse(false, Input.mousePosition);
		}

		public static void Reset()
		{
			// The scene goes as a scene load takes it (OnDisable runs), then every object is dropped.
			foreach (GameObject go in _scene.ToArray()) {
				if (go.transform._parent == null)
					DestroyNow(go);
			}
			foreach (GameObject go in _all) {
				go._destroyed = true;
				foreach (Component c in go._components)
					c._destroyed = true;
			}
			_all.Clear();
			_scene.Clear();
			_behaviours.Clear();
			_pendingStart.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_destroys.Clear();
			_pendingLevel = null;
			_pendingAsync = null;
			CurrentScene = null;
			QuitRequested = false;
			_frame = 0;
			_time = 0;
			Time.time = 0;
			Time.deltaTime = 0;
			Time.timeScale = 1f;
			Resources.Clear();
			Input.Clear();
			Random.Reseed();
		}

		public static void MakePrefab(GameObject go)
		{
			go._isPrefab = true;
			_scene.Remove(go);
			foreach (Component c in go._components) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) {
					_behaviours.Remove(mb);
					_pendingStart.Remove(mb);
					_coroutines.RemoveAll(r => (object)r._owner == mb);
				}
			}
			foreach (Transform child in go.transform._children)
				MakePrefab(child.gameObject);
		}

		public static void PressKey(KeyCode k)
		{
			Input.Press(k);
		}

		public static void ReloadPrefs()
		{
			PlayerPrefs.Forget();
		}

		// ---- object registry and lifecycle, used by GameObject, Component, MonoBehaviour ----

		internal static void Register(GameObject go)
		{
			_all.Add(go);
			_scene.Add(go);
		}

		internal static void Register(MonoBehaviour mb)
		{
			mb._createdFrame = _frame;
			_behaviours.Add(mb);
			_pendingStart.Add(mb);
		}

		// The GameObject's place in the hierarchy changed from inactive to active or back.
		internal static void Propagate(GameObject go, bool active)
		{
			if (go._isPrefab)
				return;
			foreach (Component c in go._components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb._destroyed)
					continue;
				if (active)
					Activate(mb);
				else
					Deactivate(mb);
			}
			foreach (Transform child in go.transform._children.ToArray()) {
				if (child.gameObject._activeSelf)
					Propagate(child.gameObject, active);
			}
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (!mb._awoken) {
				mb._awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb._destroyed)
				Call(mb, "OnEnable");
		}

		internal static void Deactivate(MonoBehaviour mb)
		{
			if (mb._awoken && mb.enabled)
				Call(mb, "OnDisable");
			StopCoroutines(mb);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in _coroutines) {
				if ((object)c._owner == mb)
					c._done = true;
			}
		}

		internal static void Schedule(Object obj, float delay)
		{
			_destroys.Add(new DestroyEntry { Target = obj, Due = _time + delay });
		}

		/// <summary>
		/// No OnDestroy message is sent to the MonoBehaviours removed here, whereas Unity calls
		/// OnDestroy on each destroyed script whose object had been active.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			GameObject go = obj as GameObject;
			if (go != null) {
				if (go.activeInHierarchy)
					Propagate(go, false);
				Transform p = go.transform._parent;
				if (p != null)
					p._children.Remove(go.transform);
				go.transform._parent = null;
				MarkDestroyed(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null) {
				// A Transform is kept without any message here, whereas Unity also keeps it but
				// logs an error saying the Transform component can't be destroyed.
				if (comp is Transform)
					return;
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null && comp.gameObject.activeInHierarchy)
					Deactivate(mb);
				comp.gameObject._components.Remove(comp);
				MarkDestroyed(comp);
				return;
			}
			obj._destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			go._destroyed = true;
			_scene.Remove(go);
			_all.Remove(go);
			foreach (Component c in go._components)
				MarkDestroyed(c);
			foreach (Transform child in go.transform._children)
				MarkDestroyed(child.gameObject);
		}

		static void MarkDestroyed(Component c)
		{
			c._destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
				return;
			_pendingStart.Remove(mb);
			_invokes.RemoveAll(e => (object)e.Target == mb);
			StopCoroutines(mb);
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay)
		{
			_invokes.Add(new InvokeEntry { Target = mb, Method = method, Due = _time + delay });
		}

		internal static void RequestLevel(string name, AsyncOperation op)
		{
			_pendingLevel = name;
			_pendingAsync = op;
		}

		// ---- coroutines ----

		internal static bool CheckOwner(Coroutine c)
		{
			if (c._owner._destroyed || !c._owner.gameObject.activeInHierarchy) {
				c._done = true;
				return false;
			}
			return true;
		}

		static bool Ready(Coroutine c)
		{
			object w = c._waiting;
			if (w == null)
				return true;
			if (w is WaitForSeconds)
				return _time + 1e-5 >= c._until;
			if (w is WaitForEndOfFrame)
				return false;
			if (w is Coroutine)
				return ((Coroutine)w)._done;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			if (w is WWW)
				return ((WWW)w).isDone;
			return true;
		}

		static void ResumeCoroutines()
		{
			bool progress = true;
			while (progress) {
				progress = false;
				foreach (Coroutine c in _coroutines.ToArray()) {
					if (c._done || c._lastFrame >= _frame || !CheckOwner(c) || !Ready(c))
						continue;
					c.Advance();
					progress = true;
				}
			}
			_coroutines.RemoveAll(c => c._done);
		}

		// ---- reflection calls (Unity messages) ----

		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type t, string name)
		{
			MethodInfo m;
			if (_methods.TryGetValue((t, name), out m))
				return m;
			for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType) {
				m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, Type.EmptyTypes, null);
				if (m != null)
					break;
			}
			_methods[(t, name)] = m;
			return m;
		}

		// Calls a parameterless method by name; an exception is logged as Unity does, and the loop goes on.
		internal static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null)
				return null;
			return Invoke(m, mb, null);
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException);
				return null;
			} catch (ArgumentException e) {
				LogException(e);
				return null;
			}
		}

		internal static void LogException(Exception e)
		{
			Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
