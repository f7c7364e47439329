// Plain stand-in for part of UnityEngine, written for this project: Component and Behaviour.

namespace UnityEngine
{
	public class Component : Object
	{
		readonly GameObject _gameObject;

		public Component()
		{
			_gameObject = Engine._constructing;
		}

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }

		public override string name {
			get { return _gameObject.name; }
			set { _gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return _gameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return _gameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		// For a MonoBehaviour on an active object, switching fires OnEnable/OnDisable.
		public bool enabled {
			get { return _enabled; }
			set {
				if (value == _enabled)
					return;
				MonoBehaviour mb = this as MonoBehaviour;
				bool live = mb != null && !_destroyed && gameObject != null && !gameObject._isPrefab && gameObject.activeInHierarchy && mb._awoken;
				if (live && !value)
					Engine.Call(mb, "OnDisable");
				_enabled = value;
				if (live && value)
					Engine.Call(mb, "OnEnable");
			}
		}
	}
}
