// Stand-in for the Unity engine (UnityEngine): the host API (scene and prefab descriptions, frames,
// pause, quit, keys) and the engine's core: script lifecycle in Unity's order, messages, Destroy, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class ObjectDescription
	{
		public string name;
		public Type[] scripts;                        // components added in order
		public ObjectDescription[] children;          // optional
		public Dictionary<string, int> arrayLengths;  // optional, key = field name, or "Type.field"
		public Dictionary<string, string> links;      // optional, field name (or "Type.field") -> path of the object it is wired to, from this one ("..", "../x", "x/y"); null leaves it empty (None in the scene file)
		public Dictionary<string, object> values;     // optional, field name (or "Type.field") -> a plain value the scene file sets (e.g. a flag)
		public bool active = true;
		public Vector3 position;                      // optional, the local position (a bone's place in its skeleton)

		public ObjectDescription(string name, params Type[] scripts)
		{
			this.name = name;
			this.scripts = scripts ?? new Type[0];
		}
	}

	public static class Engine
	{
		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly Dictionary<string, ObjectDescription[]> s_Scenes = new Dictionary<string, ObjectDescription[]>();
		internal static readonly Dictionary<string, ObjectDescription> s_Prefabs = new Dictionary<string, ObjectDescription>();
		internal static readonly List<GameObject> s_Templates = new List<GameObject>();
		static readonly HashSet<GameObject> s_Described = new HashSet<GameObject>();
		static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();
		static string s_PendingScene;
		internal static int s_Suspend;            // > 0 while a hierarchy is built: no lifecycle yet
		internal static int s_BuildingTemplate;   // > 0 while a Resources template is built
		internal static int s_FrameCount;
		internal static string s_DataFolder = Path.GetFullPath("rundata");
		internal static string s_ResourcesFolder = Path.GetFullPath("Resources");
		static volatile bool s_QuitRequested;

		public static bool quitRequested { get { return s_QuitRequested; } }

		internal static void RequestQuit() { s_QuitRequested = true; }

		public static void Init(string dataFolder, string resourcesFolder)
		{
			foreach (GameObject go in s_Roots.Concat(s_Templates).ToArray())
				MarkDestroyed(go);
			s_Roots.Clear();
			s_Templates.Clear();
			s_Described.Clear();
			s_Behaviours.Clear();
			s_StartQueue.Clear();
			s_DestroyQueue.Clear();
			s_Scenes.Clear();
			s_Prefabs.Clear();
			s_PendingOps.Clear();
			s_PendingScene = null;
			s_Suspend = 0;
			s_BuildingTemplate = 0;
			s_FrameCount = 0;
			s_QuitRequested = false;
			Coroutine.s_All.Clear();
			s_DataFolder = Path.GetFullPath(dataFolder);
			s_ResourcesFolder = Path.GetFullPath(resourcesFolder);
			Directory.CreateDirectory(s_DataFolder);
			Time.Reset();
			Application.Reset();
			Debug.Reset();
			Random.Reset();
			Shader.Reset();
			Camera.Reset();
			Settings.Reset();
			SystemInfo.Reset();
			PlayerPrefs.Load();
		}

		// The layer names of the project's settings (which are not here): user layers 8.. in order.
		public static void RegisterLayers(params string[] names) { LayerMask.Register(names); }

		public static void RegisterScene(string sceneName, params ObjectDescription[] roots) { s_Scenes[sceneName] = roots ?? new ObjectDescription[0]; }

		public static void RegisterPrefab(string resourcePath, ObjectDescription root) { s_Prefabs[resourcePath] = root; }

		public static void LoadScene(string sceneName) { RequestLoad(sceneName, null); }

		public static IEnumerable<GameObject> RootObjects() { return s_Roots.Where(g => !g.m_Destroyed).ToArray(); }

		public static void Frame(float deltaTime)
		{
			s_FrameCount++;
			FlushDestroys();
			ProcessPendingLoad();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			Time.Advance(deltaTime);
			RunStarts();
			// As Unity's maximum delta time: the fixed steps never lag more than a third of a second.
			if (Time.s_Time - Time.s_FixedTime > 1.0 / 3.0)
				Time.s_FixedTime = Time.s_Time - 1.0 / 3.0;
			if (Time.s_FixedDeltaTime > 0f)
				while (Time.s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time + 1e-6)
				{
					Time.s_FixedTime += Time.s_FixedDeltaTime;
					Time.s_InFixed = true;
					try { RunMessage(i => i.FixedUpdate); }
					finally { Time.s_InFixed = false; }
				}
			RunStarts();
			RunMessage(i => i.Update);
			Coroutine.RunPass(false);
			RunStarts();
			RunMessage(i => i.LateUpdate);
			Coroutine.RunPass(true);
			FlushDestroys();
			ProcessPendingLoad();
			FlushDestroys();
			Input.s_Held.Clear();
		}

		// The key is down (Input.GetKey) for the next frame.
		public static void HoldKey(KeyCode key) { Input.s_Held.Add(key); }

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.IsActive && mb.m_Info.OnApplicationPause != null)
					Call(mb, mb.m_Info.OnApplicationPause, mb.m_Info.OnApplicationPause.GetParameters().Length == 1 ? new object[] { paused } : null);
		}

		public static void Quit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.IsActive && mb.m_Info.OnApplicationQuit != null)
					Call(mb, mb.m_Info.OnApplicationQuit, null);
			PlayerPrefs.Save();
			FlushDestroys();
			foreach (GameObject go in s_Roots.ToArray())
				DestroyNow(go);
			FlushDestroys();
			s_QuitRequested = true;
		}

		// ---- scripts and messages ----

		internal static void LogException(Exception ex)
		{
			while (ex is TargetInvocationException && ex.InnerException != null)
				ex = ex.InnerException;
			Console.Error.WriteLine(ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + ex.StackTrace);
		}

		internal static object Call(MonoBehaviour mb, MethodInfo method, object[] args)
		{
			try
			{
				object result = method.Invoke(mb, args);
				// Here any message that returns an IEnumerator is started as a coroutine,
				// including Awake, OnEnable, Update, LateUpdate and FixedUpdate. Unity runs Start
				// as a coroutine but does not run Awake or Update that way.
				if (result is IEnumerator routine && !mb.m_Destroyed)
					mb.StartCoroutine(routine);
				return result;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
		}

		static void RunMessage(Func<ScriptInfo, MethodInfo> select)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnabledState)
					continue;
				MethodInfo m = select(mb.m_Info);
				if (m != null)
					Call(mb, m, null);
			}
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 100 && s_StartQueue.Count > 0; pass++)
			{
				MonoBehaviour[] queue = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in queue)
					if (!mb.m_Started && !mb.m_Destroyed && mb.m_EnabledState)
					{
						mb.m_Started = true;
						if (mb.m_Info.Start != null)
							Call(mb, mb.m_Info.Start, null);
					}
			}
		}

		internal static bool SendMessage(GameObject go, string methodName, object value)
		{
			if (!go.IsActive)
				return false;
			bool found = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed)
					continue;
				object[] args;
				MethodInfo m = mb.m_Info.FindMessage(methodName, value, out args);
				if (m != null)
				{
					found = true;
					Call(mb, m, args);
				}
			}
			return found;
		}

		internal static bool Broadcast(GameObject go, string methodName)
		{
			if (go.m_Destroyed || !go.IsActive)
				return false;
			bool found = SendMessage(go, methodName, null);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf && Broadcast(child.m_GameObject, methodName))
					found = true;
			return found;
		}

		// ---- components, activation ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform)
				|| type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
			{
				Debug.LogErrorInternal("AddComponent: '" + type + "' is not a component type that can be added");
				return null;
			}
			if (go.m_Destroyed)
				return null;
			Component c;
			GameObject prev = GameObject.s_Adding;
			GameObject.s_Adding = go;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
			finally { GameObject.s_Adding = prev; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				mb.m_Info = ScriptInfo.Get(type);
				if (s_BuildingTemplate == 0)
					s_Behaviours.Add(mb);
				if (s_Suspend == 0 && go.IsActive)
					AwakeAndEnable(mb);
			}
			return c;
		}

		static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				if (mb.m_Info.Awake != null)
					Call(mb, mb.m_Info.Awake, null);
			}
			if (!mb.m_Destroyed && mb.m_Enabled && !mb.m_EnabledState && mb.m_GameObject.IsActive)
			{
				mb.m_EnabledState = true;
				if (!mb.m_Started)
					s_StartQueue.Add(mb);
				if (mb.m_Info.OnEnable != null)
					Call(mb, mb.m_Info.OnEnable, null);
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (s_Suspend > 0)
				return;
			if (nowActive)
				ActivateTree(go);
			else
				DeactivateTree(go);
		}

		// Awake (once) and OnEnable for the scripts of an object that became active in the hierarchy,
		// then for its active children.
		internal static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.IsActive)
					return;
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.m_Destroyed)
					AwakeAndEnable(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (go.IsActive && child.m_GameObject.m_ActiveSelf)
					ActivateTree(child.m_GameObject);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null)
					continue;
				Coroutine.StopAll(mb);
				if (mb.m_EnabledState)
				{
					mb.m_EnabledState = false;
					if (mb.m_Info.OnDisable != null)
						Call(mb, mb.m_Info.OnDisable, null);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf)
					DeactivateTree(child.m_GameObject);
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.m_Enabled == value)
				return;
			b.m_Enabled = value;
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null || s_Suspend > 0 || !mb.m_Awoken || mb.m_Destroyed || !mb.m_GameObject.IsActive)
				return;
			if (value && !mb.m_EnabledState)
			{
				mb.m_EnabledState = true;
				if (!mb.m_Started)
					s_StartQueue.Add(mb);
				if (mb.m_Info.OnEnable != null)
					Call(mb, mb.m_Info.OnEnable, null);
			}
			else if (!value && mb.m_EnabledState)
			{
				mb.m_EnabledState = false;
				if (mb.m_Info.OnDisable != null)
					Call(mb, mb.m_Info.OnDisable, null);
			}
		}

		internal static Object FindObjectOfType(Type type)
		{
			if (type == null)
				return null;
			foreach (GameObject root in s_Roots.ToArray())
			{
				Object found = FindInTree(root, type);
				if ((object)found != null)
					return found;
			}
			return null;
		}

		static Object FindInTree(GameObject go, Type type)
		{
			if (go.m_Destroyed || !go.m_ActiveSelf)
				return null;
			if (type.IsInstanceOfType(go))
				return go;
			foreach (Component c in go.m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			foreach (Transform child in go.m_Transform.m_Children)
			{
				Object found = FindInTree(child.m_GameObject, type);
				if ((object)found != null)
					return found;
			}
			return null;
		}

		// ---- Destroy ----

		// As Unity: the object goes at the end of the frame (or at the start of the next one when
		// destroyed between frames); until then it is still there.
		internal static void Destroy(Object obj)
		{
			if (!Object.Alive(obj))
				return;
			if (obj is Transform)
			{
				Debug.LogErrorInternal("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (!s_DestroyQueue.Contains(obj))
				s_DestroyQueue.Add(obj);
		}

		static void FlushDestroys()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object[] queue = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object obj in queue)
					DestroyNow(obj);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			if (obj is GameObject go)
			{
				if (go.IsActive)
					DeactivateTree(go);
				CallOnDestroy(go);
				Transform t = go.m_Transform;
				if (t.m_Parent != null)
					t.m_Parent.m_Children.Remove(t);
				else
					s_Roots.Remove(go);
				MarkDestroyed(go);
			}
			else if (obj is Component c)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null)
				{
					Coroutine.StopAll(mb);
					if (mb.m_EnabledState)
					{
						mb.m_EnabledState = false;
						if (mb.m_Info.OnDisable != null)
							Call(mb, mb.m_Info.OnDisable, null);
					}
					if (mb.m_Awoken && mb.m_Info.OnDestroy != null)
						Call(mb, mb.m_Info.OnDestroy, null);
				}
				if ((object)c.m_GameObject != null)
					c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else
				obj.m_Destroyed = true;
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.m_Destroyed && mb.m_Awoken && mb.m_Info.OnDestroy != null)
					Call(mb, mb.m_Info.OnDestroy, null);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				CallOnDestroy(child.m_GameObject);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components)
			{
				c.m_Destroyed = true;
				if (c is MonoBehaviour mb)
				{
					mb.m_EnabledState = false;
					Coroutine.StopAll(mb);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children)
				MarkDestroyed(child.m_GameObject);
		}

		// ---- scenes and prefabs ----

		internal static bool RequestLoad(string sceneName, AsyncOperation op)
		{
			if (sceneName == null || !s_Scenes.ContainsKey(sceneName))
			{
				Debug.LogErrorInternal("Level '" + sceneName + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			s_PendingScene = sceneName;
			if (op != null)
				s_PendingOps.Add(op);
			return true;
		}

		static void ProcessPendingLoad()
		{
			if (s_PendingScene == null)
				return;
			string sceneName = s_PendingScene;
			AsyncOperation[] ops = s_PendingOps.ToArray();
			s_PendingScene = null;
			s_PendingOps.Clear();
			FlushDestroys();
			foreach (GameObject go in s_Roots.ToArray())
				if (!go.m_DontDestroy)
					DestroyNow(go);
			FlushDestroys();
			Application.s_LoadedLevelName = sceneName;
			var built = new List<GameObject>();
			s_Suspend++;
			try
			{
				foreach (ObjectDescription d in s_Scenes[sceneName])
					if (d != null)
						built.Add(Build(d, null));
			}
			finally { s_Suspend--; }
			foreach (GameObject go in built)
				if (go.IsActive)
					ActivateTree(go);
			foreach (AsyncOperation op in ops)
				op.Complete();
		}

		// A fresh template of a registered prefab (not in the scene; Instantiate copies it), or null.
		internal static GameObject BuildTemplate(string path)
		{
			ObjectDescription d;
			return s_Prefabs.TryGetValue(path, out d) ? BuildBlankTemplate(path, d) : null;
		}

		internal static GameObject BuildBlankTemplate(string path, ObjectDescription d)
		{
			GameObject go;
			s_BuildingTemplate++;
			s_Suspend++;
			try { go = d != null ? Build(d, null) : new GameObject(); }
			finally
			{
				s_Suspend--;
				s_BuildingTemplate--;
			}
			go.name = path.Substring(path.LastIndexOf('/') + 1);
			s_Templates.Add(go);
			return go;
		}

		static GameObject Build(ObjectDescription d, Transform parent)
		{
			var go = new GameObject(d.name);
			s_Described.Add(go);
			if (parent != null)
				go.m_Transform.SetParent(parent, false);
			go.m_ActiveSelf = d.active;
			go.m_Transform.localPosition = d.position;
			var added = new List<Component>();
			foreach (Type type in d.scripts ?? new Type[0])
				if (type != null && type != typeof(Transform))
				{
					Component c = AddComponent(go, type);
					if ((object)c != null)
						added.Add(c);
				}
			if (d.children != null)
				foreach (ObjectDescription child in d.children)
					if (child != null)
						Build(child, go.m_Transform);
			foreach (Component c in added)
			{
				if (d.values != null)
					foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					{
						object value;
						if (d.values.TryGetValue(c.GetType().Name + "." + f.Name, out value) || d.values.TryGetValue(f.Name, out value))
							f.SetValue(c, value);
					}
				FillFields(c, d.arrayLengths, new List<Type>(), d.links);
			}
			return go;
		}

		// Wires what the scene file would have: each null serialized field (public) of a script whose
		// type is GameObject or a component gets a new blank child named after the field, carrying that
		// component; arrays and lists of such types get the length the description gives, each element
		// filled the same way (children field_0, field_1, ...); a described script's links wire a field to
		// another object of the scene, as the scene file does (e.g. a popup's field to the screen above
		// it); arrays of plain serializable classes with a given length get new elements whose fields
		// are filled the same way (children field_0_member).
		static void FillFields(Component c, Dictionary<string, int> lengths, List<Type> chain, Dictionary<string, string> links = null)
		{
			if (!(c is MonoBehaviour) || chain.Count >= 8)
				return;
			Type type = c.GetType();
			chain.Add(type);
			var created = new List<Component>();
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
					continue;
				Type ft = f.FieldType;
				string path;
				if (links != null && (links.TryGetValue(type.Name + "." + f.Name, out path) || links.TryGetValue(f.Name, out path)))
				{
					Transform target = path != null ? Follow(c.m_GameObject.m_Transform, path) : null;
					if (target != null && f.GetValue(c) == null)
						f.SetValue(c, ft == typeof(GameObject) ? target.m_GameObject : ft == typeof(Transform) ? target : (object)target.m_GameObject.GetComponent(ft));
					continue;
				}
				if (Fillable(ft, chain))
				{
					if (f.GetValue(c) == null)
						f.SetValue(c, MakeChild(c.m_GameObject, f.Name, ft, created));
					continue;
				}
				Type elem = ft.IsArray ? ft.GetElementType()
					: ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				int length = 0;
				bool given = lengths != null && (lengths.TryGetValue(type.Name + "." + f.Name, out length) || lengths.TryGetValue(f.Name, out length));
				if (given && ft.IsArray && elem.IsClass && elem.IsSerializable && !typeof(Object).IsAssignableFrom(elem) && elem.GetConstructor(Type.EmptyTypes) != null)
				{
					Array items = Array.CreateInstance(elem, length);
					for (int i = 0; i < length; i++)
					{
						object item = Activator.CreateInstance(elem);
						foreach (FieldInfo m in elem.GetFields(BindingFlags.Instance | BindingFlags.Public))
							if (Fillable(m.FieldType, chain) && m.GetValue(item) == null)
								m.SetValue(item, MakeChild(c.m_GameObject, f.Name + "_" + i + "_" + m.Name, m.FieldType, created));
						items.SetValue(item, i);
					}
					f.SetValue(c, items);
					continue;
				}
				if (elem == null || !Fillable(elem, chain))
					continue;
				IList old = (IList)f.GetValue(c);
				if (!given)
					length = old != null ? old.Count : 0;
				IList list = ft.IsArray ? Array.CreateInstance(elem, length) : (IList)Activator.CreateInstance(ft);
				for (int i = 0; i < length; i++)
				{
					object value = old != null && i < old.Count ? old[i] : null;
					if (value == null)
						value = MakeChild(c.m_GameObject, f.Name + "_" + i, elem, created);
					if (ft.IsArray)
						list[i] = value;
					else
						list.Add(value);
				}
				f.SetValue(c, list);
			}
			foreach (Component child in created)
				FillFields(child, lengths, chain);
			chain.RemoveAt(chain.Count - 1);
		}

		static bool Fillable(Type t, List<Type> chain)
		{
			if (t == typeof(GameObject) || t == typeof(Transform))
				return true;
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour)
				&& t != typeof(MonoBehaviour) && !chain.Contains(t);
		}

		// An object that the description names after the field, a child or deeper (as a scene file
		// wires any object below the script, e.g. a popup's label inside the popup), is the one
		// wired (it may be inactive, or carry scripts); otherwise a new blank child is made.
		static object MakeChild(GameObject owner, string name, Type type, List<Component> created)
		{
			Transform described = owner.m_Transform.Find(name) ?? FindDescribed(owner.m_Transform, name);
			GameObject child = described != null ? described.gameObject : new GameObject(name);
			if (described == null)
				child.m_Transform.SetParent(owner.m_Transform, false);
			if (type == typeof(GameObject))
				return child;
			if (type == typeof(Transform))
				return child.m_Transform;
			if (described != null)
			{
				Component found = child.GetComponent(type);
				if ((object)found != null)
					return found;
			}
			Component c = AddComponent(child, type);
			if ((object)c != null)
				created.Add(c);
			return c;
		}

		// The object a link's path leads to from t: ".." is the parent, any other part a child by name.
		static Transform Follow(Transform t, string path)
		{
			foreach (string part in path.Split('/'))
			{
				if (t == null)
					break;
				t = part == ".." ? t.m_Parent : t.Find(part);
			}
			return t;
		}

		// The first object below t, nearest first, that a description made with that name.
		static Transform FindDescribed(Transform t, string name)
		{
			var queue = new Queue<Transform>(t.m_Children);
			while (queue.Count > 0)
			{
				Transform next = queue.Dequeue();
				if (next.m_GameObject.name == name && s_Described.Contains(next.m_GameObject))
					return next;
				foreach (Transform c in next.m_Children)
					queue.Enqueue(c);
			}
			return null;
		}
	}

	// The messages of a script type, found by reflection (private methods and base classes included).
	internal sealed class ScriptInfo
	{
		static readonly Dictionary<Type, ScriptInfo> s_Cache = new Dictionary<Type, ScriptInfo>();

		readonly Type m_Type;
		readonly Dictionary<string, MethodInfo[]> m_Messages = new Dictionary<string, MethodInfo[]>();
		internal readonly MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnApplicationPause, OnApplicationQuit;

		ScriptInfo(Type type)
		{
			m_Type = type;
			Awake = Lifecycle("Awake");
			OnEnable = Lifecycle("OnEnable");
			OnDisable = Lifecycle("OnDisable");
			Start = Lifecycle("Start");
			Update = Lifecycle("Update");
			LateUpdate = Lifecycle("LateUpdate");
			FixedUpdate = Lifecycle("FixedUpdate");
			OnDestroy = Lifecycle("OnDestroy");
			OnApplicationQuit = Lifecycle("OnApplicationQuit");
			OnApplicationPause = Candidates("OnApplicationPause").FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(bool))
				?? Lifecycle("OnApplicationPause");
		}

		internal static ScriptInfo Get(Type type)
		{
			ScriptInfo info;
			if (!s_Cache.TryGetValue(type, out info))
				s_Cache[type] = info = new ScriptInfo(type);
			return info;
		}

		MethodInfo Lifecycle(string name) { return Candidates(name).FirstOrDefault(m => m.GetParameters().Length == 0); }

		// Methods of that name with at most one parameter, the most derived first.
		MethodInfo[] Candidates(string name)
		{
			MethodInfo[] found;
			if (m_Messages.TryGetValue(name, out found))
				return found;
			var list = new List<MethodInfo>();
			for (Type t = m_Type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
						&& !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			return m_Messages[name] = list.ToArray();
		}

		internal MethodInfo FindMessage(string name, object value, out object[] args)
		{
			MethodInfo[] all = Candidates(name);
			args = null;
			if (value != null)
				foreach (MethodInfo m in all)
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && p[0].ParameterType.IsInstanceOfType(value))
					{
						args = new[] { value };
						return m;
					}
				}
			foreach (MethodInfo m in all)
				if (m.GetParameters().Length == 0)
					return m;
			foreach (MethodInfo m in all)
			{
				ParameterInfo[] p = m.GetParameters();
				if (value == null && !p[0].ParameterType.IsValueType)
				{
					args = new object[] { null };
					return m;
				}
			}
			return null;
		}
	}
}
