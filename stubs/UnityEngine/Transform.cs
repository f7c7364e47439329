// Plain stand-in for part of UnityEngine, written for this project: Transform hierarchy (sibling
// order, lookup by name, enumeration) with positions made of translation and scale only.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Vector3 _localScale = Vector3.one;

		public Vector3 localPosition {
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Vector3 localScale {
			get { return _localScale; }
			set { _localScale = value; }
		}

		Vector3 lossyScale {
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 position {
			get {
				if (_parent == null)
					return _localPosition;
				return _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition);
			}
			set {
				if (_parent == null) {
					_localPosition = value;
					return;
				}
				Vector3 s = _parent.lossyScale;
				Vector3 d = value - _parent.position;
				_localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		// Setting parent keeps the world position, as in Unity.
		public Transform parent {
			get { return _parent; }
			set { SetParentInternal(value, true); }
		}

		internal void SetParentInternal(Transform p, bool worldPositionStays)
		{
			if (p == _parent)
				return;
			Vector3 world = position;
			bool before = gameObject.activeInHierarchy;
			if (_parent != null)
				_parent._children.Remove(this);
			_parent = p;
			if (p != null)
				p._children.Add(this);
			if (worldPositionStays)
				position = world;
			if (gameObject.activeInHierarchy != before)
				Engine.Propagate(gameObject, !before);
		}

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		// A direct child by name, or a path of names separated by '/'.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t._children) {
					if (c.name == part) {
						next = c;
						break;
					}
				}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		// No rotation is kept: looking at a point changes nothing.
		public void LookAt(Vector3 worldPosition)
		{
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < _children.Count; i++)
				yield return _children[i];
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}
}
