// Plain stand-in for part of UnityEngine, written for this project: Object with Unity's fake null,
// Destroy (deferred to the end of the frame) and Instantiate (deep clone with reference remapping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate first rebuilds the GameObject tree while filling one map from each source object
	/// to its copy, then copies the serialized fields of each non-Transform component through that
	/// map so that references into the tree land on the copies, and only then registers the copies
	/// with the engine.
	/// </summary>
	public class Object
	{
		internal bool _destroyed;
		internal string _name = "";

		public virtual string name {
			get { return _name; }
			set { _name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a._destroyed;
			bool bn = (object)b == null || b._destroyed;
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return (object)o != null && !o._destroyed;
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return _destroyed;
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null)
				return;
			Engine.Schedule(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent);
		}
	}

	// Instantiate: copies the tree, then what Unity would serialize (public and [SerializeField]
	// fields), pointing references into the copied tree at their copies.
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			// Only GameObjects and components can be instantiated in this stub; Unity's
			// Instantiate also clones other Objects, such as materials and ScriptableObjects.
			if (srcGo == null && srcComp == null)
				throw new NotSupportedException("Instantiate of " + original.GetType().Name);
			if (srcComp != null)
				srcGo = srcComp.gameObject;

			var map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(srcGo, map);
			root._name = srcGo._name + "(Clone)";
			foreach (var pair in map) {
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform))
					CopyFields(from, (Component)pair.Value, map);
			}
			if (parent != null)
				root.transform.SetParentInternal(parent, false);
			Live(root);
			return srcComp != null ? map[srcComp] : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src._name, true);
			go._activeSelf = src._activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			Transform srcTransform = src.transform;
			foreach (Component c in src._components) {
				Component copy;
				if (c is Transform) {
					copy = c.GetType() == typeof(Transform) ? go.transform : go.ReplaceTransform(c.GetType());
				} else {
					copy = go.Construct(c.GetType());
					go._components.Add(copy);
					Behaviour b = c as Behaviour;
					if (b != null)
						((Behaviour)copy)._enabled = b._enabled;
				}
				map[c] = copy;
			}
			go.transform._localPosition = srcTransform._localPosition;
			go.transform._localScale = srcTransform._localScale;
			foreach (Transform child in srcTransform._children) {
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform._parent = go.transform;
				go.transform._children.Add(childCopy.transform);
			}
			return go;
		}

		// Registers the copies in the scene: Awake/OnEnable on active ones, Start queued, preorder.
		static void Live(GameObject go)
		{
			Engine.Register(go);
			foreach (Component c in go._components) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
					Engine.Register(mb);
			}
			if (go.activeInHierarchy) {
				foreach (Component c in go._components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb._destroyed)
						Engine.Activate(mb);
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
				Live(child.gameObject);
		}

		static readonly Dictionary<Type, List<FieldInfo>> _fields = new Dictionary<Type, List<FieldInfo>>();

		static List<FieldInfo> Fields(Type t)
		{
			List<FieldInfo> list;
			if (_fields.TryGetValue(t, out list))
				return list;
			list = new List<FieldInfo>();
			for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(object); k = k.BaseType) {
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
						list.Add(f);
				}
			}
			_fields[t] = list;
			return list;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType())) {
				object v;
				if (Copy(f.FieldType, f.GetValue(from), map, out v))
					f.SetValue(to, v);
			}
		}

		// Gives the copy of one value as Unity's serializer would; false for types it does not keep.
		static bool Copy(Type type, object value, Dictionary<Object, Object> map, out object result)
		{
			result = value;
			// Every value type is copied as it is, including structs without [Serializable] and
			// any references they hold to objects of the copied tree, which keep pointing at the
			// originals; Unity skips structs it cannot serialize and remaps references inside
			// those it can.
			if (type.IsValueType || type == typeof(string))
				return true;
			if (typeof(Object).IsAssignableFrom(type)) {
				Object o = value as Object;
				Object mapped;
				if ((object)o != null && map.TryGetValue(o, out mapped))
					result = mapped;
				return true;
			}
			if (value == null)
				return Serializable(type);
			if (type.IsArray) {
				Type et = type.GetElementType();
				if (type.GetArrayRank() != 1 || !Serializable(et))
					return false;
				Array src = (Array)value;
				Array dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++) {
					object e;
					Copy(et, src.GetValue(i), map, out e);
					dst.SetValue(e, i);
				}
				result = dst;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				Type et = type.GetGenericArguments()[0];
				if (!Serializable(et))
					return false;
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(type);
				foreach (object item in src) {
					object e;
					Copy(et, item, map, out e);
					dst.Add(e);
				}
				result = dst;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)) {
				object copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, map);
				result = copy;
				return true;
			}
			return false;
		}

		static bool Serializable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			// This accepts nested arrays and lists such as int[][], which Unity's serializer does
			// not keep.
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}
	}
}
