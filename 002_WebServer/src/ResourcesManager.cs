/*
 * Caches assets loaded from Unity's Resources folders in static dictionaries keyed by resource
 * path, so each path is fetched from Resources only once per cache. GameObjects, Sprites and
 * Textures have separate caches, so one path can be stored once per type. LoadAll also seeds the
 * GameObject cache under "path/name" keys, so a later Load of one of those objects is served from
 * memory. The loaders are static and do not need Inst to have been called.
 */
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------
// ResourcesManager Class
//------------------------------------------------------------------------
public class ResourcesManager : MonoBehaviour
{
    /// <summary>
    /// Lazily creates a host object carrying this component and keeps it across scene loads; the
    /// static loaders below do not go through it.
    /// </summary>
    public static ResourcesManager Inst() 
    {
        if (m_Instance == null) 
        {
            GameObject obj = new GameObject();
            obj.name = "ResourcesManager";
            m_Instance = obj.AddComponent<ResourcesManager>();
            DontDestroyOnLoad(m_Instance);
        }

        return m_Instance;
    }
    
    // For example, _objName = "Prefabs/Hidden/Boss"
    public static GameObject Load(string _objName)
    {
        // ContainsKey throws on a null path, so callers must pass a non-null string.
        if (m_ObjectList.ContainsKey(_objName) == true)
            return m_ObjectList[_objName];

        // The `as` cast yields null both for a missing path and for an asset that is not a
        // GameObject, and that null is cached too, so later calls return null without looking the
        // path up again.
        GameObject obj = Resources.Load(_objName) as GameObject;
        m_ObjectList.Add(_objName, obj);
        return obj;
    }

    // For example, _path = "Prefabs/Hidden"
    public static List<GameObject> LoadAll(string _path)
    {
        List<GameObject> list = new List<GameObject>();
        Object[] objlist = null;

        // The raw array is cached per folder; each call still walks it and builds a fresh list,
        // which callers can change without touching the cache.
        if (m_LoadAll.ContainsKey(_path) == false)
        {
            objlist = Resources.LoadAll(_path, typeof(GameObject));
            m_LoadAll.Add(_path, objlist);
        }
        else
        {
            objlist = m_LoadAll[_path];
        }

        foreach (Object obj in objlist)
        {
            GameObject gobj = (GameObject)obj;
            // Example: _path "Prefabs/Hidden" and a prefab named Boss give the key
            // "Prefabs/Hidden/Boss", the same string Load would be called with.
            string objname = string.Format("{0}/{1}", _path, gobj.name);

            // Objects already cached under "path/name", by Load or an earlier LoadAll, keep their
            // cache entry but are still returned in the list.
            if (m_ObjectList.ContainsKey(objname) == false)
                m_ObjectList.Add(objname, gobj);

            list.Add(gobj);
        }

        return list;
    }

    // For example, _objName = "Prefabs/Hidden/Boss"
    public static Sprite LoadSprite(string _objName)
    {
        // Same pattern as Load with its own cache, so a path cached here does not affect the
        // GameObject or Texture caches.
        if (m_SpritetList.ContainsKey(_objName) == true)
            return m_SpritetList[_objName];

        Sprite obj = Resources.Load<Sprite>(_objName);
        m_SpritetList.Add(_objName, obj);
        return obj;
    }

    // For example, _objName = "Prefabs/Hidden/Boss"
    public static Texture LoadTexture(string _objName)
    {
        if (m_TexturetList.ContainsKey(_objName) == true)
            return m_TexturetList[_objName];

        Texture obj = Resources.Load<Texture>(_objName);
        m_TexturetList.Add(_objName, obj);
        return obj;
    }

    static ResourcesManager m_Instance = null;

    /// <summary>
    /// Static caches shared by every caller; no method of this class removes entries, so loaded
    /// assets stay referenced for the life of the process.
    /// </summary>
    static Dictionary<string, GameObject> m_ObjectList = new Dictionary<string, GameObject>();
    static Dictionary<string, Sprite> m_SpritetList = new Dictionary<string, Sprite>();
    static Dictionary<string, Texture> m_TexturetList = new Dictionary<string, Texture>();

    static Dictionary<string, Object[]> m_LoadAll = new Dictionary<string, Object[]>();
}
