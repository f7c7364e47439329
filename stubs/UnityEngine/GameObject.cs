// Plain stand-in for part of UnityEngine, written for this project: GameObject (components,
// activation with OnEnable/OnDisable, component lookup in the hierarchy, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _isPrefab;
		internal int _shownOrder;
		Transform _transform;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
			Engine.Register(this);
		}

		// A GameObject that Instantiate registers itself once the copy is complete.
		internal GameObject(string name, bool unregistered)
		{
			_name = name;
			_transform = (Transform)Construct(typeof(Transform));
			_components.Add(_transform);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy {
			get {
				if (!_activeSelf)
					return false;
				Transform p = _transform._parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (value == _activeSelf)
				return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			if (value)
				_shownOrder = ++Engine._shown;
			if (activeInHierarchy != before)
				Engine.Propagate(this, !before);
		}

		// Runs the component's constructor with gameObject already set, as Unity does.
		internal Component Construct(Type type)
		{
			GameObject saved = Engine._constructing;
			Engine._constructing = this;
			try {
				return (Component)Activator.CreateInstance(type, true);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			} finally {
				Engine._constructing = saved;
			}
		}

		// RectTransform takes the place of the plain Transform, keeping parent, children and values.
		internal Transform ReplaceTransform(Type type)
		{
			Transform old = _transform;
			Transform t = (Transform)Construct(type);
			t._localPosition = old._localPosition;
			t._localScale = old._localScale;
			t._parent = old._parent;
			if (t._parent != null)
				t._parent._children[t._parent._children.IndexOf(old)] = t;
			t._children.AddRange(old._children);
			foreach (Transform c in t._children)
				c._parent = t;
			_components[_components.IndexOf(old)] = t;
			_transform = t;
			old._destroyed = true;
			return t;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (_transform.GetType() == type)
					return _transform;
				return ReplaceTransform(type);
			}
			// Only the attribute's first type is read and added, whereas Unity's RequireComponent
			// can name up to three types and adds each of them.
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(rc.m_Type0) == null)
					AddComponent(rc.m_Type0);
			}
			Component c = Construct(type);
			_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !_isPrefab) {
				Engine.Register(mb);
				if (activeInHierarchy)
					Engine.Activate(mb);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components) {
				if (c is T)
					return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) {
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in _components) {
				if (c is T)
					list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in _transform._children) {
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in _components) {
				if (c is T)
					list.Add((T)(object)c);
			}
			foreach (Transform child in _transform._children)
				child.gameObject.Collect(list, includeInactive);
		}

		// Every MonoBehaviour of an active GameObject gets the call: a method of that name with no
		// parameter or one (private too); a number is converted to the parameter's numeric type.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy) {
				foreach (Component c in _components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb._destroyed)
						continue;
					MethodInfo m;
					object[] args;
					if (!Message(mb.GetType(), methodName, value, out m, out args))
						continue;
					received = true;
					Engine.Invoke(m, mb, args);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		static bool Message(Type type, string name, object value, out MethodInfo method, out object[] args)
		{
			MethodInfo parameterless = null;
			for (Type k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType) {
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) {
						if (parameterless == null)
							parameterless = m;
						continue;
					}
					if (ps.Length != 1)
						continue;
					Type pt = ps[0].ParameterType;
					if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) {
						method = m;
						args = new[] { value };
						return true;
					}
					if (value is IConvertible && (pt.IsPrimitive || pt == typeof(decimal)) && !(value is string)) {
						method = m;
						args = new[] { Convert.ChangeType(value, pt, System.Globalization.CultureInfo.InvariantCulture) };
						return true;
					}
				}
			}
			method = parameterless;
			args = null;
			return parameterless != null;
		}
	}
}
