/*
 * Static helper toolkit for the Unity game client. It covers a server clock offset, HSL colour
 * conversion, angle and direction math, and a pooled create/destroy system for scene objects. It
 * also holds layer-masked raycasts for targeting and line of sight, damage rolls, fixed-size UTF-8
 * string packing, device-bound encrypted PlayerPrefs, camera visibility tests, graphic quality
 * presets, and a block of tuning constants. Pooling runs CreateGameObject → FindObjectList, which
 * reuses instances that DestroyObject parked in m_DeleteObjectList under their source prefab;
 * MoveScene calls ObjectListClear to empty both dictionaries before a level loads. The raycast
 * helpers share the layer fields at the bottom, which are resolved through LayerMask.NameToLayer
 * when the type initialises. UpdateTime must be called to refresh CurrentTick before ServerTick is
 * meaningful.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;

using System.Text.RegularExpressions;
using System.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;


public class FN:MonoBehaviour
{
    /// <summary>
    /// Offset added to the local clock by WebServerTime; it is initialised from the difference of
    /// two consecutive DateTime.Now reads, so it starts at or just below zero until assigned.
    /// </summary>
    public static TimeSpan WebSererDeff = DateTime.Now - DateTime.Now;

    public static DateTime WebServerTime()
    {
        return DateTime.Now + WebSererDeff; ;
    }
    public static void UpdateTime()
    {
        // Converts Time.time seconds to milliseconds, rounded up: 12.3456 s becomes 12345.6 and
        // then 12346.
        CurrentTick = (uint)Mathf.CeilToInt(Time.time * 1000.0f);
    }
    public static long ServerTick
    {
        // The uint tick plus the long offset is evaluated as long, so a negative ServerDefTick
        // gives a smaller value rather than wrapping.
        get { return CurrentTick + ServerDefTick; }
    }
    public static bool IsUser(ushort mob)
    {
        // Linear scan of the session array; returns on the first match and gives false for an
        // empty array.
        for (int i = 0; i < GD.m_UserSession.Length; ++i)
        {
            if (GD.m_UserSession[i] == mob)
                return true;
        }

        return false;
    }

    public static void GetAccount()
    {
    }

    // hsl : -0.5f..0.5f, 0.0f, 0.0f
    private static float HueToRGB(float f1, float f2, float hue)
    {
        // Wraps the hue back into 0..1 once, which is enough for the ±1/3 shifts that HSLToRGB
        // applies to a hue already in range.
        if (hue < 0.0) hue += 1.0f;
        else if (hue > 1.0) hue -= 1.0f;
        float res;
        // Piecewise channel curve: it ramps from f1 to f2 over the first sixth, holds f2 until one
        // half, ramps back down until two thirds, then stays at f1. With f1=0, f2=1 and hue=0.1
        // the result is 0.6.
        if ((6.0 * hue) < 1.0) res = f1 + (f2 - f1) * 6.0f * hue;
        else if ((2.0f * hue) < 1.0f) res = f2;
        else if ((3.0f * hue) < 2.0f) res = f1 + (f2 - f1) * (2.0f / 3.0f - hue) * 6.0f;
        else res = f1;
        return res;
    }
    
    /// <summary>
    /// Reads x as hue, y as saturation and z as lightness, each expected in 0..1, and returns r, g
    /// and b in x, y and z.
    /// </summary>
    public static Vector3 HSLToRGB(Vector3 hsl)
    {
        Vector3 rgb = Vector3.zero;

        // Zero saturation yields a grey whose three channels all equal the lightness.
        if (hsl.y == 0.0) rgb = new Vector3(hsl.z, hsl.z, hsl.z); // Luminance
        else
        {
            float f2;

            // f2 is the channel maximum and f1 the minimum. For lightness 0.25 and saturation 0.5,
            // f2 = 0.375 and f1 = 0.125.
            if (hsl.z < 0.5) f2 = hsl.z * (1.0f + hsl.y);
            else f2 = (hsl.z + hsl.y) - (hsl.y * hsl.z);

            float f1 = 2.0f * hsl.z - f2;

            // Red samples the curve one third ahead of the hue and blue one third behind. Hue 0,
            // saturation 1 and lightness 0.5 give f1=0 and f2=1; red samples 1/3 and gets 1, green
            // samples 0 and gets 0, and blue wraps to 2/3 and gets 0, which is pure red.
            rgb.x = HueToRGB(f1, f2, hsl.x + (1.0f/3.0f));
            rgb.y = HueToRGB(f1, f2, hsl.x);
            rgb.z = HueToRGB(f1, f2, hsl.x - (1.0f/3.0f));
        }

        return rgb;
    }

    public static Vector3 GetViewAngle360(Vector3 src, Vector3 dest)
    {
        // Yaw in degrees from the XZ delta only, shifted by -90, so a target straight along +Z
        // gives 0 (Atan2 returns 90, minus 90).
        Vector3 vTarget = dest - src;
        float angle = Mathf.Atan2(vTarget.z,vTarget.x) / Mathf.PI * 180;
        return new Vector3(0,angle - 90, 0);
    }

    public static Vector3 GetViewMissileAngle360(Vector3 src, Vector3 dest)
    {
        // Yaw is offset +90 here instead of -90, and pitch comes from the height difference over
        // the horizontal length. A target along +X at the same height gives (0, 90, 0).
        Vector3 vTarget = dest - src;
        Vector2 xz = new Vector2(vTarget.x, vTarget.z);
        float angle = Mathf.Atan2(vTarget.z, vTarget.x) / Mathf.PI * 180;
        float angle2 = Mathf.Atan2(vTarget.y, xz.magnitude) / Mathf.PI * 180;
        return new Vector3(angle2, angle+90, 0);
    }

    public static float GetViewAngle360(Vector2 src, Vector2 dest)
    {
        // Plain 2D bearing in degrees in the range -180..180, measured from +X toward +Y.
        Vector2 vTarget = dest - src;
        float angle = Mathf.Atan2(vTarget.y,vTarget.x) / Mathf.PI * 180;
        return angle;
    }

    
    public static Vector3 GetViewMissileAngle(Vector3 src, Vector3 dest)
    {
        // Unlike the 360 variants, angles here are radians divided by PI, so a half turn is 1. A
        // target straight along +Z yields y = 0.5, and pitch is in x.
        Vector3 vTarget = dest - src;
        float angle = Mathf.Atan2(vTarget.z,vTarget.x) / Mathf.PI;
        float angle2 = Mathf.Atan2(vTarget.y, new Vector2(vTarget.x, vTarget.z).magnitude) / Mathf.PI;
        return new Vector3(angle2,angle,0);
    }

    public static Vector3 GetAngle360ToDiraion(Vector3 src,Vector3 dest)
    {
        // Raw Atan2 bearing in degrees on the XZ plane, with no quarter-turn offset.
        Vector3 vTarget = dest - src;
        float angle = Mathf.Atan2(vTarget.z,vTarget.x) / Mathf.PI * 180;
        return new Vector3(0,angle,0);
    }


    public static Vector3 GetAngle360ToDiraion(float angle)
    {
        // Inverse of the bearing above: degrees become a unit vector on the XZ plane with cosine
        // on X and sine on Z, so 90 gives (0, 0, 1).
        angle = angle / 180 * Mathf.PI;

        Vector3 dir;

        dir.y = 0;
        dir.x = Mathf.Cos(angle);
        dir.z = Mathf.Sin(angle);

        return dir;
    }

    public static Vector3 GetAngle360ToDiraion(float angle,float len)
    {
        // Same conversion as the one-argument overload, scaled by len afterwards.
        angle = angle / 180 * Mathf.PI;

        Vector3 dir;

        dir.y = 0;
        dir.x = Mathf.Cos(angle);
        dir.z = Mathf.Sin(angle);

        return dir * len;
    }


    public static void MoveScene(string scene)
    {
        // The pool is emptied first so that no instance belonging to the outgoing scene can be
        // handed out again after the load.
        ObjectListClear();
        Application.LoadLevel(scene);
    }

    public static void ObjectListClear()
    {
        // Destroys every tracked live instance and every parked one, then unloads unreferenced
        // assets and forces a collection. Entries whose object Unity has already destroyed compare
        // equal to null and are skipped.
        foreach (KeyValuePair<GameObject, GameObjectList> pair in m_ObjectList)
        {
            if (pair.Value.Object == null)
                continue;

            Destroy(pair.Value.Object);
        }

        m_ObjectList.Clear();

        foreach (KeyValuePair<UnityEngine.Object, List<GameObjectList>> pair in m_DeleteObjectList)
        {
            List<GameObjectList> vArray = pair.Value;
            for (int i = 0; i < vArray.Count; ++i)
            {
                if(vArray[i].Object == null)
                    continue;

                Destroy(vArray[i].Object);
            }
            vArray.Clear();
        }

        m_DeleteObjectList.Clear();

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Pool entry. key is the prefab it was instantiated from and groups parked entries, Object is
    /// the instance, Active is the ResourcesActive component whose IsActive flag follows pooled
    /// state, and Trans caches the transform.
    /// </summary>
    public class GameObjectList
    {
        public UnityEngine.Object key;
        public GameObject Object;
        public ResourcesActive Active;
        public Transform Trans;
    }

    /// <summary>
    /// Live pooled instances, keyed by the instance itself so DestroyObject can look them up.
    /// </summary>
    private static Dictionary<GameObject, GameObjectList> m_ObjectList = new Dictionary<GameObject, GameObjectList>();
    /// <summary>
    /// Deactivated instances waiting for reuse, grouped by the prefab they came from.
    /// </summary>
    private static Dictionary<UnityEngine.Object, List<GameObjectList>> m_DeleteObjectList = new Dictionary<UnityEngine.Object, List<GameObjectList>>();

    /// <summary>
    /// Returns a parked instance of obj when one with a living transform exists; otherwise it
    /// instantiates a new one at pos.
    /// </summary>
    static GameObject FindObjectList(UnityEngine.Object obj, Vector3 pos, bool bDontDestroy)
    {
        if (m_DeleteObjectList.ContainsKey(obj))
        {
            List<GameObjectList> vArray = m_DeleteObjectList[obj];

            if (vArray.Count > 0)
            {
                for (int i = 0; i < vArray.Count; ++i)
                {
                    // Always inspects the head of the list. Heads whose transform is gone are
                    // dropped, and the first usable one moves back into m_ObjectList.
                    GameObjectList vRemove = vArray[0];
                    vRemove.Active.IsActive = true;

                    if (vRemove.Trans == null)
                        vArray.Remove(vArray[0]);
                    else
                    {
                        // Only localPosition is set on reuse; CreateGameObject applies parent,
                        // scale and rotation afterwards.
                        vRemove.Trans.localPosition = pos;
                        vArray.Remove(vRemove);
                        m_ObjectList.Add(vRemove.Object, vRemove);
                        return vRemove.Object;
                    }
                }
            }
        }

        GameObjectList vGameObject = new GameObjectList();
        vGameObject.Object = GameObject.Instantiate(obj, pos, Quaternion.identity) as GameObject;
        vGameObject.key = obj;
        vGameObject.Trans = vGameObject.Object.transform;

        // With bDontDestroy set, the instance gets no ResourcesActive and is never recorded, so
        // DestroyObject later destroys it outright instead of parking it.
        if (bDontDestroy == false)
        {
            vGameObject.Active = vGameObject.Object.AddComponent<ResourcesActive>();
            vGameObject.Active.IsActive = true;

            m_ObjectList.Add(vGameObject.Object, vGameObject);
        }

        return vGameObject.Object;
    }

    /// <summary>
    /// Tracked instances are parked for reuse; anything else, including untracked children, is
    /// destroyed. Null input is ignored.
    /// </summary>
    public static void DestroyObject(GameObject gameobject, bool child = false)
    {
        if (gameobject == null)
            return;

        if (child)
        {
            // Walks children from the last index down, because each one either leaves the
            // hierarchy or is destroyed. The recursive call passes child=false, so only direct
            // children are visited.
            for (int i = gameobject.transform.childCount - 1; i >= 0; --i)
            {
                Transform vRemove = gameobject.transform.GetChild(i);
                DestroyObject(vRemove.gameObject);
            }
        }

        if (m_ObjectList.ContainsKey(gameobject))
        {
            GameObjectList vRem = m_ObjectList[gameobject];

            if (vRem.Object == gameobject)
            {
                vRem.Active.IsActive = false;

                // Detaching from the parent keeps the parked instance alive if the former parent
                // is destroyed later.
                vRem.Trans.parent = null;
                gameobject.SetActive(false);

                // Creates the prefab's list on first park, then appends, so several instances of
                // one prefab can wait together.
                if (m_DeleteObjectList.ContainsKey(vRem.key) == false)
                    m_DeleteObjectList[vRem.key] = new List<GameObjectList>();

                m_DeleteObjectList[vRem.key].Add(vRem);
                m_ObjectList.Remove(gameobject);
                return;
            }
        }

        Destroy(gameobject);
    }

    /// <summary>
    /// With a root, the object is fetched at zero, parented, and pos is applied as a local offset.
    /// Without one, pos is a world position, because a fresh instance has no parent.
    /// </summary>
    public static GameObject CreateGameObject(Transform _Root, UnityEngine.Object obj,Vector3 pos,Vector3 _Angle = default, bool bDontDestroy = false)
    {
        GameObject CreatObject = null;
        Transform CreatObjectTrans = null;

        if (_Root != null)
        {
            CreatObject = FindObjectList(obj, Vector3.zero, bDontDestroy);
            CreatObjectTrans = CreatObject.transform;
            CreatObjectTrans.parent = _Root;
            CreatObjectTrans.localPosition = pos;
            
            CreatObject.SetActive(true);
           
        }
        else
        {
            CreatObject = FindObjectList(obj, pos, bDontDestroy);
            CreatObjectTrans = CreatObject.transform;
            CreatObject.SetActive(true);
        }
       
        // Scale is always reset to one and rotation replaced by _Angle (zero by default), whatever
        // the prefab or the previous use left behind.
        CreatObjectTrans.localScale = Vector3.one;
        CreatObjectTrans.localEulerAngles = _Angle;
        return CreatObject;
    }

    public static void Log(System.Object message)
    {
        // Prefixes each message with a running counter and the wall-clock time, logged at warning
        // level.
        Debug.LogWarning(string.Format("{0} {1} {2}", logcnt, DateTime.Now.ToString("HH:mm:ss:"), message));
        logcnt++;
    }

    private static int logcnt = 0;

    public static List<RaycastHit> RaycastForwardUserAll(float maxDist, Vector2 screenpos, out Vector3 raydir)
    {
        // Every Versus layer is included regardless of team. All hits are returned sorted nearest
        // first, and raydir reports the camera ray direction.
        int layerMask = (1 << LayerMask.NameToLayer("Versus1"))
            | (1 << LayerMask.NameToLayer("Versus2"))
            | (1 << LayerMask.NameToLayer("Versus3"))
            | (1 << LayerMask.NameToLayer("Versus1Over"))
            | (1 << LayerMask.NameToLayer("Versus2Over"));

        Ray r = Camera.main.ScreenPointToRay(screenpos);

        raydir = r.direction;

        List<RaycastHit> listRaycastHits = Physics.RaycastAll(r.origin, r.direction, maxDist, layerMask).ToList();
        listRaycastHits = listRaycastHits.OrderBy<RaycastHit, float>(hit => hit.distance).ToList();

        return listRaycastHits;
    }

    // 레이저 쏴서 레이어 충돌 확인하기
    // screenpos 스크린상의 포지션
    // result  레이저 쏴졌을때 값들을 넘겨 받는 변수
    public static bool RaycastForwardUser(float maxDist, Vector2 screenpos, GameObject myObj, out RaycastHit result, out Vector3 raydir)
    {
        // 유저 정보를 받아서 내 레이어에 알맞은 적을 레이어 캐스팅을 다르게 해줘야 한다. 
        // 우리가 쓰는 레이어는 플레이어 squre을 나타내는 Versus 이다. 상위 4, 하위 6
        int layerMask = 1 << LayerMask.NameToLayer("Versus3");
        

        // Versus3 is always targetable. A caller on the Versus1 side adds the Versus2 layers, and
        // every other caller adds the Versus1 layers.
        if(myObj.layer == LayerMask.NameToLayer("Versus1")|| myObj.layer == LayerMask.NameToLayer("Versus1Over") )
        {
            layerMask = layerMask | (1 << LayerMask.NameToLayer("Versus2")) | (1 << LayerMask.NameToLayer("Versus2Over"));
        }
        else
        {
            layerMask = layerMask | (1 << LayerMask.NameToLayer("Versus1")) | (1 << LayerMask.NameToLayer("Versus1Over"));
        }       

        Ray r = Camera.main.ScreenPointToRay(screenpos);

        raydir = r.direction;

        // 플레이어 레이어에 한하여 레이를 당겨서 충돌 처리가 된 배열을 내보내 준다.
        List<RaycastHit> listRaycastHits = Physics.RaycastAll(r.origin, r.direction, maxDist, layerMask).ToList();

        // 배열의 검사 대상을 거리 우선으로 받을 수 있게 이니큐 리스트로 바꾸어 준다.
        listRaycastHits = listRaycastHits.OrderBy<RaycastHit, float>(hit => hit.distance).ToList();


        // 처음 충돌한 대상을 타겟 팅해준다.
        if (listRaycastHits.Count > 0)
        {
            // The list is distance-sorted, so the first entry is the closest hit.
            result = listRaycastHits.First();
            return true;
        }
        
        result = new RaycastHit();
        return false;
    }

    /// <summary>
    /// Uses MAKE_TILE_LAYER, so both TileData and TileWall colliders count.
    /// </summary>
    public static bool RaycastForwardTileData(float maxDist, Vector2 screenpos, out RaycastHit result, out Vector3 raydir)
    {
        Ray r = Camera.main.ScreenPointToRay(screenpos);

        raydir = r.direction;

        // 타일 레이어에 한하여 레이를 당겨서 충돌 처리가 된 배열을 내보내 준다.
        List<RaycastHit> listRaycastHits = Physics.RaycastAll(r.origin, r.direction, maxDist, MAKE_TILE_LAYER).ToList();

        // 배열의 검사 대상을 거리 우선으로 받을 수 있게 이니큐 리스트로 바꾸어 준다.
        listRaycastHits = listRaycastHits.OrderBy<RaycastHit, float>(hit => hit.distance).ToList();

        // 처음 충돌한 대상을 타겟 팅해준다.
        if (listRaycastHits.Count > 0)
        {
            result = listRaycastHits.First();
            return true;
        }

        result = new RaycastHit();
        return false;
    }

    public static bool ObstaclesBlockCehck(Vector3 pos, Vector3 tarpos)
    {
        Vector3 vSrcToTarg = tarpos - pos;
        // The ray is extended 0.1 past the target so that a surface lying exactly at the target
        // point still registers. A 5-unit gap is tested over 5.1.
        float vLen = vSrcToTarg.magnitude + 0.1f;
        return Physics.Raycast(pos, vSrcToTarg.normalized, vLen, MAKE_TILE_LAYER);
     
    }

    public static Vector3 ObstaclesBlockCehckPoint(Vector3 pos,Vector3 tarpos)
    {
        Vector3 vSrcToTarg = tarpos - pos;
        // Returns Vector3.zero when nothing blocks, so callers cannot tell a miss from a hit at
        // the world origin.
        float vLen = vSrcToTarg.magnitude + 0.1f;
        RaycastHit raycastHit;
        if (Physics.Raycast(pos, vSrcToTarg.normalized, out raycastHit, vLen, MAKE_TILE_LAYER))
        {
            return raycastHit.point;
        }
        return Vector3.zero;
    }

    public static bool ArrowTargetUser(Vector3 pos, Vector3 tarpos, int team, out RaycastHit result)
    {
        int layerMask = 0;

        // Team 0 targets Versus3 and the Versus2 layers, team 1 targets Versus3 and the Versus1
        // layers, and team 2 targets both Versus1 and Versus2. Any other team leaves the mask at
        // 0, which hits nothing and returns false.
        if (team == 0)
        {
            layerMask = (1 << LayerMask.NameToLayer("Versus3")) | (1 << LayerMask.NameToLayer("Versus2")) | (1 << LayerMask.NameToLayer("Versus2Over"));
        }
        else if (team == 1)
        {
            layerMask = (1 << LayerMask.NameToLayer("Versus3")) | (1 << LayerMask.NameToLayer("Versus1")) | (1 << LayerMask.NameToLayer("Versus1Over"));
        }
        else if (team == 2)
        {
            layerMask = (1 << LayerMask.NameToLayer("Versus1")) | (1 << LayerMask.NameToLayer("Versus1Over")) | (1 << LayerMask.NameToLayer("Versus2")) | (1 << LayerMask.NameToLayer("Versus2Over"));
        }

        Vector3 vSrcToTarg = tarpos - pos;
        float vLen = vSrcToTarg.magnitude + 0.1f;
       
        // 플레이어 레이어에 한하여 레이를 당겨서 충돌 처리가 된 배열을 내보내 준다.
        List<RaycastHit> listRaycastHits = Physics.RaycastAll(pos, vSrcToTarg.normalized, vLen, layerMask).ToList();
        // 배열의 검사 대상을 거리 우선으로 받을 수 있게 이니큐 리스트로 바꾸어 준다.
        listRaycastHits = listRaycastHits.OrderBy<RaycastHit, float>(hit => hit.distance).ToList();

        // 처음 충돌한 대상을 타겟 팅해준다.
        if (listRaycastHits.Count > 0)
        {
            result = listRaycastHits.First();
            return true;
        }

        result = new RaycastHit();
        return false;
    }

    /// <summary>
    /// 이부분은 화살이 지형지물을 확인 하는 부분
    /// </summary>
    public static Vector3 ObstaclesBlockCehckArrowPoint(Vector3 pos, Vector3 tarpos)
    {
        // Differs from ObstaclesBlockCehckPoint in two ways: there is no 0.1 extension, and only
        // TileData is tested, not TileWall.
        Vector3 vSrcToTarg = tarpos - pos;
        float vLen = vSrcToTarg.magnitude;
        int layMaskTileData = (1 << LAYER_TILEDATA);
        RaycastHit raycastHit;
        if (Physics.Raycast(pos, vSrcToTarg.normalized, out raycastHit, vLen, layMaskTileData))
        {
            return raycastHit.point;
        }
        return Vector3.zero;

    }

    public static bool RaycastForwardTileData(float maxDist,Transform transCamparent,out RaycastHit result, out Vector3 raydir)
    {
        // Casts a single ray along the transform's forward axis, not from the screen, and reports
        // only the first TileData hit.
        int layMaskTileData = (1 << LAYER_TILEDATA);
        raydir = transCamparent.TransformDirection(Vector3.forward);
        return Physics.Raycast(transCamparent.position, raydir, out result, maxDist, layMaskTileData);
    }

    public static void CopyTransform(Transform src, Transform dest)
    {
        // Copies local values only and does nothing when either transform is null.
        if (src != null && dest != null)
        {
            dest.localPosition = src.localPosition;
            dest.localRotation = src.localRotation;
            dest.localScale = src.localScale;
        }
    }

    public static void NewStruct<T>(ref T st)
    {
        // Copies a zero-filled managed buffer into freshly allocated unmanaged memory before
        // reading it back, so st is rebuilt from all-zero marshalled bytes. T must be a
        // marshallable type.
        int size = Marshal.SizeOf(typeof(T));
        byte[] pBuf = new byte[size];
        IntPtr pData = Marshal.AllocHGlobal(size);
        Marshal.Copy(pBuf,0,pData,size);
        st = (T)Marshal.PtrToStructure(pData,typeof(T));
        Marshal.FreeHGlobal(pData);
        pBuf = null;
    }

    public static void CopyStruct<T>(ref T st, ref T value)
    {
        int size = Marshal.SizeOf(typeof(T));
        IntPtr pData = Marshal.AllocHGlobal(size);

        // Writes value's marshalled layout to unmanaged memory and reads it back into st.
        // fDeleteOld is false because the block was just allocated and holds no prior structure.
        Marshal.StructureToPtr(value,pData,false);
        st = (T)Marshal.PtrToStructure(pData, typeof(T));

        Marshal.FreeHGlobal(pData);
    }


    public static ushort GetDamage(float _critical,int _atk,int _defense, ref ushort cri)
    {
        // Critical chance in percent is sqrt(critical + 5) * 5, compared to a roll in 0..99.
        // Critical 20 gives sqrt(25) * 5 = 25, so rolls 0..24 crit.
        float _c = _critical + 5.0f;

        float _cc = Mathf.Sqrt(_c) * 5.0f;

        float damage = 0;
        float _damageMin = 0;

        int iValue = UnityEngine.Random.RandomRange(0, 100);

        if (iValue < _cc)
        {
            cri = 1;
            _damageMin = (float)_atk * 0.3f;
            // The integer range max is exclusive, so the factor runs from 30*0.06=1.8 to
            // 40*0.06=2.4. The floor is 30% of attack.
            damage = (_atk - _defense) * UnityEngine.Random.RandomRange(30, 41) * 0.06f;
        }
        else
        {
            cri = 0;
            _damageMin = (float)_atk * 0.2f;
            // A normal hit scales by 17..23 times 0.06, that is 1.02..1.38, with a floor of 20% of
            // attack. Attack 100, defense 60 and roll 20 give 40*20*0.06 = 48, above the floor of
            // 20.
            damage = (_atk - _defense) * UnityEngine.Random.RandomRange(17, 24) * 0.06f;
        }

        if (damage < _damageMin)
            damage = _damageMin;

        damage = Mathf.Floor(damage);
        // Fractions are floored before the narrowing cast to ushort.
        return (ushort)damage;
    }

    public static ushort GetAIDamage(float _critical, int _atk, int _defense, ref ushort cri)
    {
        // AI damage never crits and has no random factor.
        cri = 0;
        
        float _c = _critical + 5.0f;
        float _cc = Mathf.Sqrt(_c) *0.05f;

        float damage = 0;
        float _damageMin = 0;

        _damageMin = (float)_atk * 0.2f;
        // The fixed multiplier is 23*0.05 = 1.15. Attack 100 and defense 80 give 23, which beats
        // the 20% floor of 20.
        damage = (_atk - _defense) * 23f * 0.05f;
        

        if (damage < _damageMin)
            damage = _damageMin;

        damage = Mathf.Floor(damage);
     
        return (ushort)damage;
    }

    public static Vector3 ChangeShortFloat(Vector3 value)
    {
        // Scales by 100 and truncates through short, so 1.237 becomes 123 and -0.019 becomes -1.
        // The result is returned as floats.
        short x = (short)(value.x * 100);
        short y = (short)(value.y * 100);
        short z = (short)(value.z * 100);

        return new Vector3(x,y,z);
    }

    public static float UnitDistance(Player src,Player tar)
    {
        // Null on either side yields a fixed 100.
        if (src == null || tar == null)
            return 100;

        float _d = Vector3.Distance(src.GetTransFormLocalPos(), tar.GetTransFormLocalPos());

        // The result is the gap between the two bodies' edges, which goes negative when their
        // radii overlap.
        _d -= (src.m_Radius + tar.m_Radius);

        return _d;
    }

    public static void CopyStringByteData(ref byte[] data,string str)
    {
        // Keeps the longest prefix whose estimated size fits in the buffer length minus 2,
        // counting each char as its UTF-8 size capped at 3.
        int sz = data.Length - 2;

        string data1 = string.Empty;
        string data2 = string.Empty;
        int cnt = 0;

        for (int i = 0; i < str.Length; i++)
        {
            string d = str.Substring(i, 1);
            data1 += d;
            cnt += Mathf.Min(Encoding.UTF8.GetByteCount(d), 3);
            if (cnt > sz)
                break;
            // data2 only takes a prefix after it is confirmed to fit. For a 10-byte buffer and
            // "abcdefghijk", the limit is 8, so "abcdefgh" is kept.
            data2 = data1;
        }

        byte[] bytes = Encoding.UTF8.GetBytes(data2);

        int szz = bytes.Length;


        // Capping at length - 1 guarantees at least one trailing zero byte.
        if (szz >= data.Length)
            szz = data.Length - 1;


        for (int i = 0; i < szz; ++i)
        {
            data[i] = bytes[i];
        }

        // Zero-fills the rest of the buffer, so no bytes from a previous, longer string remain. In
        // the example above, data[8] and data[9] become 0.
        for (int i = szz; i < data.Length; ++i)
        {
            data[i] =0;
        }
    }

    // Datas are encrypted according to key for decryption.
    public static string GetString(string _key)
    {
        // The cipher key is the MD5 of the device identifier, 16 bytes, used as a two-key
        // TripleDES key. Stored data therefore only decrypts on the device that wrote it.
        MD5CryptoServiceProvider vMg = new MD5CryptoServiceProvider();

        byte[] key = vMg.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

        MD5 md5 = MD5.Create();
        byte[] hashKey = md5.ComputeHash(Encoding.UTF8.GetBytes(_key));

        // The raw hash bytes are decoded as UTF-8 to form the PlayerPrefs key name. SetString
        // derives it the same way, so the two lookups match.
        string hashKeyStr = Encoding.UTF8.GetString(hashKey);

        string encryptedData = PlayerPrefs.GetString(hashKeyStr); //암호화된 데이터를 얻어옵니다.

        // An absent pref reads back as empty, and empty is returned without attempting decryption.
        if (encryptedData.Equals(string.Empty))
            return string.Empty;

        byte[] _Data = Convert.FromBase64String(encryptedData);

        TripleDES des = new TripleDESCryptoServiceProvider();

        des.Key = key;
        // Mode is ECB on both sides, with padding left at the provider default, so SetString
        // output round-trips here.
        des.Mode = CipherMode.ECB;
        ICryptoTransform decryptor = des.CreateDecryptor();

        byte[] decryptedData = decryptor.TransformFinalBlock(_Data, 0, _Data.Length);
        string retValue = Encoding.UTF8.GetString(decryptedData);

        return retValue;
    }

    // Datas are encrypted with typical string and saved to PlayerPrefs with hashkey
    public static void SetString(string _key,string _value)
    {
        // Only the caller's key name is logged, not the value.
        Debug.Log("SetString hashKey: " + _key);
        MD5CryptoServiceProvider vMg = new MD5CryptoServiceProvider();

        byte[] key = vMg.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

        MD5 md5 = MD5.Create();
        byte[] hashKey = md5.ComputeHash(Encoding.UTF8.GetBytes(_key));

        string hashKeyStr = Encoding.UTF8.GetString(hashKey);

        byte[] sourceData  = Encoding.UTF8.GetBytes(_value);

        TripleDES des = new TripleDESCryptoServiceProvider();
        des.Key = key;
        des.Mode = CipherMode.ECB;
        ICryptoTransform encryptor = des.CreateEncryptor();

        // The ciphertext is Base64-encoded because PlayerPrefs stores strings.
        byte[] encryptedData = encryptor.TransformFinalBlock(sourceData, 0, sourceData.Length);

        string stringEncryptedData = Convert.ToBase64String(encryptedData);

        PlayerPrefs.SetString(hashKeyStr, stringEncryptedData);
    }

    // 닉네임 변환. 
    // 문자열 byte 체크 확인 한 후 문자열 컷
    public static string StringCut(string sVal,int iByteLength)
    {
        // Input under the byte limit is returned unchanged. Otherwise the same per-char prefix
        // counting as CopyStringByteData applies.
        byte[] bytes = Encoding.UTF8.GetBytes(sVal);
        if (bytes.Length < iByteLength)
            return sVal;

        //다국어 체크시에 용량 체크
        string data1 = string.Empty;
        string data2 = string.Empty;
        int cnt = 0;

        for (int i = 0; i < sVal.Length; i++)
        {
            string d = sVal.Substring(i, 1);
            data1 += d;
            // With a limit of 6, "가나다라" counts 3 bytes per syllable, giving 3, 6 and then 9. The
            // loop stops at the third syllable and returns "가나".
            cnt += Mathf.Min(Encoding.UTF8.GetByteCount(d), 3);
            if (cnt > iByteLength)
                break;
            data2 = data1;
        }


        bytes = Encoding.UTF8.GetBytes(data2);

        return data2;
    }
    //내가 이동해야하는 위치 구하기
    public static Vector3 MoveDirectionPos(float angle,Vector3 src,Vector3 dest)
    {
        // Rotates dest about src on the XZ plane by angle degrees. Y is not carried over, so the
        // result keeps src's height. With src at the origin, dest (1,0,0) and an angle of 90, the
        // result is (0,0,1).
        angle = angle / 180 * Mathf.PI;

        Vector3 _gapPos = Vector3.zero;
        Vector3 tv = dest - src;

        _gapPos.x = (tv.x) * Mathf.Cos(angle) - tv.z * Mathf.Sin(angle);
        _gapPos.z = (tv.x) * Mathf.Sin(angle) + tv.z * Mathf.Cos(angle);
            
        _gapPos = _gapPos + src;

        return _gapPos;
    }


    /// <summary>
    /// Must be assigned before IsInCamera or IsInCameraDist runs, since both read them directly.
    /// </summary>
    public static Camera MainCamera;
    public static Transform MainCameraTrans;
    public static float MainCamerFar;


    //내 카메라 밖에있니?
    public static bool IsInCamera(Vector3 _pos)
    {
        // A cheap distance cull runs first, so objects beyond the far distance skip viewport
        // projection.
        float dist = Vector3.Distance(_pos, MainCameraTrans.position);
        if (dist > MainCamerFar)
            return false;


        Vector3 _vViewPos = MainCamera.WorldToViewportPoint(_pos);
        
        // A perspective camera needs z > 0 (in front of the lens), and x and y must lie strictly
        // inside 0..1. Points exactly on the screen edge count as outside.
        if (MainCamera.orthographic || _vViewPos.z > 0f)
        {
            if (0f < _vViewPos.x && _vViewPos.x < 1f && 0f < _vViewPos.y && _vViewPos.y < 1f)
                return true;
        }

        return false;
    }
    //화면 밖에 있니
    //내 몸 기준
    public static bool IsInCameraAndScreen(Vector3 _pos)
    {
        if (MainCameraTrans == null)
            return false;

        // Only the horizontal bearing is tested, with no viewport projection. An object passes
        // when it is within MainCamerFar and its bearing, relative to camera yaw and wrapped into
        // 0..360, is under 180, which covers half the circle around the camera.
        float dist = Vector3.Distance(_pos, MainCameraTrans.position);
        bool inCamera = false;
        //카메라 거리
        if (dist < MainCamerFar)
        {
            Vector2 _modelpos = new Vector2(MainCameraTrans.position.x, MainCameraTrans.position.z);
            float _eulerAngles = MainCameraTrans.eulerAngles.y;
            if (_eulerAngles < 0.0f)
                _eulerAngles = _eulerAngles = 360.0f;

            //내 angle 기준으로 몬스터가 어느 각도에 있는지 확인
            float _viewAngle = -FN.GetViewAngle360(new Vector2(_pos.x, _pos.z),_modelpos);
            if (_viewAngle < 0)
                _viewAngle += 360.0f;
            //내 사야 각도에서 마이너스 해줌
            _viewAngle -= _eulerAngles;
            if (_viewAngle < 0)
                _viewAngle += 360.0f;
            //카메라 각도
            if (_viewAngle < 180.0f)
            {
                inCamera = true;
            }
        }

        return inCamera;
    }

    //화면 밖에 있니
    //내 몸 기준
    public static bool IsInCameraAndScreenTile(Vector3 _pos)
    {
        if (IsInCameraAndScreen(_pos) == false)
            return false;

        // Also requires that no tile or wall collider lies on the line from the camera to the
        // point.
        return !ObstaclesBlockCehck(MainCameraTrans.position, _pos);
    }

    public static bool IsInCameraDist(Vector3 _pos)
    {
        // Uses a fixed 20-unit radius and ignores MainCamerFar and the view direction.
        float dist = Vector3.Distance(_pos, MainCameraTrans.position);
        if (dist > 20f)
            return false;

        return true;
    }

    public static bool IsVaildString(string letter)
    {
       
        // Strips every char outside the listed ranges and compares. The string is valid only if
        // nothing was removed, so ASCII letters, digits and chars in the listed Unicode blocks
        // pass, while spaces and punctuation fail. An empty string passes.
        string r = Regex.Replace(letter,
       @"[^a-zA-Z0-9\uAC00-\uD7A3\u3040-\u309F\u30A0-\u30FF\u31F0-\u31FF\u3400-\u4DBF\u4E00-\u9FBF\uF900-\uFAFF\u3400-\u4DBF\u0E00-\u0E7F\u0750-\u077F\u0750-\u077F\u0E00-\u0E7F]",
       string.Empty, RegexOptions.Singleline);
        
        if (!r.Equals(letter))
            return false;
        
        return true;
    }

    public static Color ItemNameColor(int Rarity)
    {
        // White is the default, kept for any rarity outside 1..5.
        Color color = new Color(1.0f, 1.0f, 1.0f);

        if (Rarity == 1)//NORMAL
        {
            ColorUtility.TryParseHtmlString("#00CAFFFF", out color);
        }
        else if (Rarity == 2)//RARE
        {
            ColorUtility.TryParseHtmlString("#5DFF00FF", out color);
        }
        else if (Rarity == 3)//UNIQUE
        {
            ColorUtility.TryParseHtmlString("#DB5CFFFF", out color);
        }
        else if (Rarity == 4)//LEGEND
        {
            ColorUtility.TryParseHtmlString("#FF5858FF", out color);
        }
        else if (Rarity == 5)//EPIC
        {
            ColorUtility.TryParseHtmlString("#FFCE00FF", out color);
        }

        return color;
    }

    public static void UpdateGraphicOption()
    {
        // Quality 0 uses the zone fog range as is. Quality 1 pulls fog start in by 5 and fog end
        // by 10, and quality 2 or higher by 10 and 20. Camera far and MAX_VIEW always equal the
        // fog end. With FogMax 60, quality 1 gives 50 for all three.
        if (GD.OPTION_GRAPHIC == 0)
        {
            RenderSettings.fogStartDistance = GD.m_ZoneData.FogMin;
            float _fogMax = GD.m_ZoneData.FogMax;
            RenderSettings.fogEndDistance = GD.m_ZoneData.FogMax;

            FN.MAX_VIEW = _fogMax;
            Camera.main.far = GD.m_ZoneData.FogMax;
            RenderSettings.fog = true;

            
            // Only the highest quality enables OPTION_TILE. The frame cap falls from 60 to 40 to
            // 20.
            GD.OPTION_TILE = true;

            MAX_FRAME = 60;
        }
        else if (GD.OPTION_GRAPHIC == 1)
        {
            RenderSettings.fogStartDistance = GD.m_ZoneData.FogMin - 5.0f;
             float _fogMax = GD.m_ZoneData.FogMax - 10.0f;
            RenderSettings.fogEndDistance = GD.m_ZoneData.FogMax - 10.0f;
            FN.MAX_VIEW = _fogMax;

            
            Camera.main.far = GD.m_ZoneData.FogMax - 10.0f;
            RenderSettings.fog = true;

            GD.OPTION_TILE = false;
            MAX_FRAME = 40;
        }
        else
        {
            RenderSettings.fogStartDistance = GD.m_ZoneData.FogMin-10.0f;
            float _fogMax = GD.m_ZoneData.FogMax - 20.0f;
            RenderSettings.fogEndDistance = GD.m_ZoneData.FogMax - 20.0f;

            FN.MAX_VIEW = _fogMax;

            Camera.main.far = GD.m_ZoneData.FogMax - 20.0f;
            RenderSettings.fog = true;
            GD.OPTION_TILE = false;
            MAX_FRAME = 20;
        }

        Application.targetFrameRate = MAX_FRAME;

        WorldGeneraterManager vWorldGeneraterManager = WorldGeneraterManager.Inst();
        if (vWorldGeneraterManager != null)
        {
            // Tiles are rebuilt so the new OPTION_TILE value takes effect, when a world generator
            // exists.
            vWorldGeneraterManager.RebildTile();
        }

    }

    public static void SaveTable(byte[] byteData, string folder, string filename)
    {
        string path = FN.DataPath;

        // Creates the folder under DataPath on demand. FileMode.Create truncates an existing file,
        // so each save replaces the whole table.
        if (Directory.Exists(path + "/" + folder) == false)
        {
            Directory.CreateDirectory(path + "/" + folder);
        }

        string fileFullPath = path + "/" + folder + "/" + filename;

        Log("SaveTable Path : " + fileFullPath);

        FileStream fs = new FileStream(fileFullPath, FileMode.Create, FileAccess.Write);

        fs.Seek(0, SeekOrigin.Begin);

        // Empty data is only logged and still written, leaving a zero-length file.
        if (byteData.Length == 0)
        {
            Log("BYTE DATA is Zero filename = " + filename);
        }

        fs.Write(byteData, 0, byteData.Length);

        fs.Flush();
        fs.Close();
        fs.Dispose();
        fs = null;

        Log("Table = " + filename + " saved!");

    }

    #region Datetime

    public static DateTime DateTime_KoreanUtcNew()
    {
        // Current UTC shifted by nine hours.
        return DateTime.UtcNow.AddHours(9);
    }


    #endregion


    public static bool InternetCheck
    {
        get 
        {
            // True for any reachability state except NotReachable, that is, carrier data or local
            // area network.
            return (NetworkReachability.NotReachable == Application.internetReachability) ? false:true; 
        }
    }

    public static void Rejoin()
    {
        // Clears cached account, mail and achievement state before leaving the scene.
        GD.GAMEPLAY_COUNT = 0;
        Debug.Log("_Web_ResAccountData");
        GD.AccountID.I64 = 0;
        GD.MailItem = new List<WebServer.CMailItem>();
        GD.AccountData = null;
        GD.Achievement = null;

        // Each social login is reset and reconnected only if its PlayerPrefs flag is non-zero.
        if (PlayerPrefs.GetInt("ggs") != 0)
        {
            GPSManager.m_AccountToken = string.Empty;
            GPSManager.m_Account = string.Empty;
            GPSManager.Instance().ReConnect();
        }
        if (PlayerPrefs.GetInt("fls") != 0)
        {
            FaceBookManager.m_AccountID = string.Empty;
            FaceBookManager.m_AccessToken = string.Empty;
            FaceBookManager.Instance().ReConnect();
        }

        // Control then restarts from the update scene.
        Application.LoadLevel("UpdateScene");
    }

    public static void CheckLanguage()
    {
        // A value of 0 means no choice has been stored yet. The system language selects the
        // initial language and its code (1 Korean, 2 English, 3 Chinese, 4 Japanese) is saved.
        // Unknown stored codes fall back to English without being saved.
        int iLanguage = PlayerPrefs.GetInt("op_language");

        if (iLanguage == 0)
        {
            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                Localization.language = "Korean";
                PlayerPrefs.SetInt("op_language", 1);
            }
            else if (Application.systemLanguage == SystemLanguage.Chinese)
            {
                Localization.language = "Chinese";
                PlayerPrefs.SetInt("op_language", 3);
            }
            else if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                Localization.language = "Japanese";
                PlayerPrefs.SetInt("op_language", 4);
            }
            else
            {
                Localization.language = "English";
                PlayerPrefs.SetInt("op_language", 2);
            }
        }
        else if (iLanguage == 1)
        {
            Localization.language = "Korean";
        }
        else if (iLanguage == 2)
        {
            Localization.language = "English";
        }
        else if (iLanguage == 3)
        {
            Localization.language = "Chinese";
        }
        else if (iLanguage == 4)
        {
            Localization.language = "Japanese";
        }
        else
        {
            Localization.language = "English";
        }
    }

    public static int WEB_LOGIN_TIME = 30;

    public static int MAX_USER = 2000;//test
    public static int MAX_ITEMCARD = 20000;//test

    public static ushort TOWER_NO = 20001;
    
    public static ushort DEFENCE_TOWER_NO = 20002;

    public static ushort TUTORIAL_TOWER_NO = 20003;
    // STRUCT_MONSTER.Type; AIProc and GameManager test 3, 4 as items
    public enum MONSTER_TYPE
    {
        TOWER = 2,
        GOLD = 3,
        DONATE = 4
    }



    /// <summary>
    /// Indexed by box type. Index 0 and indices 7..9 are empty strings.
    /// </summary>
    public static string[] BOX_SPRITE_NAME = new string[] { string.Empty,"img_box_old",
    "img_box_free","img_box_iron","img_box_silver",
    "img_box_gold","img_box_magic",string.Empty,string.Empty,string.Empty };

    public static string[] BOX_Obj_NAME = new string[] { string.Empty,"UI/box_old",
    "UI/box_free","UI/box_iron","UI/box_silver",
    "UI/box_gold","UI/box_magic",string.Empty,string.Empty,string.Empty };

    public static TimeSpan OPEN_TIME_BASE_FREE_BOX = new TimeSpan(4, 0, 0);

    public static TimeSpan OPEN_TIME_BASE_OLD_BOX = new TimeSpan(0, 0, 10);

    public static TimeSpan OPEN_TIME_BASE_IRON_BOX = new TimeSpan(2, 0, 0);
    
    public static TimeSpan OPEN_TIME_BASE_SILBER_BOX = new TimeSpan(4, 0, 0);

    public static TimeSpan OPEN_TIME_BASE_GOLD_BOX = new TimeSpan(8, 0, 0);

    public static TimeSpan OPEN_TIME_BASE_CROWN_BOX = new TimeSpan(12, 0, 0);

    // index into BOX_SPRITE_NAME
    public enum BoxType
    {
        /// <summary>
        /// These values index BOX_SPRITE_NAME and BOX_Obj_NAME; for example, IRON_BOX 3 selects
        /// "img_box_iron".
        /// </summary>
        OLD_BOX = 1,
        IRON_BOX = 3,
        SILVER_BOX = 4
    }
    public static TimeSpan OPEN_TIME_FREE_BOX = new TimeSpan(4,0,0);
    public static TimeSpan OPEN_TIME_OLD_BOX = new TimeSpan(0,0,10);
    public static TimeSpan OPEN_TIME_IRON_BOX = new TimeSpan(2,0,0);
    public static TimeSpan OPEN_TIME_SILBER_BOX = new TimeSpan(4, 0, 0);
    public static TimeSpan OPEN_TIME_GOLD_BOX = new TimeSpan(8, 0, 0);
    public static TimeSpan OPEN_TIME_CROWN_BOX = new TimeSpan(12, 0, 0);

    internal static ushort MONSTER_MOB;

    /// <summary>
    /// Evaluated once at type initialisation from the screen width at that moment; a later
    /// resolution change does not update it.
    /// </summary>
    public static float SCENE_SCALE = 1280.0f / Screen.width; // 현재 씬의 스케일을 가져옴

    public static Color UNIT_COLOR_MYTEAMUSER = Color.blue;
    public static Color UNIT_COLOR_TNEMYUSER = Color.red;
    public static Color UNIT_COLOR_MYTEAMMONSTER = Color.green;
    public static Color UNIT_COLOR_TNEMYMONSTER = Color.red;

    public static float MOVE_ANIMATION_CRITERION = 5.0f; // 이동 애니메이션의 기준

    public static float LONG_ATTACK_PRESS_TIME = 0.5f;

    /// 레이어 설정
    public static int LAYER_TILEWALL = LayerMask.NameToLayer("TileWall");
    public static int LAYER_TILEDATA = LayerMask.NameToLayer("TileData");
    public static int LAYER_INVINCIBILITY = LayerMask.NameToLayer("Invincibility");
    public static int LAYER_UNIT_ITEM = LayerMask.NameToLayer("Unit_item");
    /// <summary>
    /// Combined mask of TileData and TileWall, used by the tile raycasts and line-of-sight checks.
    /// </summary>
    public static int MAKE_TILE_LAYER = (1 << LAYER_TILEDATA) | (1 << LAYER_TILEWALL);
    
    /// 프레임 설정
    public static int MAX_FRAME = 60;

    public static float HUD_NAME_VIEW = 40.0f;
    public static float MAX_VIEW = 40.0f;

    public static float MATCH_S_T_1 = 11.0f;
    public static float MATCH_S_T_2 = 14.0f;
    public static float MATCH_S_T_3 = 17.0f;
    public static float MATCH_S_T_4 = 21.0f;
    public static float MATCH_S_T_5 = 24.0f;
    
    public static int MATCH_S_U_1 = 2;
    public static int MATCH_S_U_2 = 4;
    public static int MATCH_S_U_3 = 6;
    public static int MATCH_S_U_4 = 9;
    
    public static int GOLD_TILE_EXP = 6;

    public static float SUMMON_DIST = 12.0f;

    public static float ARROW_LIFE_TIME = 7.0f;
    public static float ARROW_SPEED = 15.0f;
    public static float BULLET_LIFE_TIME = 7.0f;
    public static float BULLET_SPEED = 15.0f;
    

    public static float BOMB_LIFE_TIME = 7.0f;
    public static float BOMB_SPEED = 15.0f;
    

    public static float ATTACK_RANGE_DECREASE = 10.0f;

    public static float CAM_VIEWSPEED = 180.0f;


    public static float[] VIEW_SPEED = new float[] { 1.0f, 0.6f, 0.8f, 1.5f, 2.0f };//마우스 감도
    public static float PLAYER_BASE_SPEED = 2.0f;
    public static float PLAYER_BASE_JUMP = 5.5f;
    
    public static float BOX_ATTACK_COOL = 0.5f;

    public static float MOVE_UP_TIME = 2.0f;

    public static Vector3[] HIDEWEAPONE_OFFSET_POS = new Vector3[] { Vector3.zero, new Vector3(0, 0.347f, 0), new Vector3(0, 0, 0), new Vector3(0, 0.21f, -0.1f), new Vector3(0.092f, 0.335f, -0.19f) };
    public static Vector3[] HIDEWEAPONE_OFFSET_ANGLE = new Vector3[] { Vector3.zero, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(-90, 0, 0), new Vector3(90, 0, 180) };

    public static int MY_PLAYER_EQUIP_HIDE = 87;
    public enum MY_PLAYER_EQUIP_FLAG
    {
        /// <summary>
        /// A bit flag built by shifting 1 by the player equip slot index.
        /// </summary>
        SUBWEAPONE = 1 << (int)Player.EQUIP.eSubWeapone
    }

    public static int[] SHOP_MAX_CARD_RARITY_BASEPRICE = new int[]{ 0, 20, 100, 1000, 10000 };
    public static int[] SHOP_MAX_CARD_RARITY_COUNT = new int[] { 0, 10, 8, 5, 3 };
    public static int[] SHOP_MAX_CARD_RARITY_PRICE = new int[] { 0, 5,  25,  500, 10000 };

    public static Vector3 CAM_EYE_POS = new Vector3(0, 1.5f, 0);
    public static Vector3 CAM_ADD_POS = new Vector3(0, 0.5f, -0.5f);
    public static Vector3 CAM_REVIVE_POS = new Vector3(0, 3, -2);
    /// <summary>
    /// Fixed at initialisation: the length of (0, 0.5, -0.5), about 0.707.
    /// </summary>
    public static float AddCamDist = CAM_ADD_POS.magnitude;

    public static int WAR_TIME = 420;
    public static int WAR_STEP_1 = 420;
    public static int WAR_STEP_2 = 300;
    public static int WAR_STEP_3 = 120;

    public static int MINERAL_REGEN_TIME = 40000; // 크리스탈 부활 타임

    public static float CAM_VIEW_ANGLE_MAXUP = 80.0f;
    public static float CAM_VIEW_ANGLE_MAXDOWN = 280.0f; // -80도

    public static float USER_VIEW_ANGLE_MAX = 90.0f;
    public static float USER_VIEW_ANGLE_CORRECTION = 25.0f;

    public static float USER_NAME_HEIGHT = 1.5f;

    public static float RECALL_COOL_TIME = 30.0f;
    public static float RECALL_TIME = 2.0f;

    
    public static float MaxValueMaxHP = 100.0f;
    public static float MaxValueMaxMP = 100.0f;
    public static float MaxValueChargeHP = 50.0f;
    public static float MaxValueChargeMP = 50.0f;
    public static float MaxValueDefense = 1000.0f;
    public static float MaxValueMoveSpeed = 30.0f;
    public static float MaxValueAttackAgile = 20.0f;
    public static float MaxValueCritical = 50.0f;
    public static float MaxValueDamage = 3000.0f;
    public static float MaxValueAttackRange = 30.0f;
    public static float MaxValueDamageRange = 10.0f;

    public static int CHUNKCOUNT_XY = 5;
    public static int CHUNKSIZE_XY = 32;

    /// <summary>
    /// Like SCENE_SCALE, it is computed once, here from the screen height.
    /// </summary>
    public static float ScreenRatio = 1280.0f / Screen.height;

    public static string DataPath = Application.persistentDataPath;

    public static string MAP_NAME = "/Asset/Map/MapData01.map";
    public static string MAP_MINERAL_NAME = "/Asset/Map/MapData01.txt";
    
    public static int CostCardSlot5 = 100;//test
    public static int CostCardSlot6 = 300;//test


    /// <summary>
    /// Refreshed only by UpdateTime; it holds milliseconds since startup, rounded up.
    /// </summary>
    public static uint CurrentTick = 0;
    /// <summary>
    /// Added to CurrentTick by ServerTick to give server time in the same millisecond units.
    /// </summary>
    public static long ServerDefTick = 0;

    public static float AI_VIEW = 15.0f;

    public static int TOWER_TEAM_EXP = 50;
}
