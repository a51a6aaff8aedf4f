// Stand-in for the Unity engine (UnityEngine): Object (a destroyed object equals null, Destroy,
// Instantiate with a deep copy of the hierarchy, DontDestroyOnLoad, FindObjectOfType), Component, Behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		internal static bool Alive(Object o) { return (object)o != null && !o.m_Destroyed; }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }

		// Keeps the object's root (the whole hierarchy it belongs to) across scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component c)
				go = c.m_GameObject;
			if (!Alive(go))
				return;
			go.m_Transform.root.m_GameObject.m_DontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) { return Engine.FindObjectOfType(type); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (!Alive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			Component comp = original as Component;
			if ((object)src == null && (object)comp == null)
			{
				// MemberwiseClone is shallow, so reference fields of the clone share the
				// original's objects, while Unity's Instantiate gives such an object its own copy
				// of its serialized data.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_Name = original.name + "(Clone)";
				return copy;
			}
			if ((object)src == null)
				src = comp.m_GameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			Engine.s_Suspend++;
			try
			{
				root = CloneTree(src, null, map);
				root.name = src.name + "(Clone)";
				foreach (var pair in map)
					if (pair.Key is Component from && !(from is Transform))
						CopyFields(from, (Component)pair.Value, map);
				root.m_Transform.position = position;
				root.m_Transform.rotation = rotation;
			}
			finally { Engine.s_Suspend--; }
			if (root.IsActive)
				Engine.ActivateTree(root);
			return (object)comp == null ? root : (Object)map[comp];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name);
			if (parent != null)
				dst.m_Transform.SetParent(parent, false);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.m_Layer = src.m_Layer;
			Transform st = src.m_Transform, dt = dst.m_Transform;
			dt.m_LocalPosition = st.m_LocalPosition;
			dt.m_LocalRotation = st.m_LocalRotation;
			dt.m_LocalScale = st.m_LocalScale;
			map[src] = dst;
			map[st] = dt;
			foreach (Component c in src.m_Components.ToArray())
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				Component copy = Engine.AddComponent(dst, c.GetType());
				if ((object)copy != null)
					map[c] = copy;
			}
			foreach (Transform child in st.m_Children.ToArray())
				CloneTree(child.m_GameObject, dt, map);
			return dst;
		}

		// Copies the field values of a component as Unity's serialization would: public fields of every
		// script, and all fields of the stand-ins' own types (their private fields stand for Unity's
		// serialized backing fields). References into the copied hierarchy point at the copies.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour fb)
				((Behaviour)to).m_Enabled = fb.m_Enabled;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool stub = IsStandIn(t.Assembly);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Non-public fields of project scripts are skipped, so a private field marked
					// SerializeField keeps the clone's initial value, whereas Unity copies it.
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !stub) || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					object value;
					if (TryCopy(f.GetValue(from), map, stub, out value))
						f.SetValue(to, value);
				}
			}
		}

		static bool IsStandIn(Assembly a)
		{
			string n = a.GetName().Name;
			return a == typeof(Object).Assembly || n == "NGUI" || n == "Plugins";
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			Object mapped;
			return (object)o != null && map.TryGetValue(o, out mapped) ? mapped : v;
		}

		static bool TryCopy(object v, Dictionary<Object, Object> map, bool stub, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType)
				return true;
			if (v is Object)
			{
				result = Remap(v, map);
				return true;
			}
			Type t = v.GetType();
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				// Elements are only remapped, not cloned: an array or list of serializable class
				// instances ends up sharing those instances with the original, while Unity gives
				// the clone its own copies.
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(Remap(a.GetValue(i), map), i);
				result = copy;
				return true;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || (stub && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))))
			{
				object copy = Activator.CreateInstance(t);
				if (v is IDictionary d)
					foreach (DictionaryEntry e in d)
						((IDictionary)copy).Add(e.Key, Remap(e.Value, map));
				else
					foreach (object e in (IList)v)
						((IList)copy).Add(Remap(e, map));
				result = copy;
				return true;
			}
			// Plain [Serializable] classes of the project are copied member by member; other objects
			// (not serialized by Unity) keep the copy's own initial value.
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System"))
			{
				// This clone is shallow, so serializable objects nested inside it stay shared with
				// the original, unlike Unity's copy.
				result = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
				return true;
			}
			return false;
		}

		public static implicit operator bool(Object exists) { return Alive(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null, yNull = (object)y == null;
			if (xNull && yNull)
				return true;
			if (yNull)
				return x.m_Destroyed;
			if (xNull)
				return y.m_Destroyed;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public Component() { m_GameObject = GameObject.s_Adding; }

		internal override string GetName() { return (object)m_GameObject != null ? m_GameObject.name : base.GetName(); }

		internal override void SetName(string value)
		{
			if ((object)m_GameObject != null)
				m_GameObject.name = value;
			else
				base.SetName(value);
		}

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return (object)m_GameObject != null ? m_GameObject.m_Transform : null; } }

		public T GetComponent<T>() { return (object)m_GameObject != null ? m_GameObject.GetComponent<T>() : default(T); }

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			if ((object)m_GameObject == null)
				return;
			if (!Engine.Broadcast(m_GameObject, methodName) && options != SendMessageOptions.DontRequireReceiver)
				Debug.LogErrorInternal("BroadcastMessage " + methodName + " has no receiver!");
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { Engine.SetEnabled(this, value); }
		}
	}
}
