/*
 * Shows the player's character in the lobby. It builds a skeleton under this object from a base
 * prefab, hangs each equipped item's mesh on that skeleton's bones, and plays lobby animations.
 * Start caches the transform and then calls InitUserInfo, which must run after that because
 * LoadBone parents the skeleton under _trans. InitUserInfo fills the bone-name map, attaches every
 * equipped slot through SetEqip, records each weapon's in-hand pose and calls SetWeapon.
 * OnChangeEquip later re-attaches a single slot. Update returns the model to idle after timed
 * animations and may play a doze animation after ten seconds without touch input. Dragging rotates
 * the model and clicking plays a random reaction.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyModelView : MonoBehaviour {

    public float ideleTime = 0f;

    private Transform _trans = null;
    private Animator _animator = null;
    private Player.ANIMATION _currentAnimation;

    /// <summary>
    /// Transform named "Dummy_weaponequip" found by LoadBone. Whichever weapon is not in hand is
    /// parented here.
    /// </summary>
    private Transform m_TransDummyWeapone = null;
    /// <summary>
    /// Index 0 is the melee weapon and index 1 the sub weapon. These three arrays hold the parent,
    /// local position and local angles each weapon had right after SetEqip attached it, so
    /// SetWeapon can put it back in hand.
    /// </summary>
    private Vector3[] m_vHideWeaponePos;
    private Vector3[] m_vHideWeaponeAngle;
    private Transform[] m_TransHideWeapone;

    /// <summary>
    /// One instantiated object per slot. An entry can be null when SetEqip destroyed the old object
    /// and then the new prefab failed to load.
    /// </summary>
    private Dictionary<Player.EQUIP, GameObject> _equip = new Dictionary<Player.EQUIP, GameObject>();
    /// <summary>
    /// Data rows for the two weapons. SetWeapon reads their HideOffset to pick the stowed pose.
    /// </summary>
    private STRUCT_EQUIPITEM _mainWeapon;
    private STRUCT_EQUIPITEM _subWeapon;
    private Player.EQUIP _currentWeaponSlot = Player.EQUIP.eWeapone;

    /// <summary>
    /// Maps the name of every transform under this object to that transform. SetEqip rebinds meshes
    /// by name, so names must be unique.
    /// </summary>
    private Dictionary<string, Transform> _transBone = new Dictionary<string, Transform>();
    /// <summary>
    /// Absolute time at which to go back to eIdle1. A value of 0 means nothing is scheduled.
    /// </summary>
    private float _idleTime = 0.0f;

    /// <summary>
    /// Absolute time of the next doze check.
    /// </summary>
    private float lastEventTime = 0f;

    // Use this for initialization
    void Start () {
        _trans = transform;
        InitUserInfo();
    }

    void OnEnable() {
        // Each time the object is enabled, the first doze check is pushed ten seconds out.
        lastEventTime = Time.time + 10.0f;
    }

    public void InitUserInfo() {
        _animator = LoadBone("lobby_base");

        // Without an Animator the weapon arrays stay null. OnChangeEquip and SetWeapon both return
        // early on a null _animator, so they never touch those arrays.
        if (_animator == null) {
            return;
        }

        m_vHideWeaponePos = new Vector3[2] { Vector3.zero , Vector3.zero };
        m_vHideWeaponeAngle = new Vector3[2] { Vector3.zero, Vector3.zero };
        m_TransHideWeapone = new Transform[2];

        // The head is always attached from a fixed prefab and does not depend on any equip slot.
        SetEqip(Player.EQUIP.eHead, "Unit/head_00");

        // An nIndex of 0 means the slot is empty. Otherwise the prefab path is "Unit/" plus the ID
        // of the item's data row.
        WebServer.stItem item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Helmet);
        if (item.nIndex != 0) {
            SetEqip(Player.EQUIP.eHelmet, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
        }

        item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Armor);
        if (item.nIndex != 0) {
            SetEqip(Player.EQUIP.eBody, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
        }

        item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Gloves);
        if (item.nIndex != 0) {
            SetEqip(Player.EQUIP.eHand, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
        }

        item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Shoes);
        if (item.nIndex != 0) {
            SetEqip(Player.EQUIP.eFoot, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
        }

        item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponMelee);
        if (item.nIndex != 0) {
            SetEqip(Player.EQUIP.eWeapone, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
        }

        item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponRange);
        if (item.nIndex != 0) {
            SetEqip(Player.EQUIP.eSubWeapone, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
        }

        // The weapon rows are stored so that SetWeapon can index the stowed-offset tables with
        // their HideOffset.
        item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponMelee);
        _mainWeapon = DataManager.Inst().GetEquipItemData(item.nIndex, 1);

        item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponRange);
        _subWeapon = DataManager.Inst().GetEquipItemData(item.nIndex, 1);

        // The pose must be captured after SetEqip and before SetWeapon. Capturing it later would
        // record the stowed pose instead of the in-hand pose.
        if (_equip.ContainsKey(Player.EQUIP.eWeapone) && _equip[Player.EQUIP.eWeapone] != null) {
            m_vHideWeaponePos[0] = _equip[Player.EQUIP.eWeapone].transform.localPosition;
            m_vHideWeaponeAngle[0] = _equip[Player.EQUIP.eWeapone].transform.localEulerAngles;
            m_TransHideWeapone[0] = _equip[Player.EQUIP.eWeapone].transform.parent;
        }
        if (_equip.ContainsKey(Player.EQUIP.eSubWeapone) && _equip[Player.EQUIP.eSubWeapone] != null) {
            m_vHideWeaponePos[1] = _equip[Player.EQUIP.eSubWeapone].transform.localPosition;
            m_vHideWeaponeAngle[1] = _equip[Player.EQUIP.eSubWeapone].transform.localEulerAngles;
            m_TransHideWeapone[1] = _equip[Player.EQUIP.eSubWeapone].transform.parent;
        }

        // The melee weapon starts in hand and the sub weapon starts stowed on the dummy.
        SetWeapon(Player.EQUIP.eWeapone);
        // Runs after all attachments so that every new object ends up on the "Unit" layer.
        SetEquipLayer();
        _animator.Play("roIlde");
    }

    public void LoadAnimation() {
        _animator.Play(GD.LobbyUnitAnimation);
    }
    void PlayAnimation() {
        if (Random.RandomRange(0, 2) == 0) {
            _animator.Play("roHassle");
        }
        else {
            _animator.Play("roThreat");
        }
    }

    /// <summary>
    /// Only the root object of each equipment entry has its layer set, and null entries are
    /// skipped.
    /// </summary>
    void SetEquipLayer() {
        foreach (KeyValuePair<Player.EQUIP, GameObject> pair in _equip) {
            if (pair.Value == null) {
                continue;
            }
            pair.Value.layer = LayerMask.NameToLayer("Unit");
        }
    }
    /// <summary>
    /// Re-reads one slot from GD, re-attaches it, then plays a matching animator state and sound.
    /// Slots other than the six handled here only get SetEquipLayer.
    /// </summary>
    public void OnChangeEquip(Player.EQUIP slot) {
        if (_animator == null) {
            return;
        }

        if (slot == Player.EQUIP.eHelmet) {
            WebServer.stItem item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Helmet);
            // When the slot reads empty, SetEqip is skipped, so the object already attached stays
            // in _equip.
            if (item.nIndex != 0) {
                SetEqip(Player.EQUIP.eHelmet, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
            }
            _animator.Play("roHelmet");
            LobbyManager.Inst().PlaySfxSound("equip_armor");
        }
        else if (slot == Player.EQUIP.eBody) {
            WebServer.stItem item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Armor);
            if (item.nIndex != 0) {
                SetEqip(Player.EQUIP.eBody, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
            }
            _animator.Play("roArmor");
            LobbyManager.Inst().PlaySfxSound("equip_armor");
        }
        else if (slot == Player.EQUIP.eHand) {
            WebServer.stItem item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Gloves);
            if (item.nIndex != 0) {
                SetEqip(Player.EQUIP.eHand, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
            }
            _animator.Play("roGloves");
            LobbyManager.Inst().PlaySfxSound("equip_armor");
        }
        else if (slot == Player.EQUIP.eFoot) {
            WebServer.stItem item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.Shoes);
            if (item.nIndex != 0) {
                SetEqip(Player.EQUIP.eFoot, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
            }
            _animator.Play("roBoots");
            LobbyManager.Inst().PlaySfxSound("equip_armor");
        }
        else if (slot == Player.EQUIP.eWeapone) {
            WebServer.stItem item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponMelee);
            if (item.nIndex != 0) {
                SetEqip(Player.EQUIP.eWeapone, "Unit/" + DataManager.Inst().GetEquipItemData(item.nIndex, 1).ID);
            }
            // A new weapon object was created, so its in-hand pose is captured again.
            _mainWeapon = DataManager.Inst().GetEquipItemData(item.nIndex, 1);

            if (_equip.ContainsKey(Player.EQUIP.eWeapone) && _equip[Player.EQUIP.eWeapone] != null) {
                m_vHideWeaponePos[0] = _equip[Player.EQUIP.eWeapone].transform.localPosition;
                m_vHideWeaponeAngle[0] = _equip[Player.EQUIP.eWeapone].transform.localEulerAngles;
                m_TransHideWeapone[0] = _equip[Player.EQUIP.eWeapone].transform.parent;
            }

            // OnWeaponChange is called only when the sub weapon is the one currently in hand.
            if (_currentWeaponSlot != Player.EQUIP.eWeapone) {
                LobbyManager.Inst().m_Equipment.OnWeaponChange();
            }
            _animator.Play("roMelee");
            // AnimationType 2 selects the hammer sound. Any other value selects the sword sound.
            if (_mainWeapon.AnimationType == 2) {
                LobbyManager.Inst().PlaySfxSound("equip_hammer");
            }
            else {
                LobbyManager.Inst().PlaySfxSound("equip_sword");
            }
        }
        else if (slot == Player.EQUIP.eSubWeapone) {
            WebServer.stItem item = GD.GetEquipSlot(EQUIP_ITEM_TYPE.WeaponRange);
            STRUCT_EQUIPITEM equipitem = DataManager.Inst().GetEquipItemData(item.nIndex, 1);
            // Unlike the other slots, SetEqip runs here without an empty check. The old object is
            // always destroyed first.
            SetEqip(Player.EQUIP.eSubWeapone, "Unit/" + equipitem.ID);
            _subWeapon = DataManager.Inst().GetEquipItemData(item.nIndex, 1);

            if (_equip.ContainsKey(Player.EQUIP.eSubWeapone) && _equip[Player.EQUIP.eSubWeapone] != null) {
                m_vHideWeaponePos[1] = _equip[Player.EQUIP.eSubWeapone].transform.localPosition;
                m_vHideWeaponeAngle[1] = _equip[Player.EQUIP.eSubWeapone].transform.localEulerAngles;
                m_TransHideWeapone[1] = _equip[Player.EQUIP.eSubWeapone].transform.parent;
            }

            if (_currentWeaponSlot != Player.EQUIP.eSubWeapone) {
                LobbyManager.Inst().m_Equipment.OnWeaponChange();
            }


            // HideOffset 2, 3 and 4 select the bow, rifle and launcher states, and 3 and 4 share
            // the rifle sound. Any other value plays idle with no sound.
            if (equipitem.HideOffset == 2) {
                _animator.Play("roBow");
                LobbyManager.Inst().PlaySfxSound("equip_bow");
            }
            else if (equipitem.HideOffset == 3) {
                _animator.Play("roRifle");
                LobbyManager.Inst().PlaySfxSound("equip_rifle");
            }
            else if (equipitem.HideOffset == 4) {
                _animator.Play("roLauncher");
                LobbyManager.Inst().PlaySfxSound("equip_rifle");
            }
            else {
                _animator.Play("roIlde");
            }
        }
        SetEquipLayer();
    }

    /// <summary>
    /// Moves the chosen slot's weapon back under its recorded parent and pose, and stows the other
    /// weapon on the dummy using FN offset tables indexed by that weapon's HideOffset. Example:
    /// melee chosen and sub HideOffset 3 puts the sub weapon at HIDEWEAPONE_OFFSET_POS[3]. Any
    /// other slot only updates _currentWeaponSlot.
    /// </summary>
    public void SetWeapon(Player.EQUIP slot) {
        if (_animator == null) {
            return;
        }
        _currentWeaponSlot = slot;
        if (slot == Player.EQUIP.eWeapone) {
            if (_equip.ContainsKey(Player.EQUIP.eWeapone) && _equip[Player.EQUIP.eWeapone] != null) {
                // Setting parent keeps the world position, so the local position and angles set
                // next are what actually place the weapon.
                _equip[Player.EQUIP.eWeapone].transform.parent = m_TransHideWeapone[0];
                _equip[Player.EQUIP.eWeapone].transform.localPosition = m_vHideWeaponePos[0];
                _equip[Player.EQUIP.eWeapone].transform.localEulerAngles = m_vHideWeaponeAngle[0];
            }
            if (_equip.ContainsKey(Player.EQUIP.eSubWeapone) && _equip[Player.EQUIP.eSubWeapone] != null) {
                _equip[Player.EQUIP.eSubWeapone].transform.parent = m_TransDummyWeapone;
                _equip[Player.EQUIP.eSubWeapone].transform.localPosition = FN.HIDEWEAPONE_OFFSET_POS[_subWeapon.HideOffset];
                _equip[Player.EQUIP.eSubWeapone].transform.localEulerAngles = FN.HIDEWEAPONE_OFFSET_ANGLE[_subWeapon.HideOffset];
            }
        }
        else if (slot == Player.EQUIP.eSubWeapone) {
            if (_equip.ContainsKey(Player.EQUIP.eSubWeapone) && _equip[Player.EQUIP.eSubWeapone] != null) {
                _equip[Player.EQUIP.eSubWeapone].transform.parent = m_TransHideWeapone[1];
                _equip[Player.EQUIP.eSubWeapone].transform.localPosition = m_vHideWeaponePos[1];
                _equip[Player.EQUIP.eSubWeapone].transform.localEulerAngles = m_vHideWeaponeAngle[1];
            }
            if (_equip.ContainsKey(Player.EQUIP.eWeapone) && _equip[Player.EQUIP.eWeapone] != null) {
                _equip[Player.EQUIP.eWeapone].transform.parent = m_TransDummyWeapone;
                _equip[Player.EQUIP.eWeapone].transform.localPosition = FN.HIDEWEAPONE_OFFSET_POS[_mainWeapon.HideOffset];
                _equip[Player.EQUIP.eWeapone].transform.localEulerAngles = FN.HIDEWEAPONE_OFFSET_ANGLE[_mainWeapon.HideOffset];
            }
        }
    }

    /// <summary>
    /// Drives the "State" integer parameter. For any state except eIdle1, it schedules a return to
    /// idle after the length of the state layer 0 reports at call time. Example: length 1.5 at
    /// Time.time 20 gives _idleTime 21.5.
    /// </summary>
    public void PlayAnimation(Player.ANIMATION ani) {
        if (_animator == null) {
            return;
        }
        _animator.SetInteger("State", (int)ani);

        if (ani != Player.ANIMATION.eIdle1) {
            AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
            _idleTime = Time.time + info.length;
        }

        _currentAnimation = ani;
    }

    Animator LoadBone(string strBone) {
        // The name is turned into the path "Unit/Base/<name>". The instance is created under
        // _trans at zero position and angles and given the prefab's scale.
        strBone = string.Format("Unit/Base/{0}", strBone);
        GameObject go = ResourcesManager.Load(strBone);
        GameObject bone = FN.CreateGameObject(_trans, go, Vector3.zero, Vector3.zero);
        bone.transform.localScale = go.transform.localScale;
        _transBone.Clear();
        // The map is rebuilt from the whole subtree, including this object and anything already
        // attached.
        BuildTransBone(_trans);

        if (_transBone.ContainsKey("Dummy_weaponequip")) {
            m_TransDummyWeapone = _transBone["Dummy_weaponequip"];
        }
        // Returns null when the skeleton prefab has no Animator.
        return bone.GetComponent<Animator>();
    }

    /// <summary>
    /// Walks the subtree in post-order, children before their parent. Dictionary.Add throws on a
    /// repeated name.
    /// </summary>
    void BuildTransBone(Transform trans) {
        for (int i = 0; i < trans.childCount; ++i) {
            BuildTransBone(trans.GetChild(i));
        }

        _transBone.Add(trans.name, trans);
    }

    /// <summary>
    /// Destroys the slot's previous object first and leaves a null entry. If the new prefab loads,
    /// only its first SkinnedMeshRenderer is used; if it has none, only its first MeshRenderer. A
    /// prefab with neither leaves the slot null.
    /// </summary>
    void SetEqip(Player.EQUIP slot, string strPrfb) {
        if (_equip.ContainsKey(slot)) {
            FN.DestroyObject(_equip[slot]);
            _equip[slot] = null;
        }

        GameObject go = ResourcesManager.Load(strPrfb);
        if (go == null) {
            return;
        }

        SkinnedMeshRenderer[] mf = go.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < mf.Length; ++i) {
            GameObject node = FN.CreateGameObject(_trans, mf[i].gameObject, Vector3.zero, Vector3.zero);
            _equip[slot] = node;

            SkinnedMeshRenderer n = node.GetComponent<SkinnedMeshRenderer>();
            Transform[] tf = new Transform[mf[i].bones.Length];
            for (int j = 0; j < n.bones.Length; ++j) {
                // Each source bone is looked up by name among this skeleton's transforms, so the
                // mesh deforms with the lobby skeleton. A bone name that is not in the map throws.
                tf[j] = _transBone[mf[i].bones[j].name];
            }
            n.rootBone = _transBone[mf[i].rootBone.name];
            n.bones = tf;
            return;
        }

        MeshRenderer[] meshf = go.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < meshf.Length; ++i) {
            // A rigid mesh is attached under the skeleton bone whose name matches the renderer's
            // parent in the prefab.
            GameObject node = FN.CreateGameObject(_transBone[meshf[i].transform.parent.name], meshf[i].gameObject, Vector3.zero, Vector3.zero);

            _equip[slot] = node;

            FN.CopyTransform(meshf[i].transform, node.transform);
            break;
        }

    }

    // Update is called once per frame
    void Update () {
        // Fires once, because _idleTime is reset to 0 before PlayAnimation(eIdle1), and that call
        // does not schedule a new one.
        if (_idleTime != 0 && _idleTime < Time.time) {
            _idleTime = 0.0f;
            PlayAnimation(Player.ANIMATION.eIdle1);
        }

        // Any touch, or an active NGUI touch, pushes the doze check ten seconds out.
        if (Input.touchCount != 0 || UICamera.currentTouch != null) {
            lastEventTime = Time.time + 10.0f;
        }
        if (lastEventTime < Time.time) {
            // RandomRange(0, 100) returns 0 to 99, so values below 40 give a 40% chance. The timer
            // is reset either way, so while untouched the check repeats every ten seconds.
            if (Random.RandomRange(0, 100) < 40) {
                _animator.Play("roDoze");
            }
            lastEventTime = Time.time + 10.0f;
        }
    }

    void OnDrag(Vector2 delta)
    {
        float rotateSpeed = 1.0f;
        // Clearing the click notification stops the end of a drag from also firing OnClick.
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
        // Left-multiplying rotates the model about its parent's Y axis. Example: delta.x 10 turns
        // it by -5 degrees.
        _trans.localRotation = Quaternion.Euler(0f, -0.5f * delta.x * rotateSpeed, 0f) * _trans.localRotation;
    }

    void OnClick() {
        PlayAnimation();
    }
}
