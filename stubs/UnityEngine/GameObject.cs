// Stand-in for the Unity engine (UnityEngine): GameObject, with active state, layer, components,
// GameObject.Find (by name or by "a/b" path, active objects only) and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[ThreadStatic] internal static GameObject s_Adding;

		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal int m_Layer;
		internal bool m_Template;     // a Resources template (prefab asset): not in the scene, no lifecycle
		internal bool m_DontDestroy;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_Template = Engine.s_BuildingTemplate > 0;
			GameObject prev = s_Adding;
			s_Adding = this;
			try { m_Transform = new Transform(); }
			finally { s_Adding = prev; }
			m_Components.Add(m_Transform);
			if (!m_Template)
				Engine.s_Roots.Add(this);
		}

		// In the scene (not destroyed, not a Resources template).
		internal bool IsLive { get { return !m_Destroyed && !m_Transform.root.m_GameObject.m_Template; } }

		/// <summary>
		/// This is internal here, so scripts cannot read it, unlike Unity, where activeInHierarchy
		/// and activeSelf are public properties of GameObject.
		/// </summary>
		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
				return true;
			}
		}

		// Live and active in the hierarchy: its scripts run.
		internal bool IsActive { get { return IsLive && activeInHierarchy; } }

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return m_Transform; } }

		public int layer
		{
			get { return m_Layer; }
			set
			{
				if (value < 0 || value > 31)
					Debug.LogErrorInternal("A game object can only be in one layer. The layer needs to be in the range [0...31]");
				else
					m_Layer = value;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			bool was = IsActive;
			m_ActiveSelf = value;
			if (was != IsActive)
				Engine.ActivationChanged(this, !was);
		}

		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T found)
					return found;
			return default(T);
		}

		/// <summary>
		/// This is internal here, so scripts cannot call it, unlike Unity, where GetComponent(Type)
		/// is a public method of GameObject.
		/// </summary>
		internal Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		// Components of active objects only, as Unity's default (includeInactive false); disabled
		// components count.
		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			CollectInChildren(this, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, List<T> list)
		{
			if (!go.m_ActiveSelf || go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components)
				if (!c.m_Destroyed && c is T found)
					list.Add(found);
			foreach (Transform child in go.m_Transform.m_Children)
				CollectInChildren(child.m_GameObject, list);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.SendMessage(this, methodName, value) && options != SendMessageOptions.DontRequireReceiver)
				Debug.LogErrorInternal("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject root in Engine.s_Roots.ToArray())
				{
					GameObject found = FindActive(root, name);
					if ((object)found != null)
						return found;
				}
				return null;
			}
			bool fromRoot = name[0] == '/';
			string[] parts = name.Trim('/').Split('/');
			string rest = string.Join("/", parts, 1, parts.Length - 1);
			var starts = new List<GameObject>();
			foreach (GameObject root in Engine.s_Roots.ToArray())
				if (fromRoot)
				{
					if (!root.m_Destroyed && root.name == parts[0])
						starts.Add(root);
				}
				else
					CollectNamed(root, parts[0], starts);
			foreach (GameObject start in starts)
			{
				Transform t = parts.Length == 1 ? start.m_Transform : start.m_Transform.Find(rest);
				if (t != null && t.m_GameObject.IsActive)
					return t.m_GameObject;
			}
			return null;
		}

		static GameObject FindActive(GameObject go, string name)
		{
			if (!go.m_ActiveSelf || go.m_Destroyed)
				return null;
			if (go.name == name)
				return go;
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				GameObject found = FindActive(child.m_GameObject, name);
				if ((object)found != null)
					return found;
			}
			return null;
		}

		static void CollectNamed(GameObject go, string name, List<GameObject> list)
		{
			if (!go.m_ActiveSelf || go.m_Destroyed)
				return;
			if (go.name == name)
				list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
				CollectNamed(child.m_GameObject, name, list);
		}
	}
}
