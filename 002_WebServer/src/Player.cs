/*
 * Runs one battlefield unit: a user controlled by a person, a bot user (mob at or above
 * FN.MAX_USER, driven by AIUserProc), or a monster or tower (driven by AIProc). InitUserInfo or
 * InitMonserInfo must run first. Each of them calls InitData, loads the visual and its bone map,
 * attaches equipment, clones materials and computes stats. Every frame, Update blends the body
 * yaw, moves the local unit from moveDir and other units toward the m_MoveTarget set by MSG_Move,
 * fires animation timers and ticks HP regeneration; LateUpdate then writes the spine pose. Damage
 * enters through SetDamage and is applied after a weapon-dependent delay by SetDamageEvent, which
 * also handles battle points, experience and death; RemoveMob tears the unit down. State is shared
 * through the GD and GameManager globals, and the cloned materials in m_EquipRender are written by
 * the hit flash, the invincibility blink and the target outline alike.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Shared;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Slot indices. They index m_EquipIitem (length eMax, so 7 slots) and key m_Equip, and
	/// SetMyPlayer treats slot i as bit 1 &lt;&lt; i of FN.MY_PLAYER_EQUIP_HIDE. UpdateEquip keeps
	/// ranged weapons in eSubWeapone by swapping the two weapon slots.
	/// </summary>
	public enum EQUIP
	{
		eHead = 0, eHelmet, eBody, eHand, eFoot, eWeapone, eSubWeapone, eMax
	}
	public enum PROP
	{
		/// <summary>
		/// Values run 0 to 7 in declaration order, and eMoveSpeed is pinned to 9, so the value 8
		/// has no name.
		/// </summary>
		eMaxHP = 0, eChargeHP, eMaxMP, eChargeMP, eDamage, eDefense, eAttackAgile, eCritical, eMoveSpeed = 9
	}
	/// <summary>
	/// PlayAnimation writes these values into the Animator integer parameter "State", so the
	/// numbers must match the controller's transitions. PlayAnimation also builds eAttack1 +
	/// m_AttackActionCnt, which only works because eAttack1 and eAttack2 are consecutive (40, 41).
	/// </summary>
	public enum ANIMATION
	{
		eNone = 0,
		eIdle1 = 1,
		eIdle2,
		eIdle3,
		eMoveFront = 10,
		eMoveAttack = 15,
		eJump = 20,
		eDeath1 = 30, eDeath2,
		eAttack1 = 40, eAttack2,
		eAim = 45, eFire,
		eSkill = 50

	}
	public enum ANIMATION_LOW
	{
		eNone = 0,
		eIdle1 = 1,
		eMove = 2,
		eJump = 20,
		eDeath1 = 30, eDeath2,
		eAttack1 = 40, eAttack2, eAttack3
	}

	public HUDInformation m_HUD;
	public Transform m_TransHUD;

	public bool IsActive = true;
	public float m_MoveSpeed = 2.0f;
	public float m_AttackSpeed = 1.0f;
	/// <summary>
	/// The speed UnitMove actually uses for other units. MSG_Move sets it to the direction speed
	/// scaled by remaining distance over total distance, so a unit that lags behind moves faster.
	/// </summary>
	float m_OperMoveSpeed = 2.0f;
	/// <summary>
	/// Backing store for the m_HP property; writes through m_HP can also revive m_Live.
	/// </summary>
	public int m_CuttHP = 1;
	public int m_MaxHP = 1;
	public float m_msgMoveTime = 0;

	public bool m_Move = false;
	/// <summary>
	/// The setter pushes the "Move" bool to the animator only for user units and only when the
	/// value changes. Code that writes m_Move directly, as InitMonserInfo and RemoveMob do, skips
	/// the animator.
	/// </summary>
	bool m_IsMove
	{
		set
		{
			if (m_Animator != null && m_Move != value && m_IsUser)
				m_Animator.SetBool("Move", value);
            m_Move = value;
		}
		get
		{
			return m_Move;
		}
	}

	bool m_Jump = false;
	/// <summary>
	/// Setting true always plays the "jump" sound, even when the unit is already jumping. The
	/// animator bool is only written when the value changes.
	/// </summary>
	public bool m_IsJump
	{
		set
		{
			if (m_Animator != null && m_Jump != value)
				m_Animator.SetBool("Jump", value);
			if(value)
			{
				GameManager.Inst().PlaySfxSoundPlayCheck("jump", m_Trans.localPosition, GD.MyPlayer == this);
			}
			m_Jump = value;
		}
		get
		{
			return m_Jump;
		}
	}
	/// <summary>
	/// Half of this value (2.75) is the small upward push that MyUnitMove and UnitMove give a
	/// grounded unit facing a one-tile step.
	/// </summary>
	float m_JumpStateMAXValue = 5.5f;
	/// <summary>
	/// Current vertical speed. It is lowered by 10 per second, down to -m_MaxDownSpeed in UnitMove
	/// and down to -10 for the local unit in Update; JumpEvent and the step check raise it.
	/// </summary>
	float m_JumpStateValue = -20.0f;

	Vector3 m_SrcAngle = Vector3.zero;
	public Vector3 m_DestAngle = Vector3.zero;

	public bool m_RecallMode = false;
	GameObject m_RecallSfx = null;
	public ushort m_Mob = 0;
	/// <summary>
	/// Zero means no owner. InitMonserInfo only checks the owner's life when this is nonzero, and
	/// ExpDisperse skips monsters with no owner.
	/// </summary>
	public ushort m_OwnerMob = 0; // 소환유닛의 마스터 유닛!!
	public ushort m_MonsterID = 0;
	public uint m_CreateTime = 0;
	public int m_ScoreMaxHP = 0;
	public float m_ScoreChargeHP = 0;
	public int m_ScoreMaxMP = 0;
	public float m_ScoreChargeMP = 0;
	public int ScoreAtk = 0;
	public int m_ScoreAtk
	{
		set
		{
			ScoreAtk = value;
		}
		get
		{
			return ScoreAtk;
		}
	}
	public int ScoreDefense = 0;
	/// <summary>
	/// For the main tower the getter triples the base, then removes 8% of the base for every 10
	/// units by which GD.m_WarRemainTime has fallen below FN.WAR_TIME, and never drops under the
	/// base. Example with base 100 and 100 elapsed: CutTime 10, CutPer 80, 300 - 80 = 220. While
	/// remaining time is at or above WAR_TIME, only the base is returned.
	/// </summary>
	public int m_ScoreDefense
	{
		set
		{
			ScoreDefense = value;
		}
		get
		{
			if (m_MonsterID == FN.TOWER_NO)
			{
				int DefenseValue = ScoreDefense * 3;
				if (GD.m_WarRemainTime < FN.WAR_TIME)
				{
					int CutTime = (FN.WAR_TIME - GD.m_WarRemainTime) / 10;
					int CutPer = CutTime * 8 * ScoreDefense / 100;
					DefenseValue -= CutPer;
					return (ScoreDefense >DefenseValue) ? ScoreDefense :DefenseValue;

				}
			}
			return ScoreDefense;
		}
	}
	public float m_ScoreSpeed = 0;
	public float m_ScoreAgile = 0;
	public float m_ScoreCritical = 0;
	public bool m_IsUser = false;
	/// <summary>
	/// A positive value also sets m_Live back to true. A zero value does not clear m_Live; the
	/// death paths clear it themselves.
	/// </summary>
	public int m_HP
	{
		set
		{
			m_CuttHP = value;
			if(m_CuttHP > 0 && !m_Live)
				m_Live = true;
		}
		get
		{
			return m_CuttHP;
		}
	}
    public Transform m_Trans;
	public Transform m_TransAngle;
	CharacterController m_CharController;
	Rigidbody m_Rigidbody;
	public Vector3 moveDir = Vector3.zero;
	public Vector3 m_MoveTarget = Vector3.zero;
	public Vector3 m_CreatePos = Vector3.zero;
	/// <summary>
	/// One instantiated object per slot, created by SetEqip. The value stays null when the prefab
	/// could not be loaded or attached, so readers check for null as well as for the key.
	/// </summary>
	Dictionary<EQUIP, GameObject> m_Equip = new Dictionary<EQUIP, GameObject>();
	public BoxCollider m_BoxCollder;
	public Vector3 m_BoxCollderSize;
	public Vector3 m_BoxCollderCenter;
	/// <summary>
	/// Parallel list: entry i holds the original shader of material i in m_EquipRender. This lets
	/// OnMyTarget(false) restore it, and UpdateMaterList always refills both lists together.
	/// </summary>
	List<Material> m_EquipRender = new List<Material>();
	List<Shader> m_EquipRenderShader = new List<Shader>();
	public float m_Radius;
	/// <summary>
	/// Keyed by unit ID. AddArrowEvnet keeps the first event for an ID and ignores later ones.
	/// </summary>
	Dictionary<ushort, ArrowEvent> m_ArrowCon;

	public AIProc m_AIProc;
	float m_UpdateAngleTime = 0.0f;
	public float m_SrcAddAngleX = 0;
	public float m_DestAddAngleX = 0;

	string m_MeleeHitSound = string.Empty;

	/// <summary>
	/// Yaw and pitch of the view relative to the body. UpdateUnitViewAngle sets source and target,
	/// and LateUpdate blends current from source to target over half a second.
	/// </summary>
	Vector2 m_SrcUnitView = Vector2.zero;
	Vector2 m_CurrUnitView = Vector2.zero;
	Vector2 m_DestUnitView = Vector2.zero;

	public Animator m_Animator;
	/// <summary>
	/// Animator layer indices; -1 when the layer is missing, in which case SetAnimation plays on
	/// the default layer only.
	/// </summary>
	int m_LowLayer = 0;
	int m_HighLayer = 0;
	AnimationSfx m_AnimatorSfx;


	GameObject m_MinimapIcon = null;
	GameObject m_UnitVisual;
	Transform m_TransUnitVisual;
	public ANIMATION m_AnimationCurrent;
	int m_AnimationType = 0;

	GameObject m_WeaponeSfx;
	GameObject m_WeaponeHitObject;
	GameObject m_SubWeaponeHitObject;

	GameObject m_BulletObject;
	string m_BulletHitSound;
	Transform m_TransBullet;
	GameObject m_HitObject;

	int m_AttackWeaponType = 0;
	public bool m_Live = true;
	public float m_SetMoveStopTime = 0;
	float m_SetIdleTime = 0;
	float m_SetAttackTime = 0;
	float m_SetMoveAniTime = 0;
	float m_AddAngleZData = 0;
	public int m_GridX;
	public int m_GridY;
	public int m_GridZ;
	public float m_AddAngleX = 0;
	/// <summary>
	/// For the local unit, a stored zero becomes -FN.USER_VIEW_ANGLE_CORRECTION, and the getter
	/// adds the correction back only in roof camera mode. So after setting 0, the getter returns 0
	/// in roof mode and -correction in any other mode. Other units store and return the value
	/// unchanged.
	/// </summary>
	public float m_AddAngleZ
	{
		set
		{
			if (m_Mob == GD.m_MyMob)
			{
				if (value == 0.0f)
					m_AddAngleZData = -FN.USER_VIEW_ANGLE_CORRECTION;
				else
					m_AddAngleZData = value;
			}
			else
				m_AddAngleZData = value;

		}
		get
		{
			if (m_Mob == GD.m_MyMob)
			{
				if (GameManager.Inst().m_CamMode == (int)GD.CAMERA_MODE.eROOF)
					return m_AddAngleZData + FN.USER_VIEW_ANGLE_CORRECTION;
				return m_AddAngleZData;
			}
			else
				return m_AddAngleZData;
		}
	}


	float m_UpdateUnitViewTime;

	Transform m_TransSpain = null;
	Transform m_TransDummyWeapone = null;

	/// <summary>
	/// Index 0 is the main weapon and index 1 the sub weapon. These hold each weapon's in-hand
	/// local position, angle and parent, captured right after equipping, so ShowWeapone can return
	/// a weapon from the holster to the hand.
	/// </summary>
	Vector3[] m_vHideWeaponePos = null;
	Vector3[] m_vHideWeaponeAngle = null;
	Transform[] m_TransHideWeapone = null;

	/// <summary>
	/// Card per slot, where CardIndex 0 means empty. UpdateEquip compares incoming cards against
	/// this array to rebuild only the slots that changed.
	/// </summary>
	STRUCT_CARD[] m_EquipIitem = null;
	public STRUCT_CARD[] EquipItem
	{
		get
		{
			return m_EquipIitem;
		}
	}


	public bool m_bStateMoveUP = false;
	public GameObject m_ShaodwObject;
	public string m_strName;
	public bool m_checkOverlap = false;
	public int m_Team;
	public Vector3 m_AddHeadPos;

	string m_strAimSound = string.Empty;
	string m_strAttackSound = string.Empty;
	AIUserProc m_UserAI;
	public int AttackWeaponType
	{
		get { return m_AttackWeaponType; }
	}

	public int m_BattleLevel = 0;
	public int m_BattleExp = 0;
	public int m_BattlePoint = 0;
	public int m_BattleUpdateExp = 0;
	public STRUCT_MONSTER m_stMonsterData;
	public float m_HitTime = 0;
	public long m_RegenTime = 0; // 유닛의 체력회복 시간

	/// <summary>
	/// Hover height from the monster's Move_Type. When nonzero, it raises the spawn point and every
	/// move target above the ground, keeps the shadow off, and makes RemoveMonster sink the body to
	/// the ground.
	/// </summary>
	private float m_FlayValue = 0;
	public int m_VisualInfo;
	public int m_DeadCount;

	public ushort m_ImprintMob = 0;
	public bool m_ImprintMode = false;
	/// <summary>
	/// Damage total per attacker, each entry with an expiry tick. ExpDisperse uses the entries that
	/// have not expired to decide who shares kill experience.
	/// </summary>
	Dictionary<int, STRUCT_AIAGGRO> m_ExpAggro;

	bool LOD_MODE = false;
	bool m_TnvincibilityMode = false;
	/// <summary>
	/// Server tick until which a user cannot be attacked (see IsAttack). While it runs, Update
	/// blinks _HitValue; m_TnvincibilityMode makes sure the flash is reset exactly once when the
	/// window ends.
	/// </summary>
	long m_TnvincibilityTick = 0;
	TowerEvent m_TowerEvent;
	GameObject ImprintSfx = null;
	float m_MoveTime;
	Vector3 m_MoveDir;
	Vector3 m_DestPos;
	float m_UpdateViewAngleTime;
	/// <summary>
	/// Set 0.2 seconds ahead when one hit exceeds 20% of max HP. LateUpdate then tilts the spine by
	/// up to 20 degrees, fading to zero.
	/// </summary>
	float m_CriticalHitTime;
	Vector3 m_oldPos;
	/// <summary>
	/// Next server tick at which SecEventTick runs; it advances by 3000 each time.
	/// </summary>
	long m_EventSecTick;
	/// <summary>
	/// Alternates between 0 and 1 so that an idle melee bot plays eAttack1 and eAttack2 in turn.
	/// </summary>
	int m_AttackActionCnt;
	float m_MaxDownSpeed = 10.0f;
	/// <summary>
	/// The animation that an eIdle1 request turns into. It becomes eAim while aiming and goes back
	/// to eIdle1 on fire, attack or a cancelling request.
	/// </summary>
	ANIMATION m_IdleAni = ANIMATION.eIdle1;
	/// <summary>
	/// Maps node name to Transform for the whole loaded visual. LoadNPC and LoadBone rebuild it,
	/// and SetEqip needs it to bind equipment to bones, so a visual must be loaded before
	/// equipping.
	/// </summary>
	Dictionary<string, Transform> m_TransBone = new Dictionary<string, Transform>();

	bool LOD
	{
		get
		{
			return LOD_MODE;
		}
		set
		{
			LOD_MODE = value;
		}
	}

	/// <summary>
	/// Clears the hit flash, forces idle, and disables the component so Update, LateUpdate and
	/// FixedUpdate stop. Nulling the animator afterwards makes later PlayAnimation calls return
	/// early, except for towers, whose calls go to TowerEvent first.
	/// </summary>
	public void GameOver()
	{
		for (int i = 0; i < m_EquipRender.Count; i++)
		{
			m_EquipRender[i].SetFloat("_HitValue", 0.0f);
		}
		PlayAnimation(ANIMATION.eIdle1, true);
		enabled = false;
		m_Animator = null;
	}
	/// <summary>
	/// Decides whether at_user may damage this unit; each test that fails returns false. Same team,
	/// dead, invincible or item layer, a donation monster hit by a non-user, a user in the spawn
	/// invincibility window, a tower hit by the main tower, or the main tower hit by a tower are
	/// all refused.
	/// </summary>
	public bool IsAttack(Player at_user)
	{
		if (m_Team == at_user.m_Team)
			return false;
		if (m_HP <= 0 || !m_Live)
			return false;
		// Gold and donation monsters sit on the unit item layer (set in InitMonserInfo), and
		// towers on the invincibility layer, so neither can be hit through this path.
		if (gameObject.layer == FN.LAYER_INVINCIBILITY ||
		   gameObject.layer == FN.LAYER_UNIT_ITEM)
			return false;
		if (!m_IsUser)
		{
			if (m_stMonsterData.Type == (int)FN.MONSTER_TYPE.DONATE)
			{
				if (at_user.m_IsUser == false)
					return false;
			}
		}
		if (m_IsUser)
		{
			// The window is set to 6000 ticks after a revive in UpdateUserInfo.
			if (m_TnvincibilityTick > FN.ServerTick)
				return false;
		}

		if (!m_IsUser && m_stMonsterData.Type == (int)FN.MONSTER_TYPE.TOWER)
		{
			if (at_user.m_MonsterID == FN.TOWER_NO) // 타워공격을 막음
				return false;
		}

		if (m_MonsterID == FN.TOWER_NO)
		{
			if (!at_user.m_IsUser && at_user.m_stMonsterData.Type == (int)FN.MONSTER_TYPE.TOWER) // 타워가 타워를 공격하는
				return false;
		}
		return true;
	}

	/// <summary>
	/// SetDamage uses this as the delay before a monster's melee hit lands; users always get 0
	/// here.
	/// </summary>
	public float GetBulletWait()
	{
		if (m_IsUser)
			return 0.0f;
		return (m_stMonsterData.BulletWait);
	}

	/// <summary>
	/// hideEquip actually acts as the show flag passed to GroupWeaponeShow. Because Faceshow is
	/// constant true, the flag is true unless the camera is in eMOVEFIX and the unit is not in
	/// move-up mode, and only in that case are the flagged slots hidden and the active weapon alone
	/// shown.
	/// </summary>
	public void SetMyPlayer()
	{
		bool Faceshow = true;
		int equipData = 0;
		bool hideEquip = (GameManager.Inst().m_CamMode != (int)GD.CAMERA_MODE.eMOVEFIX) || m_bStateMoveUP == Faceshow;
		// Slot i maps to bit 1 << i of the hide mask; for example eBody (2) is bit 4. The loop
		// covers slots 0 to eSubWeapone (6).
		for (int i = 0; i <= (int)EQUIP.eSubWeapone; i++)
		{
			equipData = 1 << i;
			if ((FN.MY_PLAYER_EQUIP_HIDE & equipData) != 0)
			{
				// 장비를 숨김!!
				GroupWeaponeShow((EQUIP)i, hideEquip);
			}
		}
		// 무기를 숨김!!
		if (!hideEquip)
		{
			// With the slots hidden, only the weapon matching the current attack type stays
			// visible: type 0 shows the main weapon, any other type shows the sub weapon.
			if (m_AttackWeaponType == 0)
			{
				GroupWeaponeShow(EQUIP.eWeapone, true);
				GroupWeaponeShow(EQUIP.eSubWeapone, false);
			}
			else
			{
				GroupWeaponeShow(EQUIP.eWeapone, false);
				GroupWeaponeShow(EQUIP.eSubWeapone, true);
			}
		}
	}

	/// <summary>
	/// m_ArrowCon and m_CharController must exist before InitData runs, because InitData clears the
	/// dictionary and sizes the controller.
	/// </summary>
	void Awake()
	{
		m_Trans = transform;
		m_ArrowCon = new Dictionary<ushort, ArrowEvent>();
		m_CharController = GetComponent<CharacterController>();

		InitData();
	}
	/// <summary>
	/// Turning the mode off destroys the effect. Turning it on creates the "Sfx/imprint" effect at
	/// head height only if none exists, so repeated calls keep a single effect.
	/// </summary>
	public void SetImprintMode(bool mode, ushort mob)
	{
		m_ImprintMode = mode;
		m_ImprintMob = mob;
		if(!m_ImprintMode)
		{
			if(ImprintSfx != null)
			{
				FN.DestroyObject(ImprintSfx);
				ImprintSfx = null;
			}
		}
		if(m_ImprintMode && ImprintSfx == null)
		{
			GameObject prefab = ResourcesManager.Load("Sfx/imprint");
			if(prefab != null)
				ImprintSfx = FN.CreateGameObject(m_Trans, prefab, m_AddHeadPos, Vector3.zero);
		}
	}
	/// <summary>
	/// Resets all per-spawn state so the same object can be initialized again. Both InitUserInfo
	/// and InitMonserInfo call it first. It also destroys any AIUserProc or AIProc, so those
	/// initializers must add them again.
	/// </summary>
	void InitData()
	{
		m_bStateMoveUP = false;



		m_EquipIitem = new STRUCT_CARD[(int)EQUIP.eMax];
		for (int i = 0; i < m_EquipIitem.Length; i++)
			m_EquipIitem[i].CardIndex = 0;

		moveDir = Vector3.down;
		m_MoveSpeed = FN.PLAYER_BASE_SPEED;
		m_OperMoveSpeed = m_MoveSpeed;
		m_MaxHP = 1;
		// Through the m_HP setter this also sets m_Live, since the value is positive.
		m_HP = 1;
		m_AddAngleX = 0;
		m_AddAngleZ = 0;
		m_SrcUnitView = Vector2.zero;
		m_CurrUnitView = Vector2.zero;
		m_DestUnitView = Vector2.zero;
		m_UpdateUnitViewTime = 0;
		m_Live = true;
        m_TransAngle = m_Trans;
		m_strAimSound = string.Empty;
		m_strAttackSound = string.Empty;

		m_FlayValue = 0.0f;
		m_HitTime = 0.0f;
		m_CreateTime = 0;
		m_MaxDownSpeed = 10;
		m_ImprintMob = 0;
		m_TowerEvent = null;
		m_ImprintMode = false;
		m_MeleeHitSound = string.Empty;
		ImprintSfx = null;
		if(m_RecallSfx != null)
		{
			FN.DestroyObject(m_RecallSfx);
			m_RecallSfx = null;
		}
		m_ArrowCon.Clear();
		if(m_UserAI != null)
		{
			Destroy(m_UserAI);
			m_UserAI = null;
		}
		if (m_AIProc != null)
		{
			Destroy(m_AIProc);
			m_AIProc = null;
		}
		m_BoxCollderSize = new Vector3(0.7f, 1.6f, 0.7f);
		m_BoxCollderCenter = new Vector3(0.0f, 0.8f, 0.0f);
		m_BoxCollder.size = new Vector3(0.7f, 1.6f, 0.7f);
		m_BoxCollder.center = new Vector3(0.0f, 0.8f, 0.0f);
		// Default footprint: half width 0.35 gives a controller radius of 0.30. m_Radius is the
		// half diagonal of the square footprint minus 0.1: sqrt(2 * 0.35²) = 0.495, minus 0.1
		// gives about 0.395.
		float x = m_BoxCollderSize.x * 0.5f;
		m_CharController.radius = x - 0.05f;
		m_CharController.height = 1.6f;
		m_CharController.center = new Vector3(0.0f, 0.8f, 0.0f);
		m_CharController.stepOffset = 0.5f;

		m_BattlePoint = 0;
		m_BattleLevel = 1;
		m_BattleExp = 0;
		m_BattleUpdateExp = 0;
		x *= x;
		x += x;
		x = Mathf.Sqrt(x);
		x -= 0.1f;
		m_Radius = x;
		m_TransBullet = null;
		m_HUD.gameObject.SetActive(true);
		m_HUD.UpdateLevel(m_BattleLevel);

		m_DeadCount = 0;
		// Stays null until a visual is loaded, so PlayAnimation does nothing before then.
		m_Animator = null;

		if(m_ExpAggro != null)
			m_ExpAggro.Clear();
		else
			m_ExpAggro = new Dictionary<int, STRUCT_AIAGGRO>();
	}
	/// <summary>
	/// Adds the point delta and floors the total at zero; for example 5 plus -12 gives 0.
	/// </summary>
	public void AddBattlePoint(int point)
	{
		m_BattlePoint += point;
		if (m_BattlePoint < 0)
			m_BattlePoint = 0;
	}
	public void RemoveExpAggro(ushort mob)
	{
		if (m_ExpAggro.ContainsKey(mob))
			m_ExpAggro.Remove(mob);
	}
	/// <summary>
	/// Each hit moves the attacker's expiry to 15000 ticks after the current server tick and adds
	/// the damage to the running total. The existing entry is read out, changed and stored back
	/// under the same key.
	/// </summary>
	public void AddExpAggro(ushort atkmob, int aggroPoint)
	{
		if (!m_ExpAggro.ContainsKey(atkmob))
		{
			STRUCT_AIAGGRO data = new STRUCT_AIAGGRO();
			data.updatetime = FN.ServerTick + 15000;
			data.point = aggroPoint;
			m_ExpAggro[atkmob] = data;
		}
		else
		{
			STRUCT_AIAGGRO data = m_ExpAggro[atkmob];
			data.updatetime = FN.ServerTick + 15000;
			data.point += aggroPoint;
			m_ExpAggro[atkmob] = data;
		}
	}
	/// <summary>
	/// Sends only the gain over the local m_BattleExp and sends nothing when the gain is negative;
	/// the local total is not updated here.
	/// </summary>
	public void SetMyExp(int level, int exp)
	{
		int AddExpValue = exp - m_BattleExp;

		if(AddExpValue < 0)
			return;

		NetMSGManager.MSG_BattleExp(m_Mob, AddExpValue);
	}
	/// <summary>
	/// Only users gain experience. The value is applied locally at once, but it is reported to the
	/// server only in batches of one fifth of the current level band. Example: level 3 at 1000 and
	/// level 4 at 1500 give a band of 500 and a batch of 100, so a report goes out when 100 unsent
	/// points pile up or the total reaches 1500.
	/// </summary>
	public void AddExp(int exp)
	{
		if (!m_IsUser)
			return;
	
		int maxLevelExp = DataManager.Inst().GetLevelUpExp(m_BattleLevel + 1);
		int minLevelExp = DataManager.Inst().GetLevelUpExp(m_BattleLevel);
		int NextLevelExp = (maxLevelExp - minLevelExp) / 5;
		// A next-level threshold that is not positive stops the method before any experience is
		// added.
		if (maxLevelExp <= 0)
			return;
		if (m_HP <= 0)
			return;
		if(exp > 0)
		{
			// The floating number is drawn only when the unit is on screen or is the local unit,
			// and not while GD.SfxFontStopTime is in the future.
			if(FN.IsInCameraAndScreenTile(GetTransFormBodyPos()) || GD.m_MyMob == m_Mob)
			{
				if(GD.SfxFontStopTime < Time.time)
				{
					GameObject prefab = ResourcesManager.Load("UI/ExpFont");
					if(prefab != null)
					{
						GameObject hud = FN.CreateGameObject(null, prefab , GetTransFormBodyPos(), Vector3.zero);
						if(hud != null)
						{
							HUDDamageFont font = hud.GetComponent<HUDDamageFont>();
							if(font != null)
							{
								font.HUDbuild();
								font.OnDamageDisplay(100, exp);
							}
						}
					}
				}
			}
		}
		m_BattleExp += exp;
		if(GD.m_MyMob == m_Mob)
		{
			UIManager.Inst().AddMyExp(exp);
			UIManager.Inst().UpdateBattleExp();
		}
		
		// For human slots (mob below FN.MAX_USER), only the local player's own unit goes on to
		// reporting. Bots continue, so the reporting client can send their experience.
		if (FN.MAX_USER > m_Mob)
		{
			if (GD.m_MyMob != m_Mob)
				return;
		}

		int EXPValue = m_BattleExp - m_BattleUpdateExp;

		// Not enough unsent experience for a batch and the next level not yet reached.
		if (EXPValue < NextLevelExp && m_BattleExp < maxLevelExp)
			return;
		// 내가 아니라면.. 서버에 경험치를 보내지 않는다.
		if (GD.m_ReportMob == GD.m_MyMob || GD.m_MyMob == m_Mob)
		{
			// When the reporting client sends a bot's experience, it first sends the bot's
			// position, HP and battle points as well.
			if (GD.m_ReportMob == GD.m_MyMob && GD.m_MyMob != m_Mob)
				NetMSGManager.MSG_UpdateMobInfo(m_Mob, m_MonsterID, GetTransFormLocalPos(), m_HP, m_BattlePoint);

			NetMSGManager.MSG_BattleExp(m_Mob, m_BattleExp);
		}
		// Marks everything up to now as reported, even on clients that sent nothing, so they do
		// not build up a backlog.
		m_BattleUpdateExp = m_BattleExp;
	}
	/// <summary>
	/// Units spawn or teleport onto a team's "Over" layer. After one second this polls every 0.1
	/// seconds until no solid collider other than itself lies within half the box width plus 0.1
	/// (0.45 for the default box), then moves the unit to the normal team layer. Towers switch at
	/// once. If the component is disabled, the loop ends without switching and m_checkOverlap stays
	/// true.
	/// </summary>
	IEnumerator CheckOverlap()
	{
		if (m_MonsterID == FN.TOWER_NO || m_MonsterID == FN.TUTORIAL_TOWER_NO)
		{
			if (gameObject.layer == LayerMask.NameToLayer("Versus1Over"))
				gameObject.layer = LayerMask.NameToLayer("Versus1");
			else if (gameObject.layer == LayerMask.NameToLayer("Versus2Over"))
				gameObject.layer = LayerMask.NameToLayer("Versus2");

			yield break;
		}
		m_checkOverlap = true;
		yield return new WaitForSeconds(1.0f);
		float radius = m_BoxCollderSize.x * 0.5f	+ 0.1f;
		// The overlap test looks at all three team layers and both "Over" layers.
		int makelayer = (1 << LayerMask.NameToLayer("Versus1")) | (1 << LayerMask.NameToLayer("Versus2")) |
						(1 << LayerMask.NameToLayer("Versus3")) |
						(1 << LayerMask.NameToLayer("Versus1Over")) | (1 << LayerMask.NameToLayer("Versus2Over"));
		while (enabled)
		{
			Collider[] hits = Physics.OverlapSphere(m_Trans.position, radius, makelayer);
			bool overlap = false;
			for (int i = 0; i < hits.Length; i++)
			{
				if (hits[i].isTrigger)
					continue;
				if (hits[i].gameObject == gameObject)
					continue;

				overlap = true;
				break;
			}
			if (!overlap)
			{
				if (gameObject.layer == LayerMask.NameToLayer("Versus1Over"))
					gameObject.layer = LayerMask.NameToLayer("Versus1");
				else if (gameObject.layer == LayerMask.NameToLayer("Versus2Over"))
					gameObject.layer = LayerMask.NameToLayer("Versus2");
				m_checkOverlap = false;
				yield break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	public GameObject GetBulletObject()
	{
		return m_BulletObject;
	}
	public string GetBulletHitSound()
	{
		return m_BulletHitSound;
	}

	/// <summary>
	/// Monsters have one hit effect; users choose the main weapon's effect for melee hits and the
	/// sub weapon's effect otherwise.
	/// </summary>
	public GameObject GetHitObject(bool _melee)
	{
		if (!m_IsUser)
			return m_HitObject;
		if (_melee)
			return m_WeaponeHitObject;
		return m_SubWeaponeHitObject;
	}


	/// <summary>
	/// Starts from the base stats in DataManager.m_BaseScore, adds every equipped card except the
	/// weapon slot that is not active (attack type 0 skips the sub weapon, type 1 skips the main
	/// weapon), then scales by battle level. Level 5 multiplies HP and HP charge by 1.4, attack by
	/// 1.32 and defense by 1.2; for example 1000 HP becomes 1400 and 200 attack becomes 264.
	/// </summary>
	public void UpdateScore()
	{
		m_ScoreMaxHP = DataManager.m_BaseScore.MAXHP;
		m_ScoreChargeHP = DataManager.m_BaseScore.CHARGEHP;
		m_ScoreMaxMP = DataManager.m_BaseScore.MAXMP;
		m_ScoreChargeMP = DataManager.m_BaseScore.CHARGEMP;
		m_ScoreAtk = DataManager.m_BaseScore.ATTACK;		//공격력
		m_ScoreDefense = DataManager.m_BaseScore.DEFENCE;	//방어력
		m_ScoreSpeed = DataManager.m_BaseScore.SPEED;		//속도
		m_ScoreAgile = DataManager.m_BaseScore.AGILE;		//민첩한정도
		m_ScoreCritical = DataManager.m_BaseScore.CRITICAL; //치명타

		// Accumulated in float and truncated back to int once all equipment has been added.
		float AttackPoint = (float)m_ScoreAtk;
		float MaxHPPoint = (float)m_ScoreMaxHP;
		float MaxMPPoint = (float)m_ScoreMaxMP;
		float DefensePoint = (float)m_ScoreDefense;

		for (int i = 0; i < m_EquipIitem.Length; i++)
		{
			if (m_AttackWeaponType == 0 && i == (int)EQUIP.eSubWeapone)
				continue;
			if(m_AttackWeaponType == 1 && i == (int)EQUIP.eWeapone)
				continue;
			if (m_EquipIitem[i].CardIndex == 0)
				continue;

			STRUCT_EQUIPITEM data = DataManager.Inst().GetEquipItemData(m_EquipIitem[i].CardIndex, m_EquipIitem[i].CardLevel);
			// Attack gains both the item's base Attack and its AddAtk bonus.
			AttackPoint += data.Attack;
			MaxHPPoint += (data.AddMaxHP);
			m_ScoreChargeHP += (data.AddChargeHP);
			MaxMPPoint += (data.AddMaxMP);
			m_ScoreChargeMP += (data.AddChargeMP);
			AttackPoint += (data.AddAtk);
			DefensePoint += (data.AddDefense);
			m_ScoreSpeed += (data.AddSpeed);
			m_ScoreAgile += (data.AddAgile);
			m_ScoreCritical += (data.AddCritical);
		}
		m_ScoreDefense = (int)DefensePoint;
		m_ScoreMaxMP = (int)MaxMPPoint;
		m_ScoreMaxHP = (int)MaxHPPoint;
		m_ScoreAtk = (int)AttackPoint;


		m_ScoreMaxHP = (int)(m_ScoreMaxHP * (1.0f + (m_BattleLevel - 1) * 0.1f));
		m_ScoreChargeHP = (int)(m_ScoreChargeHP * (1.0f + (m_BattleLevel - 1) * 0.1f));
		m_ScoreAtk = (int)(m_ScoreAtk * (1.0f + (m_BattleLevel - 1) * 0.08f));
		m_ScoreDefense = (int)(m_ScoreDefense * (1.0f + (m_BattleLevel - 1) * 0.05f));

		// Max HP is updated, but current HP is left unchanged here.
		m_MaxHP = m_ScoreMaxHP;

        // Speed score is scaled by 0.1 and agility by 0.04; for example agility 25 gives an attack
        // speed of 1.0.
        m_MoveSpeed = m_ScoreSpeed * 0.1f;
		m_AttackSpeed = m_ScoreAgile * 0.04f;
		if(GD.m_MyMob == m_Mob)
		{
			// The positive check avoids dividing by zero. A higher attack speed shortens the
			// long-press time in proportion; attack speed 2 halves it.
			if(m_AttackSpeed > 0.0f)
			{
				GD.ATTACK_PRESS_TIME = FN.LONG_ATTACK_PRESS_TIME / m_AttackSpeed;
			}
			UIManager.Inst().SetMyUnitData(false, m_ScoreMaxMP, m_ScoreChargeMP);
		}

	}

	void Start()
	{
		m_Rigidbody = GetComponent<Rigidbody>();
		moveDir = Vector3.down;
		m_MoveTarget = m_Trans.localPosition;
	}

	/// <summary>
	/// True while the unit has no HP, which blocks actions.
	/// </summary>
	public bool ActionLoock()
	{
		if (m_HP <= 0)
			return true;
		return false;
	}

	/// <summary>
	/// Dead units are ignored, so this can never revive; SetAIHP is the path that can.
	/// </summary>
	public void SetHP(int hp)
	{
		if (m_HP <= 0 || !m_Live)
			return;
		m_HP = hp;
		m_HUD.OnHPDisplay(m_HP, m_MaxHP);
	}
	/// <summary>
	/// A positive value on a dead unit revives it. Teams 0 and 1 go onto their "Over" layer until
	/// CheckOverlap finds free space; other teams keep their layer.
	/// </summary>
	public void SetAIHP(int hp)
	{
		if (m_HP <= 0 || !m_Live)
		{
			if (hp > 0)
			{
				m_Live = true;
				if (m_Team == 0)
				{
					gameObject.layer = LayerMask.NameToLayer("Versus1Over");
					StartCoroutine(CheckOverlap());
				}
				else if (m_Team == 1)
				{
					gameObject.layer = LayerMask.NameToLayer("Versus2Over");
					StartCoroutine(CheckOverlap());
				}
			}
		}
		m_HP = hp;
		m_HUD.OnHPDisplay(m_HP, m_MaxHP);
	}
	public Transform GetTransHUD()
	{
		return m_TransHUD;
	}

	/// <summary>
	/// Tests a point against an upright cylinder at the unit: its height must lie between the feet
	/// and the top of the box, and its horizontal distance must be below half the box width.
	/// Example with width 0.7 and height 1.6 at the origin: (0.2, 1, 0.2) is 0.283 away, which is
	/// below 0.35, so it hits.
	/// </summary>
	public bool FindCircleCollderUser(Vector3 pos)
	{
		Vector3 localpos = GetTransFormLocalPos();
		float loadAbtie = localpos.y + m_BoxCollderSize.y;
		if (loadAbtie < pos.y || localpos.y > pos.y)
			return false;
		pos.y = localpos.y;
		float length = Vector3.Distance(pos, localpos);
		float radius = m_BoxCollderSize.x * 0.5f;
		if (length < radius)
			return true;
		return false;
	}
	/// <summary>
	/// Converts the point into the unit's local space relative to the box center and checks each
	/// axis with strict bounds, so points exactly on a face are outside. With the default box a
	/// point hits only when its local height is between 0 and 1.6.
	/// </summary>
	public bool CheckBoxCollder(Vector3 pos)
	{
		pos = (m_Trans.InverseTransformPoint(pos) - m_BoxCollderCenter);
		float x = m_BoxCollderSize.x * 0.5f;
		float y = m_BoxCollderSize.y * 0.5f;
		float z = m_BoxCollderSize.z * 0.5f;

		if (pos.x < x && pos.x > -x && pos.y < y && pos.y > -y && pos.z < z && pos.z > -z)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A fixed 0.4-wide cube centered 1.2 above the pivot, independent of the body box size.
	/// </summary>
	public bool CheckHeadBoxCollder(Vector3 pos)
	{
		pos = (m_Trans.InverseTransformPoint(pos) - new Vector3(0, 1.2f, 0));
		float x = 0.2f;
		float y = 0.2f;
		float z = 0.2f;
		
		if (pos.x < x && pos.x > -x && pos.y < y && pos.y > -y && pos.z < z && pos.z > -z)
		{
			return true;
		}
		return false;
	}


	public void AddArrowEvnet(ushort UnitID, ArrowEvent arEvent)
	{
		if (m_ArrowCon.ContainsKey(UnitID))
			return;
		m_ArrowCon.Add(UnitID, arEvent);
	}

	/// <summary>
	/// Passing Vector3.zero as hitpos removes the entry without asking the arrow to delete itself
	/// at a hit point.
	/// </summary>
	public void RemoveArrowEvnet(ushort UnitID, Vector3 hitpos)
	{
		if (!m_ArrowCon.ContainsKey(UnitID))
			return;
		if (hitpos != Vector3.zero)
			m_ArrowCon[UnitID].DeleteArrow(hitpos);
		m_ArrowCon.Remove(UnitID);
	}

	public ArrowEvent GetArrowEvent(ushort UnitID)
	{
		if (!m_ArrowCon.ContainsKey(UnitID))
			return null;
		return m_ArrowCon[UnitID];
	}

	/// <summary>
	/// Applies a server snapshot of a user: level, team, revive, position for other units, and HP.
	/// A snapshot with positive HP for a unit at zero HP is treated as a respawn. A level change
	/// makes the stats be recomputed at the end.
	/// </summary>
	public void UpdateUserInfo(short type, STRUCT_USERINFO info)
	{
		if (type == 2 && m_HP == 0)
			return; // 현재 체력이 0이라면 서버의 체력정보를 받지 않는다. 서버의 데이터가 오기전의 상황
		if (m_BattleLevel < info.BattleLevel)
		{	//레벨업 되는 순간!!
			//수집정보!!
			if (GD.m_MyMob == m_Mob)
			{
				// The level is zero-padded to three digits, so level 7 gives "level007_complete".
				UAdbrix.UserSession(string.Format("level{0:000}_complete", info.BattleLevel));
				UAdbrix.Retention(string.Format("level{0:000}_complete", info.BattleLevel));
			}
		}
		
		bool levelChange = false;
		if (m_BattleLevel != info.BattleLevel)
			levelChange = true;
		
		m_BattleLevel = info.BattleLevel;
		// A level of zero or below is shown and used as 1.
		if (m_BattleLevel <= 0)
			m_BattleLevel = 1;
		m_HUD.UpdateLevel(m_BattleLevel);
		
		m_Team = info.Versus;
		if (m_HP <= 0 && info.Hp > 0)		//현재 체력이 0이고 부활을 하자!!!
		{
			// Respawn: move to the spawn point, grant 6000 ticks of invincibility, show the
			// effect, reset the animation, and put the unit on the "Over" layer until CheckOverlap
			// clears it.
			OnTeleport(info.Pos);
			m_TnvincibilityTick = FN.ServerTick + 6000;
			m_TnvincibilityMode = true;
			if(FN.IsInCameraAndScreen(m_Trans.localPosition))
			{
				GameObject prefab = ResourcesManager.Load("Sfx/regen");
				if(prefab != null)
				{
					GameObject sfx = FN.CreateGameObject(null, prefab, m_Trans.localPosition + new Vector3(0, -0.5f, 0), Vector3.zero);

					RemoveObjectTime removetime = sfx.GetComponent<RemoveObjectTime>();
					if(removetime == null)
					{
						removetime = sfx.AddComponent<RemoveObjectTime>();
						// The half-second lifetime is set only when the effect did not already
						// carry a RemoveObjectTime; if it did, that component's own timing is left
						// as it is.
						removetime.Reset(0.5f);
					}
				}
			}
			m_HP = info.Hp;
			PlayAnimation(ANIMATION.eIdle1, true);
			if (m_Team == 0)
			{
				gameObject.layer = LayerMask.NameToLayer("Versus1Over");
				StartCoroutine(CheckOverlap());
			}
			else if (m_Team == 1)
			{
				gameObject.layer = LayerMask.NameToLayer("Versus2Over");
				StartCoroutine(CheckOverlap());
			}

			GameManager.Inst().PlaySfxSoundPlayCheck("Respawn", m_Trans.localPosition, GD.MyPlayer == this);

			// Bots let their AI react to the respawn; a unit in move-up mode has its weapons
			// restored.
			if (m_UserAI != null)
				m_UserAI.OnRevive();
			if (m_bStateMoveUP)
				ShowWeapone((int)GD.ATTACK_WEAPONE.eMOVEUP);

			// Clears the view offset and turns body and view toward the team's configured start
			// angle.
			UpdateUnitViewAngle(0, 0);
			if (m_Team == 0)
			{
                SetTargetView(GD.m_ZoneData.TeamAAngle);
				UpdateAngle(GD.m_ZoneData.TeamAAngle);
			}
			else
			{
                SetTargetView(GD.m_ZoneData.TeamBAngle);
				UpdateAngle(GD.m_ZoneData.TeamBAngle);
			}
			// For the local unit, the camera snaps to the team angle and any held attack or
			// joystick input is cancelled. Other revived units have their HUD hidden.
			if (GD.m_MyMob == m_Mob)
			{
				if (m_Team == 0)
				{
                    GameManager.Inst().SetCameraEulerAngles(GD.m_ZoneData.TeamAAngle, true);
				}
				else
				{
                    GameManager.Inst().SetCameraEulerAngles(GD.m_ZoneData.TeamBAngle, true);
				}
				if (AttackEvent.m_ATTCK && AttackEvent.m_Inst != null)
					AttackEvent.m_Inst.EventCancel();
				if (JoyStickEvent.m_IsPress && JoyStickEvent.m_Inst != null)
					JoyStickEvent.m_Inst.EventCancel();
			}
			else
				HideHUD();
			m_Live = true;
		}
		else if (m_Mob != GD.m_MyMob)
			OnTeleport(info.Pos);

		// Max HP only grows from snapshots, so it always stays at or above the reported HP.
		if (m_MaxHP < info.Hp)
		{
			m_MaxHP = info.Hp;
		}
		m_HP = info.Hp;
		m_HUD.OnHPDisplay(m_HP, m_MaxHP);
		if (GD.m_MyMob == m_Mob)
		{
			UIManager.Inst().SetMyHP(m_HP, m_MaxHP);
			UIManager.Inst().UpdateBattleExp();
		}

		
		// Starts a layer check only when none is marked as running.
		if (!m_checkOverlap)
			StartCoroutine(CheckOverlap());

		if (levelChange)
		{ // 레벨업 되었다. 스텟과 점수를 다시 계산!!!
			UpdateScore();
		}
	}
	
	/// <summary>
	/// Keeps the visual hidden for the given time, then shows it and lets the tower event show its
	/// parts.
	/// </summary>
	IEnumerator ShowUnitVisual(float time)
	{
		yield return new WaitForSeconds(time);
		m_UnitVisual.SetActive(true);
		if (m_TowerEvent != null)
			m_TowerEvent.Show();
	}

	/// <summary>
	/// Grows the visual from 20% to 100% of Scale in half a second, then sets the exact final size.
	/// Example with Scale 1.5: it starts at 0.3 and is 0.9 at 0.25 seconds.
	/// </summary>
	IEnumerator ScaleEvent(float Scale)
	{
		Vector3 srcScale = new Vector3(0.2f * Scale, 0.2f * Scale, 0.2f * Scale);
		Vector3 destScale = new Vector3(1.0f * Scale, 1.0f * Scale, 1.0f * Scale);
		float playtime = 0.0f;
		while(playtime < 0.5f)
		{
			float tt = playtime * 2;
			m_TransUnitVisual.localScale = Vector3.Lerp(srcScale, destScale, tt);
			playtime += Time.deltaTime;
			yield return 0;
		}
		m_TransUnitVisual.localScale = destScale;
	}

	/// <summary>
	/// Sets up a monster or tower. It resets state, loads the table data for monster and level,
	/// places it at the home position, adds or reuses AIProc, picks the layer and HUD colors, loads
	/// the visual and animator, applies stats for the tower, summon or plain case, sizes the
	/// colliders, and plays the summon effects.
	/// </summary>
	public void InitMonserInfo(ushort mob, ushort ownermob, bool change, ushort monster, ushort level, ushort ownerlevel, int hp, Vector3 _homepos, int _team, uint createtime)
	{
		InitData();
		m_stMonsterData = DataManager.Inst().GetMonsterData(monster, level);
		m_FlayValue = m_stMonsterData.Move_Type;


		// Hovering monsters spawn at the higher of ground plus hover and requested height plus
		// hover. Example with ground 3, hover 2 and requested 4: max(5, 6) = 6.
		if(m_FlayValue != 0)
		{
			float worldHeight = WorldGeneraterManager.Inst().GetGroundHeight(_homepos) + m_FlayValue;
			float createHeight = _homepos.y + m_FlayValue;
			_homepos.y = Mathf.Max(worldHeight, createHeight);
		}
		
		m_CreatePos = _homepos;

		m_IsUser = false;
		m_Mob = mob;
		m_OwnerMob = ownermob;
		m_MonsterID = monster;
		m_Team = _team;
		m_HP = hp;
		m_CreateTime = createtime;
		m_MaxHP = m_stMonsterData.HP;
		if (m_stMonsterData.Type == (int)FN.MONSTER_TYPE.GOLD || m_stMonsterData.Type == (int)FN.MONSTER_TYPE.DONATE)
		{
			m_HUD.SetItem(true);
		}
		else
		{
			m_HUD.SetItem(false);
		}
		m_HUD.OnHPDisplay(m_HP, m_MaxHP);
		// HP bar color 0 marks the local player's own summon, 1 an ally and 2 an enemy.
		if (GD.m_MyMob == ownermob)
		{
			m_HUD.OnHPColor(0);
		}
		else
		{
			if (GD.m_MyPlayer.m_Team == _team)
			{
				m_HUD.OnHPColor(1);
			}
			else
			{
				m_HUD.OnHPColor(2);
			}
		}
		// The controller is disabled around the direct position write, the same pattern OnTeleport
		// uses.
		m_CharController.enabled = false;
		m_MoveTarget = m_Trans.localPosition = _homepos;
		m_CharController.enabled = true;

		m_AddHeadPos = new Vector3(0, m_stMonsterData.Stature, 0);
		m_TransHUD.localPosition = m_AddHeadPos;


		if (m_AIProc == null)
			m_AIProc = gameObject.AddComponent<AIProc>();
		m_AIProc.InitData(ownermob, this, m_stMonsterData, _homepos, createtime);
		Player MyMob = GameManager.Inst().FindMob(ownermob);
		if (m_stMonsterData.Type == (int)FN.MONSTER_TYPE.DONATE)
		{
			m_MaxDownSpeed = 2.0f;
		}
		// Gold and donation monsters become pickup items, and towers become unhittable through
		// IsAttack. Other monsters of teams 0 and 1 start on the "Over" layer, and any other team
		// goes to "Versus3".
		if (m_stMonsterData.Type == (int)FN.MONSTER_TYPE.GOLD || m_stMonsterData.Type == (int)FN.MONSTER_TYPE.DONATE)
		{
			gameObject.layer = FN.LAYER_UNIT_ITEM;
			m_HUD.SetNameColor(m_IsUser, true, false);
		}
		else if (monster == FN.TOWER_NO || monster == FN.DEFENCE_TOWER_NO || monster == FN.TUTORIAL_TOWER_NO)
		{
			gameObject.layer = LayerMask.NameToLayer("Invincibility");
			if (GD.m_MyPlayer == null || GD.m_MyPlayer.m_Team == _team)
				m_HUD.SetNameColor(m_IsUser, true, false);
			else
				m_HUD.SetNameColor(m_IsUser, false, false);
		}
		else
		{
			if (_team == 0)
			{
				if (monster != FN.TOWER_NO && monster != FN.TUTORIAL_TOWER_NO)
				{
					gameObject.layer = LayerMask.NameToLayer("Versus1Over");
					StartCoroutine(CheckOverlap());
				}
				else
					gameObject.layer = LayerMask.NameToLayer("Versus1");
			}
			else if (_team == 1)
			{
				if (monster != FN.TOWER_NO && monster != FN.TUTORIAL_TOWER_NO)
				{
					gameObject.layer = LayerMask.NameToLayer("Versus2Over");
					StartCoroutine(CheckOverlap());
				}
				else
					gameObject.layer = LayerMask.NameToLayer("Versus2");
			}
			else
				gameObject.layer = LayerMask.NameToLayer("Versus3");

			if (GD.m_MyPlayer == null || GD.m_MyPlayer.m_Team == _team)
				m_HUD.SetNameColor(m_IsUser, true, false);
			else
				m_HUD.SetNameColor(m_IsUser, false, false);

			// Add Aggro Event
			if (MyMob != null)
			{
				for (int i = 0; i < GD.m_TowerPlayer.Length; i++)
				{
					Player tower = GD.m_TowerPlayer[i];
					if (tower == null)
						continue;
					if (tower.m_Team != MyMob.m_Team)
					{
						if (tower.m_AIProc != null)
						{
							float length = FN.UnitDistance(MyMob, tower);
							if(length < tower.m_stMonsterData.Sigth)
								tower.m_AIProc.AddAiAggro(ownermob, m_stMonsterData.Attack);
						}
					}
				}
			}
		}
		if (monster != 0)
		{
			// Without a localized name, the label becomes the table ID followed by the mob number,
			// for example "slime" and 42 give "slime42".
			string name = Localization.Get(m_stMonsterData.NameID);
			if (name != null)
				UpdateName(string.Format("{0}", name));
			else
				UpdateName(string.Format("{0}{1}", m_stMonsterData.ID, m_Mob));
		}

		// Tower visuals are chosen by team relative to the local player, one prefab for team 2.
		// The TowerEvent on the visual then receives every PlayAnimation call.
		if (monster == FN.TOWER_NO || monster == FN.TUTORIAL_TOWER_NO)
		{
			if (_team == 2) {
				m_UnitVisual = LoadNPC("tower_non");
			} else {
				if (GD.m_MyPlayer.m_Team == _team)
					m_UnitVisual = LoadNPC("tower_blue");
				else
					m_UnitVisual = LoadNPC("tower_red");
			}
			m_Animator = m_UnitVisual.GetComponent<Animator>();
			m_TowerEvent = m_UnitVisual.GetComponent<TowerEvent>();
			m_TowerEvent.CreateEvent(mob, createtime, _team, gameObject, m_Animator, m_AIProc);
			m_TowerEvent.UpdateHP(hp, m_MaxHP);
			m_MinimapIcon = UIManager.Inst().AddMinimapIcon(this);
			// In tower mode an untouched tower, once the war has started (GD.m_WarWatingTime
			// passed) and while GD.m_WarRemainTime is above FN.WAR_TIME, stays hidden for 8
			// seconds; a changed tower stays hidden for 3. In other modes only the 8-second case
			// applies.
			if (GD.m_ZoneData.Mode == (int)GD.ZONE_MODE.eTOWER)
			{
				if (GD.m_WarRemainTime > FN.WAR_TIME && m_MaxHP == m_HP && GD.m_WarWatingTime < FN.ServerTick)
				{
					m_UnitVisual.SetActive(false);
					StartCoroutine(ShowUnitVisual(8.0f));
				}
				else if (change)
				{
					m_UnitVisual.SetActive(false);
					StartCoroutine(ShowUnitVisual(3.0f));
				}
			}
			else
			{
				if (m_MaxHP == m_HP && GD.m_WarWatingTime < FN.ServerTick)
				{
					m_UnitVisual.SetActive(false);
					StartCoroutine(ShowUnitVisual(8.0f));
				}
			}

		}
		else if(monster == FN.DEFENCE_TOWER_NO)
		{
			if(GD.MyPlayer.m_Team == _team)
				m_UnitVisual = LoadNPC("regen_blue");
			else
				m_UnitVisual = LoadNPC("regen_red");
			m_Animator = m_UnitVisual.GetComponent<Animator>();
		}
		else
		{
			m_UnitVisual = LoadNPC(m_stMonsterData.ID);
			m_Animator = m_UnitVisual.GetComponent<Animator>();
		}
		m_TransUnitVisual = m_UnitVisual.transform;
		m_TransUnitVisual.localScale = new Vector3(m_stMonsterData.Scale, m_stMonsterData.Scale, m_stMonsterData.Scale);
		// The summon effect plays only when the spawn point is on screen. It appears at the
		// "bsummon" bone when the visual has one, otherwise half a unit below the hover height,
		// and it lives 3 seconds while the body grows in.
		if (m_stMonsterData.Summon_sfx.Equals(string.Empty) == false)
		{	// 몬스터 소환이펙트 추가
			if(FN.IsInCameraAndScreen(m_CreatePos))
			{
				GameObject prefab = ResourcesManager.Load(string.Format("Sfx/{0}", m_stMonsterData.Summon_sfx));
				if (prefab != null)
				{
					GameObject sfx = null;
					if(m_TransBone.ContainsKey("bsummon"))
					{
						sfx = FN.CreateGameObject(null, prefab, m_TransBone["bsummon"].position, Vector3.zero);
					}
					else
					{
						sfx = FN.CreateGameObject(null, prefab, _homepos + new Vector3(0, -0.5f + m_stMonsterData.Move_Type, 0), Vector3.zero);
					}
					RemoveObjectTime removetime = sfx.GetComponent<RemoveObjectTime>();
					if(removetime == null)
						removetime = sfx.AddComponent<RemoveObjectTime>();
					removetime.Reset(3.0f);

					m_TransUnitVisual.localScale = new Vector3(0.2f, 0.2f, 0.2f);
					StartCoroutine(ScaleEvent(m_stMonsterData.Scale));
				}
			}
		}

		// GetLayerIndex returns -1 for a missing layer, and monsters without an animator get -1 on
		// purpose so that SetAnimation falls back.
		if (m_Animator != null)
		{
			m_LowLayer = m_Animator.GetLayerIndex("Low Layer");
			m_HighLayer = m_Animator.GetLayerIndex("Higt Layer");
		}
		else
		{
			m_LowLayer = -1;
			m_HighLayer = -1;
		}

		m_vHideWeaponePos = new Vector3[2] { Vector3.zero, Vector3.zero };
		m_vHideWeaponeAngle = new Vector3[2] { Vector3.zero, Vector3.zero };
		m_TransHideWeapone = new Transform[2];
		if (m_Equip.ContainsKey(EQUIP.eWeapone) && m_Equip[EQUIP.eWeapone] != null)
		{
			m_vHideWeaponePos[0] = m_Equip[EQUIP.eWeapone].transform.localPosition;
			m_vHideWeaponeAngle[0] = m_Equip[EQUIP.eWeapone].transform.localEulerAngles;
			m_TransHideWeapone[0] = m_Equip[EQUIP.eWeapone].transform.parent;
		}
		if (m_Equip.ContainsKey(EQUIP.eSubWeapone) && m_Equip[EQUIP.eSubWeapone])
		{
			m_vHideWeaponePos[1] = m_Equip[EQUIP.eSubWeapone].transform.localPosition;
			m_vHideWeaponeAngle[1] = m_Equip[EQUIP.eSubWeapone].transform.localEulerAngles;
			m_TransHideWeapone[1] = m_Equip[EQUIP.eSubWeapone].transform.parent;
		}


		// ShowWeapone returns at once for non-users, so this call has no effect for monsters.
		ShowWeapone(0);

		PlayAnimation(Player.ANIMATION.eIdle1);
		if (m_TransBone.ContainsKey("fire"))
			m_TransBullet = m_TransBone["fire"];
		else
			m_TransBullet = null;



        
        m_ScoreMaxHP = hp;
        m_ScoreChargeHP = 0;
        m_ScoreMaxMP = 1;
        m_ScoreChargeMP = 1;
		// Towers, and monsters whose OpenGrade is 0, scale attack, defense and max HP by the map
		// level's towerhp factor. Summons scale by owner level, +5% attack and +10% HP per level
		// above 1; for example Attack 100 and HP 500 at owner level 5 become 120 and 700.
		// Everything else takes table values.
		if (monster == FN.TOWER_NO || monster == FN.TUTORIAL_TOWER_NO || m_stMonsterData.OpenGrade == 0)
		{
			STRUCT_USERGRADE UserGrade = DataManager.Inst().GetUserGradeData(GD.m_MapLevel);
			m_ScoreAtk = (int)(m_stMonsterData.Attack * UserGrade.towerhp);
			m_ScoreDefense = (int)(m_stMonsterData.Defense * UserGrade.towerhp);
			m_MaxHP = (int)(m_stMonsterData.HP * UserGrade.towerhp);
			m_HUD.OnHPDisplay(m_HP, m_MaxHP);
		}
		else if (ownerlevel > 0)
		{	// 일반 유닛의 계산식은 몬스터 파일을 따른다
			m_ScoreAtk = (int)(m_stMonsterData.Attack * (1.0f + (ownerlevel - 1) * 0.05f));
			m_MaxHP = (int)(m_stMonsterData.HP * (1.0f + (ownerlevel - 1) * 0.1f));
		}
		else
		{
			m_ScoreAtk = m_stMonsterData.Attack;
			m_ScoreDefense = m_stMonsterData.Defense;
		}

		m_MoveSpeed = m_ScoreSpeed = m_stMonsterData.Move_Speed;
		m_ScoreAgile = 0;
		m_BulletObject = null;
		if (m_stMonsterData.Bullet.Equals(string.Empty) == false)
			m_BulletObject = ResourcesManager.Load(string.Format("sfx/{0}", m_stMonsterData.Bullet));
		UpdateMaterList();
		// Only towers get a team tint: white for team 2, blue for the local player's team, red
		// otherwise.
		if (monster == FN.TOWER_NO || monster == FN.TUTORIAL_TOWER_NO)
		{	// 타워몬스터만 팀 쉐이터 적용!!
			Color teamColor = Color.white;
			if(_team == 2)
				teamColor = Color.white;
			else if(_team == GD.m_MyPlayer.m_Team)
				teamColor = Color.blue;
			else
				teamColor = Color.red;

			for (int i = 0; i < m_EquipRender.Count; i++)
				m_EquipRender[i].SetColor("_TeamColor", teamColor);
		}

		m_BoxCollderSize = new Vector3(m_stMonsterData.Size,
										m_stMonsterData.Height,
										m_stMonsterData.Size);

		// Short monsters get a step offset equal to their height and a controller exactly as tall
		// as their box. Taller ones step up to 1.6 and are centered at half height; for example
		// height 1.0 gives center 0.5.
		if (m_stMonsterData.Height < 1.6f)
		{
			m_CharController.stepOffset = m_stMonsterData.Height;
			m_BoxCollder.center = m_CharController.center = m_BoxCollderCenter = new Vector3(0, m_stMonsterData.Height / 2, 0);
			m_CharController.height = m_stMonsterData.Height;
		}
		else
		{
			m_CharController.stepOffset = 1.6f;
			m_BoxCollder.center = m_CharController.center = m_BoxCollderCenter = new Vector3(0, m_BoxCollderSize.y / 2, 0);
			m_CharController.height = m_CharController.center.y * 2;
		}
		m_BoxCollder.size = m_BoxCollderSize;


		// Unlike InitData, no 0.1 is taken off m_Radius here. Size 1.0 gives a controller radius
		// of 0.45 and an m_Radius of about 0.707.
		float radius = m_BoxCollderSize.x * 0.5f;
		m_CharController.radius = radius - 0.05f; // 아래쪽 바닥이랑 계산되지 않는 반경을 계산!!

		radius *= radius;
		radius += radius;
		radius = Mathf.Sqrt(radius);
		m_Radius = radius;

		if (MyMob != null)
			SetAngle(MyMob.GetViewAngle());
		
		if(monster == FN.TOWER_NO || monster == FN.TUTORIAL_TOWER_NO)
			m_HUD.UpdateLevel(0);
		else
			m_HUD.UpdateLevel(level);
		// 전투시 떨어지는 bullet  hit sfx를 등록합니다
		m_HitObject = null;
		if (m_stMonsterData.Effect_Blow.Equals(string.Empty) == false)
			m_HitObject = ResourcesManager.Load(string.Format("sfx/{0}", m_stMonsterData.Effect_Blow));

		if (m_stMonsterData.Summon_Sound.Equals(string.Empty) == false)
		{
			GameManager.Inst().PlaySfxSoundPlayCheck(m_stMonsterData.Summon_Sound, _homepos, false);
		}
		// Written through the field, not the m_IsMove property, so the animator "Move" bool is not
		// touched.
		m_Move = true;
		m_ShaodwObject.SetActive(false);
		//TowerMode  소환수의 존재 유호를 판단!!
		Player MyUnit = GameManager.Inst().FindMob(m_OwnerMob);
		// A summon whose owner is missing or dead is handed to AIProc.RemoveSet right after it
		// spawns.
		if (m_OwnerMob != 0)
		{
			if (MyUnit == null || MyUnit.m_HP <= 0)
			{
				m_AIProc.RemoveSet();
			}
		}
	}
	/// <summary>
	/// Hides the HUD and removes the monster after a delay. Gold and donation monsters go at once;
	/// hovering monsters sink from hover height to the ground over 2 seconds; others wait Waittime.
	/// Equipment, minimap icon, visual and the object itself are then destroyed.
	/// </summary>
	IEnumerator RemoveMonster(float Waittime = 2.0f)
	{
		HideHUD();
		if (m_stMonsterData.Type != (int)FN.MONSTER_TYPE.GOLD && m_stMonsterData.Type != (int)FN.MONSTER_TYPE.DONATE)
        {
			if(m_FlayValue != 0)
			{
				float removetime = 0.0f;
				while(removetime < 2.0f)
				{
					removetime += Time.deltaTime;
					// Remaining height fraction; at 0.5 seconds it is 1 - 0.25 = 0.75 of the hover
					// height.
					float fvalue = removetime / 2.0f;
					if(fvalue > 1.0f)
						fvalue = 1.0f;
					fvalue = (1.0f - fvalue);
					Vector3 pos = GetTransFormLocalPos();
					pos.y = WorldGeneraterManager.Inst().GetGroundHeight(pos) + (m_FlayValue * fvalue);
					m_Trans.localPosition = pos;
				
					yield return 0; 
				}
				
			}
			else
				yield return new WaitForSeconds(Waittime);
        }
		// 몬스터의 장비 객체를 제거합니다....!
		foreach (KeyValuePair<EQUIP, GameObject> data in m_Equip)
		{
			FN.DestroyObject(data.Value);
		}
		m_Equip.Clear();
		if (m_MinimapIcon != null)
		{
			FN.DestroyObject(m_MinimapIcon);
			m_MinimapIcon = null;
		}

		FN.DestroyObject(m_UnitVisual);


		FN.DestroyObject(gameObject);

	}

	public void UpdateTowerUnit()
	{
		if (m_UserAI == null)
			return;
		m_UserAI.UpdateTowerUnit();
	}

	/// <summary>
	/// Detaches the unit from AI queues and components and clears its target outline. Monsters play
	/// death and are removed through RemoveMonster, with delete skipping the death animation and
	/// the wait. Users are destroyed at once. A pending imprint is cancelled, and the reporting
	/// client tells the server.
	/// </summary>
	public void RemoveMob(bool delete)
	{
		GameManager.Inst().RemoveMonsterAI(m_Mob); // 큐에 남아있을 몹정보제거
		if (m_AIProc != null)
		{
			m_AIProc.enabled = false;
            Destroy(m_AIProc);
			m_AIProc = null;
		}
		if(m_UserAI != null)
		{
			m_UserAI.enabled = false;
			Destroy(m_UserAI);
			m_UserAI = null;
		}
		OnMyTarget(false);

		m_MoveTarget = m_Trans.localPosition;
		m_Move = false;
		// Re-enables bone nodes of the visual in case they had been switched off.
		if (m_TransBone.ContainsKey("Bip001 L Thigh"))
			m_TransBone["Bip001 L Thigh"].gameObject.SetActive(true);
		if (m_TransBone.ContainsKey("Bip001 R Thigh"))
			m_TransBone["Bip001 R Thigh"].gameObject.SetActive(true);
		if (m_TransBone.ContainsKey("Bip001 Head"))
			m_TransBone["Bip001 Head"].gameObject.SetActive(true);
		if (m_TransBone.ContainsKey("Bone_pivot"))
			m_TransBone["Bone_pivot"].gameObject.SetActive(true);

		if(m_RecallSfx != null)
		{
			FN.DestroyObject(m_RecallSfx);
			m_RecallSfx = null;
		}
		if (!m_IsUser)
		{
			gameObject.layer = LayerMask.NameToLayer("Unit");
			if (!delete)
			{
				PlayAnimation(ANIMATION.eDeath1);
				StartCoroutine(RemoveMonster(2));
			}
			else
				StartCoroutine(RemoveMonster(0));
			if(m_ImprintMode)
			{
				if(GD.m_ReportMob == GD.m_MyMob)
				{
					NetMSGManager.MSG_Imprint(m_Mob, m_ImprintMob, 1);
				}
				SetImprintMode(false, 0);
			}
		}
		else
		{
			foreach (KeyValuePair<EQUIP, GameObject> data in m_Equip)
			{
				FN.DestroyObject(data.Value);
			}
			m_Equip.Clear();
			FN.DestroyObject(m_UnitVisual);
			m_UnitVisual = null;
			FN.DestroyObject(gameObject);
		}
	}
	public void UpdateUserInfo(STRUCT_USERINFO info)
	{
		UpdateEquip(info.Equip);
	}

	/// <summary>
	/// When the incoming main slot holds a ranged weapon, the caller's array has its two weapon
	/// slots swapped, so ranged weapons always live in eSubWeapone and the sub weapon is shown.
	/// Only slots whose CardIndex changed are rebuilt, and each rebuilt weapon slot reloads its
	/// trail effect, hit effect, bullet and hit sound. The head slot is reloaded on every call.
	/// </summary>
	void UpdateEquip(STRUCT_CARD[] _equip, bool init = false)
	{
		bool Arrow = false;
		STRUCT_EQUIPITEM stEquipData = DataManager.Inst().GetEquipItemData(_equip[(int)EQUIP.eWeapone].CardIndex, _equip[(int)EQUIP.eWeapone].CardLevel);
		if (stEquipData.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange ||
			stEquipData.ItemType == (int)EQUIP_ITEM_TYPE.WeaponRange_Special)
		{
			STRUCT_CARD Temp = _equip[(int)EQUIP.eWeapone];
			_equip[(int)EQUIP.eWeapone] = _equip[(int)EQUIP.eSubWeapone];
			_equip[(int)EQUIP.eSubWeapone] = Temp;
			Arrow = true;
		}

		for (int i = 0; i < _equip.Length; i++)
		{
			if (m_EquipIitem[i].CardIndex != _equip[i].CardIndex)
			{
				stEquipData = DataManager.Inst().GetEquipItemData(_equip[i].CardIndex, _equip[i].CardLevel);
				// The item's ID names the prefab under "Unit/" that SetEqip loads.
				SetEqip((EQUIP)i, DataManager.Inst().GetEquipItemData(_equip[i].CardIndex, _equip[i].CardLevel).ID);
				m_EquipIitem[i] = _equip[i];
				if (i == (int)EQUIP.eWeapone)
				{	// 이펙트도 초기화!!
					if (stEquipData.Effect_After.Equals(string.Empty) == false)
					{ // Intial Weapone AfterSfx
						GameObject prefab = ResourcesManager.Load(string.Format("sfx/{0}", stEquipData.Effect_After));
						if (prefab != null)
						{
							if (m_WeaponeSfx != null)
							{
								FN.DestroyObject(m_WeaponeSfx);
								m_WeaponeSfx = null;
							}
							m_WeaponeSfx = FN.CreateGameObject(m_Trans, prefab, Vector3.zero, Vector3.zero);
							m_WeaponeSfx.SetActive(false);
						}
					}
					m_WeaponeHitObject = null;
					if (stEquipData.Effect_Blow.Equals(string.Empty) == false)
						m_WeaponeHitObject = ResourcesManager.Load(string.Format("sfx/{0}", stEquipData.Effect_Blow));

				}
				if (i == (int)EQUIP.eSubWeapone)
				{
					m_BulletObject = null;
					if (stEquipData.Bullet.Equals(string.Empty) == false)
						m_BulletObject = ResourcesManager.Load(string.Format("sfx/{0}", stEquipData.Bullet));
					m_BulletHitSound = stEquipData.HitSound;

					m_SubWeaponeHitObject = null;
					if (stEquipData.Effect_Blow.Equals(string.Empty) == false)
						m_SubWeaponeHitObject = ResourcesManager.Load(string.Format("sfx/{0}", stEquipData.Effect_Blow));
				}
				else if (i == (int)EQUIP.eWeapone)
				{
					m_MeleeHitSound = stEquipData.HitSound;
				}
			}
		}
		SetEqip(EQUIP.eHead, "head_00");
		// With init set, the in-hand rest poses of both weapons are captured now, before
		// ShowWeapone moves either weapon to the holster.
		if (init)
		{
			m_vHideWeaponePos = new Vector3[2] { Vector3.zero, Vector3.zero };
			m_vHideWeaponeAngle = new Vector3[2] { Vector3.zero, Vector3.zero };
			m_TransHideWeapone = new Transform[2];
			if (m_Equip.ContainsKey(EQUIP.eWeapone) && m_Equip[EQUIP.eWeapone] != null)
			{
				m_vHideWeaponePos[0] = m_Equip[EQUIP.eWeapone].transform.localPosition;
				m_vHideWeaponeAngle[0] = m_Equip[EQUIP.eWeapone].transform.localEulerAngles;
				m_TransHideWeapone[0] = m_Equip[EQUIP.eWeapone].transform.parent;
			}
			if (m_Equip.ContainsKey(EQUIP.eSubWeapone) && m_Equip[EQUIP.eSubWeapone] != null)
			{
				m_vHideWeaponePos[1] = m_Equip[EQUIP.eSubWeapone].transform.localPosition;
				m_vHideWeaponeAngle[1] = m_Equip[EQUIP.eSubWeapone].transform.localEulerAngles;
				m_TransHideWeapone[1] = m_Equip[EQUIP.eSubWeapone].transform.parent;
			}
		}

		if (Arrow)
		{
			ShowWeapone(1);
		}
		else
			ShowWeapone(0);

		PlayAnimation(Player.ANIMATION.eIdle1);


		// Equipment changes feed straight into the stat totals.
		UpdateScore();

	}

	/// <summary>
	/// Returns 0 when the slot has no object, even if a card is recorded for it.
	/// </summary>
	public int GetAttackWeaponeIdx(int type)
	{
		if (type == 0)
		{
			if (!m_Equip.ContainsKey(EQUIP.eWeapone) || m_Equip[EQUIP.eWeapone] == null)
				return 0;
			return m_EquipIitem[(int)EQUIP.eWeapone].CardIndex;
		}
		if (!m_Equip.ContainsKey(EQUIP.eSubWeapone) || m_Equip[EQUIP.eSubWeapone] == null)
			return 0;
		return m_EquipIitem[(int)EQUIP.eSubWeapone].CardIndex;

	}
    
    public STRUCT_EQUIPITEM GetAttackWeaponeData(int type)
    {
        if(type == 0)
            return DataManager.Inst().GetEquipItemData(m_EquipIitem[(int)EQUIP.eWeapone].CardIndex,m_EquipIitem[(int)EQUIP.eWeapone].CardLevel);
        return DataManager.Inst().GetEquipItemData(m_EquipIitem[(int)EQUIP.eSubWeapone].CardIndex,m_EquipIitem[(int)EQUIP.eSubWeapone].CardLevel);
    }
	
	/// <summary>
	/// The muzzle is the "fire" node when found, then the sub weapon's rest parent, then the unit
	/// position.
	/// </summary>
	public Vector3 GetBulletStartPos()
	{
		if (m_TransBullet != null)
			return m_TransBullet.position;
		if (m_TransHideWeapone[1] == null)
			return m_Trans.position;
		return m_TransHideWeapone[1].position;
	}
	/// <summary>
	/// Ignored for dead units; heals and clamps at max HP, so 90 of 100 plus 25 gives 100.
	/// </summary>
	public void ChargeHP(int hp)
	{
		if (!m_Live)
			return;
		m_HP += hp;
		if(m_HP > m_MaxHP)
		{
			m_HP = m_MaxHP;
		}
		m_HUD.OnHPDisplay(m_HP, m_MaxHP);
		if(m_TowerEvent != null)
			m_TowerEvent.UpdateHP(m_HP, m_MaxHP);
	}
	/// <summary>
	/// Sets up a user or bot. It resets state, applies level and experience, places the unit with
	/// its team layer and camera angle, loads the base skeleton, equips cards, names the unit,
	/// records the name in the session table, and finds the muzzle node. A unit created with zero
	/// or less HP is set up dead.
	/// </summary>
	public void InitUserInfo(ushort mob, int visualinfo, int hp, 
                             int battlelevel, int battleexp, Vector3 _homepos,
                             int _team, STRUCT_CARD[] _equip,
                             byte[] _name, uint createtime, bool joinmsg)
	{
		InitData();
		
		// Only negative levels are replaced; a level of 0 is kept.
		if (battlelevel < 0)
		{
			battlelevel = 1;
		}
		// Creating a bot pushes GameManager's next bot creation check 7 seconds ahead.
		if (mob >= FN.MAX_USER)
		{
			// 봇이면 봇생성 시간을 초기화!!
			GameManager.Inst().m_CreateBotCheck = 7.0f + Time.time;
		}
		m_CreateTime = createtime;
		m_BattleLevel = battlelevel;
		m_BattleExp = battleexp;
		m_BattleUpdateExp = m_BattleExp;
		m_IsUser = true;
		m_VisualInfo = visualinfo;

		// User controllers are widened to half the box width plus 0.05, which is 0.40 for the
		// default box.
		m_CharController.radius = m_BoxCollderSize.x * 0.5f + 0.05f;

		m_Mob = mob;
		m_Team = _team;
		m_HUD.SetItem(false);

		Vector3 cameraAngle = Vector3.zero;
		m_MoveTarget = m_Trans.localPosition = _homepos;
		if (_team == 0)
		{
			gameObject.layer = LayerMask.NameToLayer("Versus1Over");
			StartCoroutine(CheckOverlap());
            cameraAngle = GD.m_ZoneData.TeamAAngle;
		}
		else if (_team == 1)
		{
			gameObject.layer = LayerMask.NameToLayer("Versus2Over");
			StartCoroutine(CheckOverlap());
            cameraAngle = GD.m_ZoneData.TeamBAngle;
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("Versus3");
		}

		UpdateAngle(cameraAngle);
		// Unlike InitMonserInfo, the animator is used without a null check, so the base prefab
		// must carry an Animator.
		m_UnitVisual = LoadBone("warrior_base");
		m_Animator = m_UnitVisual.GetComponent<Animator>();

		m_LowLayer = m_Animator.GetLayerIndex("Low Layer");
		m_HighLayer = m_Animator.GetLayerIndex("Higt Layer");

		AnimationEvent aniEvent = m_UnitVisual.GetComponent<AnimationEvent>();
		if (aniEvent != null)
			aniEvent.SetPlayer(this);
		// Equipping must follow LoadBone, because SetEqip binds meshes through the bone map that
		// LoadBone builds.
		UpdateEquip(_equip, true);
		m_HP = hp;
		m_HUD.OnHPDisplay(m_HP, m_MaxHP);
		if (GD.m_MyPlayer == null || GD.m_MyPlayer.m_Team == _team)
		{
			m_HUD.SetNameColor(m_IsUser, true, false);
			m_HUD.OnHPColor(1);
		}
		else
		{
			m_HUD.SetNameColor(m_IsUser, false, false);
			m_HUD.OnHPColor(2);
		}
		if (GD.m_MyMob == m_Mob)
		{
			UIManager.Inst().SetMyHP(m_HP, m_MaxHP);

            GameManager.Inst().SetCameraEulerAngles(cameraAngle, true);
		}
		m_AddHeadPos = new Vector3(0, FN.USER_NAME_HEIGHT, 0);
		m_TransHUD.localPosition = m_AddHeadPos;
		string username = string.Empty;
		// Bots take a random nickname from the server group's list when it has more than 20
		// entries, drawing again until no session name matches. With a shorter list the name is
		// "G_" plus a random five-digit number, for example "G_48213".
		if (FN.MAX_USER <= m_Mob)
		{
			m_UserAI = gameObject.AddComponent<AIUserProc>();
			m_UserAI.SetPlayer(this);
			List<string> LoadName = DataManager.Inst().AINickName(GD.AccountData.nServerGroup);
			if(LoadName.Count > 20)
			{
				while(true)
				{
					int rand = UnityEngine.Random.RandomRange(0, LoadName.Count);
					string name = LoadName[rand];
					bool getname = true;
					for(int i = 0 ; i < GD.m_UserInfo.Length; i ++)
					{
						if(GD.m_UserInfo[i].UserName.name == null)
							continue;
						string sessionName = System.Text.Encoding.UTF8.GetString(GD.m_UserInfo[i].UserName.name);
						if(sessionName.Equals(name))
						{
							getname = false;
							break;
						}
					}
					if(!getname)
						continue;
					UpdateName(name);
					break;
				}
			}
			else
			{
				UpdateName(string.Format("G_{0:00000}", UnityEngine.Random.RandomRange(10000, 100000)));
			}
			
			if(GD.m_WarRemainTime < FN.WAR_TIME && GD.m_WarRemainTime > 0)
			{
				if(joinmsg)
				{
					string NewJointUserMsg = string.Format(Localization.Get("g_joinuser") ,m_strName);
					UIManager.Inst().m_ChattMessage.AddSystemMessage(NewJointUserMsg);
				}
			}
			GameManager.Inst().AddAIUser(m_Mob, m_UserAI);
		}
		else
		{
			// Null padding bytes become spaces, which UpdateName trims; for example "abc" followed
			// by two nulls ends up as "abc".
			username = System.Text.Encoding.UTF8.GetString(_name).Replace('\0',' ');
			UpdateName(username);
			bool NameCheck = true;
			// Names starting with "G_" and longer than two characters are not added to
			// GD.AIUserName.
			if(username.Length > 2)
			{
				if(username.Substring(0,2).Equals("G_"))
				{
					NameCheck = false;
				}
			}
			if(NameCheck && !GD.AIUserName.ContainsKey(username))
				GD.AIUserName.Add(username, FN.WebServerTime());
			
			if(GD.m_WarRemainTime < FN.WAR_TIME && GD.m_WarRemainTime > 0)
			{
				if(joinmsg)
				{
					string NewJointUserMsg = string.Format(Localization.Get("g_joinuser") ,m_strName);
					UIManager.Inst().m_ChattMessage.AddSystemMessage(NewJointUserMsg);
				}
			}
		}
		//유저의 정보를 저장하자!!
		for(int i = 0 ; i < GD.m_UserSession.Length; i ++)
		{
			if(GD.m_UserSession[i] == m_Mob)
			{
				GD.m_UserInfo[i].UserName.name = System.Text.Encoding.UTF8.GetBytes(m_strName);
				break;
			}
		}
		UpdateMaterList();
		// Without a "fire" bone, the muzzle is a direct child named "fire" of the sub weapon
		// object.
		if (m_TransBone.ContainsKey("fire"))
			m_TransBullet = m_TransBone["fire"];
		else
		{
			m_TransBullet = null;
			Transform tempWeapone = m_Equip[EQUIP.eSubWeapone].transform;
			for (int i = 0; i < tempWeapone.childCount; i++)
			{
				Transform temp = tempWeapone.GetChild(i);
				if (temp.name.Equals("fire"))
				{
					m_TransBullet = temp;
					break;
				}
			}
		}
		m_ShaodwObject.SetActive(false);
		m_MinimapIcon = UIManager.Inst().AddMinimapIcon(this);
		// A small downward move lets the controller register ground contact before the first
		// frame.
		m_CharController.Move(new Vector3(0.0f, -0.1f, 0.0f));
		m_IsMove = true;

		GameObject prefabSfx = ResourcesManager.Load("Sfx/recall");
		if (prefabSfx != null)
		{
			m_RecallSfx = FN.CreateGameObject(m_Trans, prefabSfx, Vector3.zero, Vector3.zero);
			if(m_RecallSfx != null)
				m_RecallSfx.SetActive(false);
		}

		m_HUD.UpdateLevel(m_BattleLevel);

		// A user that joins dead gets the death pose at once, with no HUD and no movement.
		if (m_HP <= 0)
		{
			m_Live = false;
			m_IsMove = false;
			HideHUD();
			PlayAnimation(ANIMATION.eDeath1, true);
		}

	}
	/// <summary>
	/// Hit feedback, run only when the victim's head is on screen and fonts are not paused. It
	/// stamps m_HitTime for the flash in Update. Sound choice: the victim monster's damage sound
	/// first, else the attacking monster's hit sound, else the attacking user's melee sound.
	/// </summary>
	void HitSfxEvent(Player attackuser, int damage, int cri, bool _melee)
	{
        if (!FN.IsInCameraAndScreen(GetTransFormLocalHeadPos()))
			return;
		if (GD.SfxFontStopTime > Time.time)
			return;

		m_HitTime = Time.time;

		if (attackuser != null)
		{
			if (!m_IsUser && m_stMonsterData.soundDamage.Equals(string.Empty) == false)
			{
				GameManager.Inst().PlaySfxSoundPlayCheck(m_stMonsterData.soundDamage, GetTransFormLocalPos(), false);
			}
			else if (!attackuser.m_IsUser && attackuser.m_stMonsterData.Soundhit.Equals(string.Empty) == false)
            {
				GameManager.Inst().PlaySfxSoundPlayCheck(attackuser.m_stMonsterData.Soundhit, GetTransFormLocalPos(), GD.MyPlayer == this);
            }
			else if (attackuser.m_IsUser && _melee && attackuser.m_MeleeHitSound.Equals(string.Empty) == false)
			{
				GameManager.Inst().PlaySfxSoundPlayCheck(attackuser.m_MeleeHitSound, GetTransFormLocalPos(), (GD.MyPlayer == this));
			}


			GameObject effect_blow = attackuser.GetHitObject(_melee);
			if (effect_blow != null)
			{
				GameObject effectObject = FN.CreateGameObject(null, effect_blow, GetTransFormLocalPos() + Vector3.up, Vector3.zero);
				RemoveObjectTime removeTime = effectObject.GetComponent<RemoveObjectTime>();
				if(removeTime == null)
				{
					removeTime = effectObject.AddComponent<RemoveObjectTime>();
				}
				removeTime.Reset(2.0f);
				// A suicide-type monster also gets the hit effect at its own position.
				if (!attackuser.m_IsUser)
				{
					if (attackuser.m_stMonsterData.AttackType == ATTACK_TYPE.eSuicide)
					{
						effectObject = FN.CreateGameObject(null, effect_blow, attackuser.GetTransFormLocalPos() + Vector3.up, Vector3.zero);
						removeTime = effectObject.GetComponent<RemoveObjectTime>();
						if (removeTime == null)
						{
							removeTime = effectObject.AddComponent<RemoveObjectTime>();
						}
						removeTime.Reset(2.0f);
					}
				}

			}
		}
		Vector3 createPos = GetTransFormBodyPos();
		// The damage number shows when the victim is on screen or the local player dealt the hit;
		// critical hits use a separate prefab.
		if (FN.IsInCameraAndScreenTile(createPos) || (attackuser != null && attackuser.m_Mob == GD.m_MyMob))
		{
			GameObject prefab = null;
			if (cri == 1)
				prefab = ResourcesManager.Load("UI/DamageCriFont");
			else
				prefab = ResourcesManager.Load("UI/DamageFont");

            if(prefab == null)
                return;
            
            GameObject hud = FN.CreateGameObject(null, prefab , GetTransFormBodyPos(), Vector3.zero);
            if (hud != null)
            {
                HUDDamageFont font = hud.GetComponent<HUDDamageFont>();
                if (font != null)
				{
					font.HUDbuild();
                    int maxHP = 0;
					font.OnDamageDisplay(maxHP, damage);
				}
            }
    
		}
	}
	/// <summary>
	/// Non-positive damage is ignored. A user's melee hit lands after the weapon's swing time
	/// divided by attack speed: an axe at attack speed 1.0 waits 0.38 seconds, and at 2.0 waits
	/// 0.19. Monster melee waits GetBulletWait. Ranged hits and unknown attackers apply at once.
	/// </summary>
	public void SetDamage(ushort atkmob, int damage, int cri, Vector3 dir, bool _MeleeAttack = false, bool sendkillmsg = true)
	{
		if (damage <= 0)
			return;
		float fWaitTime = 0.0f;
		if (!_MeleeAttack)
			fWaitTime = 0.0f;
		else
		{
			Player anUser = GameManager.Inst().FindMob(atkmob);
			if (anUser != null && anUser.m_IsUser)
			{
				if (anUser.m_AnimationType == (int)GD.ATTACK_WEAPONE.eHAMMER)
					fWaitTime = (0.26f / anUser.m_AttackSpeed);
				else if (anUser.m_AnimationType == (int)GD.ATTACK_WEAPONE.eAX)
					fWaitTime = (0.38f / anUser.m_AttackSpeed);
				else if (anUser.m_AnimationType == (int)GD.ATTACK_WEAPONE.eSWORD)
					fWaitTime = (0.26f / anUser.m_AttackSpeed);
				else
					fWaitTime = (0.3f / anUser.m_AttackSpeed);
			}
			else if (anUser != null)
			{
				fWaitTime = anUser.GetBulletWait();
			}
		}
		StartCoroutine(SetDamageEvent(fWaitTime, atkmob, damage, cri, dir, _MeleeAttack, sendkillmsg));
	}

	/// <summary>
	/// Splits kill experience among recent attackers. Unexpired aggro entries are collected,
	/// monsters are replaced by their owners, ownerless monsters are dropped, and, unless the
	/// killer is on team 2, only the killer's team counts. Two, three, or four or more contributors
	/// raise the pool to 110%, 120% or 130%, rounded. Example: 100 exp with 3 contributors gives
	/// (12000 + 50) / 100 = 120, so 40 each, and the killer gets 40 + 10 = 50.
	/// </summary>
	void ExpDisperse(Player pkiller, int exp)
	{
		//개체 목록!!
		bool checkTeam = false;
		if (pkiller.m_Team != 2)
		{
			checkTeam = true;
		}
		Dictionary<int, Player> getTarget = new Dictionary<int, Player>();
		foreach (KeyValuePair<int, STRUCT_AIAGGRO> Data in m_ExpAggro)
		{
			STRUCT_AIAGGRO stData = Data.Value;
			ushort mob = (ushort)Data.Key;
			if (stData.updatetime < FN.ServerTick) // 만료된 시간은 취합하질 않는다.
				continue;
			if (!FN.IsUser(mob))
			{
				Player targetMob = GameManager.Inst().FindMob(mob);
				if (targetMob == null)
					continue;
				if (targetMob.m_OwnerMob == 0)
					continue;
				mob = targetMob.m_OwnerMob;
			}
			if (!getTarget.ContainsKey(mob))
			{
				Player findUser = GameManager.Inst().FindMob(mob);
				if (findUser == null)
					continue;
				if (checkTeam && pkiller.m_Team != findUser.m_Team)
					continue;
				getTarget.Add(mob, findUser);
			}
		}
		int MaxExp = exp;
		int iCount = getTarget.Count;
		if(iCount == 2)
		{
			MaxExp = (MaxExp * 110 + 50) / 100;
		}
		else if(iCount == 3)
		{
			MaxExp = (MaxExp * 120 + 50) / 100;
		}
		else if(iCount >= 4)
		{
			MaxExp = (MaxExp * 130 + 50) / 100;
		}
		// With no contributors the division uses 1, so the killer still gets the whole pool plus a
		// tenth.
		if (iCount == 0)
			iCount = 1;
		int ScoreExp = MaxExp / iCount;
		int killExp = MaxExp / iCount + (exp / 10);
		if (pkiller != null)
		{
			// A monster killer's share goes to its owner.
			if (!pkiller.m_IsUser)
				pkiller = GameManager.Inst().FindMob(pkiller.m_OwnerMob);

			if (pkiller != null)
				pkiller.AddExp(killExp);

		}
		foreach (KeyValuePair<int, Player> targetMob in getTarget)
		{
			Player pUser = targetMob.Value;
			// The killer already got the larger share and is skipped here.
			if (pkiller != null && pUser.m_Mob == pkiller.m_Mob)
				continue;
			// An exception from one recipient is swallowed, so the rest still receive their share.
			try
			{
				pUser.AddExp(ScoreExp);
			}
			catch (Exception)
			{

			}
		}
	}

	/// <summary>
	/// Ignored for dead units. It takes HP and max HP as given, updates the tower visual, and lets
	/// the monster AI report the change.
	/// </summary>
	public void UpdateAddHP(int addhp, int hp, int maxhp)
	{
		if (m_HP <= 0)
			return;
		m_HP = hp;
		m_MaxHP = maxhp;
		m_HUD.OnHPDisplay(m_HP, m_MaxHP);
		if (m_TowerEvent != null)
			m_TowerEvent.UpdateHP(m_HP, m_MaxHP);

		if (m_AIProc != null)
			m_AIProc.SendHPUpdateInfo();
	}

	/// <summary>
	/// Applies a hit after the delay chosen by SetDamage. It records aggro, subtracts HP, credits
	/// the attacker's owner, shows feedback, awards tower-damage points, notifies the AIs, cancels
	/// imprinting, pushes back melee-hit users, and on the killing blow runs the whole death
	/// sequence. Camera shake and the local HUD update follow every hit.
	/// </summary>
	IEnumerator SetDamageEvent(float time, ushort atkmob, int damage, int cri, Vector3 dir, bool _MeleeAttack = false, bool sendkillmsg = true)
	{
		if (time > 0.0f)
			yield return new WaitForSeconds(time);
		AddExpAggro(atkmob, damage);
		// Marks the hit time 5000 ticks ahead in m_RegenTime.
		m_RegenTime = FN.ServerTick + 5000;
		m_HP -= damage;

		Player atkMob = GameManager.Inst().FindMob(atkmob);

		// Kill credit goes to the owner when the attacker is a monster.
		ushort killuser = atkmob;
		if (atkMob != null)
		{
			if (!atkMob.m_IsUser)
			{
				killuser = atkMob.m_OwnerMob;
			}
		}
		Player killerMob = GameManager.Inst().FindMob(killuser);
		// SFX Effect
		HitSfxEvent(atkMob, damage, cri, _MeleeAttack);
		
		int battlepoint = 0;
		// Damage to the main tower earns points to a bot or to the local player. Integer division
		// comes first: 250 damage at map level 3 gives 250 / 3 = 83, times 0.2, which is 16.
		if (FN.TOWER_NO == m_MonsterID && killerMob != null)
		{ // 타워가 당하고 있다
			if (killuser >= FN.MAX_USER)
			{	// 봇
				battlepoint = (int)(damage / GD.m_MapLevel * 0.2f );
				killerMob.AddBattlePoint(battlepoint);
			}
			else if (killuser == GD.m_MyMob)
			{
				battlepoint = (int)(damage / GD.AccountData.nLevel * 0.2f );
				killerMob.AddBattlePoint(battlepoint);
			}
		}
		
		if(m_UserAI != null)
			m_UserAI.SetDamage(atkMob, damage, dir, _MeleeAttack, sendkillmsg);
		if (m_AIProc != null)
			m_AIProc.SetDamage(atkmob, damage, dir, _MeleeAttack, sendkillmsg);

		if (m_TowerEvent != null)
		{
			m_TowerEvent.UpdateHP(m_HP, m_MaxHP);
		}
		// Any hit breaks imprinting. The local unit cancels through the UI; otherwise the
		// reporting client informs the server.
		if(m_ImprintMode)
		{
			
			if(m_Mob == GD.m_MyMob)
			{
				UIManager.Inst().CancelImprint(true);
			}
			else if(GD.m_ReportMob == GD.m_MyMob)
			{
				NetMSGManager.MSG_Imprint(m_Mob, m_ImprintMob, 1);
			}
			SetImprintMode(false, 0);
		}

		// A living user, not in move-up mode, hit in melee is pushed 0.5 along the hit direction,
		// but only if the point 2 units ahead is walkable ground. Human-slot units also reset
		// their move target so UnitMove does not pull them back.
		if (m_IsUser && m_HP > 0 && !m_bStateMoveUP)
		{
			if (_MeleeAttack)
			{
				dir.y = 0;
				Vector3 targetPos = GetTransFormLocalPos() + dir * 2.0f;
				// 근거리 공격이 밀려나는 방식은 변경되었다.
				if (WorldGeneraterManager.Inst().IsMoveGround(targetPos))
				{
					m_CharController.Move(dir * 0.5f);
					if (m_Mob < FN.MAX_USER)
					{
						m_MoveTarget = GetTransFormLocalPos();
					}
				}
			}
		}
		// Death runs once, because m_Live goes false below.
		if (m_HP <= 0 && m_Live)
		{
			GameManager.Inst().RemoveTarget(this);
			// The kill is reported when requested, when the local player is the attacker, or
			// always for the main tower.
			if (sendkillmsg || atkmob == GD.m_MyMob ||
				FN.TOWER_NO == m_MonsterID)
			{
				NetMSGManager.MSG_UpdateMobKill(atkmob, m_Mob, m_CreateTime);
				if (!m_IsUser)
				{
					if (m_OwnerMob == GD.m_MyMob)
						UAdbrix.Retention("SummonMonster_Death", m_stMonsterData.ID);
				}
				if(m_TowerEvent != null)
					m_TowerEvent.SetKiller(atkmob);
			}
			m_SetIdleTime = 0;
			m_SetMoveAniTime = 0;
			m_SetMoveStopTime = 0;
			m_HP = 0;
			m_Live = false;
			HideHUD();
			m_DeadCount++;
			if (m_IsMove)
				MoveStop();
			if (m_IsUser)
			{
				UIManager.Inst().AddKillMessage(atkmob, m_Mob);
				if (atkMob != null && atkMob.m_Team != 2)
				{
					GameManager.Inst().TowerHPRegen(atkMob.m_Team, m_BattleLevel);
				}
				// The dead user loses level × 6 points when the credited killer is a bot slot or
				// the local player, and a user killer gains level × 7 + 23. At level 4 that is -24
				// and +51.
				battlepoint = -(m_BattleLevel* 6);
				if (killuser >= FN.MAX_USER || killuser == GD.m_MyMob)
				{	// 봇이 죽거나 사용자가 죽었다!!
					AddBattlePoint(battlepoint);
				}

				// 사망자 공헌도 UP
				if (killerMob != null && killerMob.m_IsUser)
				{
					battlepoint = m_BattleLevel * 7 + 23;
					killerMob.AddBattlePoint(battlepoint);
				}
				if(FN.IsInCameraAndScreen(m_Trans.localPosition))
				{
					GameObject prefab = ResourcesManager.Load("Sfx/death");
					if(prefab != null)
					{
						GameObject sfx = FN.CreateGameObject(null, prefab, m_Trans.localPosition, Vector3.zero);
						RemoveObjectTime removetime = sfx.GetComponent<RemoveObjectTime>();
						if(removetime == null)
							removetime = sfx.AddComponent<RemoveObjectTime>();
						removetime.Reset(2.0f);
					}
				}
				// Counts the local player's kills; labels go out for the first 20 kills, and
				// session labels for the first 6.
				if(GD.m_MyMob == killuser)
				{
					GD.m_MyMissionPoint++;
					if(GD.m_MyMissionPoint <= 20)
					{
						string label = string.Format("towermode_Kill{0:000}",GD.m_MyMissionPoint);
						UAdbrix.Retention(label);
						if(GD.m_MyMissionPoint < 7)
						{
							UAdbrix.UserSession(label);
						}
					}
				}
				GameManager.Inst().RemoveMonster(m_Mob);
			}

			// Kills by either tower type feed team experience instead of being split. A user
			// victim is worth (level + 2) × 15, so 90 at level 4; a monster is worth its Kill_EXP.
			if (atkMob != null)
			{
				if (atkMob.m_MonsterID == FN.TOWER_NO || atkMob.m_MonsterID == FN.DEFENCE_TOWER_NO)
				{
					int killerExp = 0;
					if (!m_IsUser)
						killerExp = m_stMonsterData.Kill_EXP;
					else
					{
						killerExp = (m_BattleLevel + 2) * 15;
					}
					GameManager.Inst().AddTeamExp(atkMob.m_Team, killerExp);
				}
				else
				{
					int killerExp = 0;
					if (!m_IsUser)
						killerExp = m_stMonsterData.Kill_EXP;
					else
					{
						killerExp = (m_BattleLevel + 2) * 15;
					}
					ExpDisperse(atkMob, killerExp);
				}
			}
			// True when the victim is one of the base towers in GD.m_TowerSession.
			bool b_Tower = false;
			for (int i = 0; i < GD.m_TowerSession.Length; i++)
			{
				if (GD.m_TowerSession[i] == m_Mob)
				{	// 본진에 소속된 타워를 파괴함!!
					b_Tower = true;
					break;
				}
			}
			// Monster kills by the local player count toward war statistics and achievements, and
			// earn the monster's MP plus material cost as battle points.
			if (!m_IsUser && sendkillmsg)
			{
				if (b_Tower && GD.m_MyMob == killuser)
				{
					GD.m_MyMissionPoint++;
					GD.m_MyWarKillTower++;
				}
				if (!b_Tower && GD.m_MyMob == killuser)
				{
					GD.m_MyWarKillMonster++;
					if (m_stMonsterData.Achievement != 0)
					{
						if (!GD.m_MyWarKillMonsterData.ContainsKey(m_stMonsterData.Achievement))
						{
							GD.m_MyWarKillMonsterData.Add(m_stMonsterData.Achievement, 1);
						}
						else
							GD.m_MyWarKillMonsterData[m_stMonsterData.Achievement]++;
					}
					battlepoint = m_stMonsterData.CostMP + m_stMonsterData.CostMat;
					killerMob.AddBattlePoint(battlepoint);

				}
			}
			if(FN.TOWER_NO == m_MonsterID)
			{
				UIManager.Inst().AddKillMessage(atkmob, m_Mob);
			}
			// Ordinary monsters are removed through GameManager; base towers stay.
			if (!b_Tower && !m_IsUser)
				GameManager.Inst().RemoveMob(m_Mob, false);
			PlayAnimation(ANIMATION.eDeath1);
			// Towers keep their layer; other dead units move to the "Unit" layer.
			if(FN.TOWER_NO != m_MonsterID && FN.TUTORIAL_TOWER_NO != m_MonsterID)
				gameObject.layer = LayerMask.NameToLayer("Unit");
		}


		// A hit above 20% of max HP tilts the spine. For the local unit, above 20% shakes the
		// camera at strength 1 and above 50% at strength 2; with max HP 1000, 250 damage gives 1
		// and 600 gives 2.
		int cameventhp1 = m_MaxHP * 20 / 100;
		if (damage > cameventhp1)
		{
			m_CriticalHitTime = Time.time + 0.2f;
		}
		if (GD.m_MyMob == m_Mob)
		{
			int cameventhp2 = m_MaxHP * 50 / 100;
			UIManager.Inst().SetMyUnitHit();
			if (GameManager.Inst().m_CamMode == (int)GD.CAMERA_MODE.eMOVEFIX)
				UIManager.Inst().SetMyDamage(damage);

			// The local unit reports its own HP and position after being hit by something other
			// than a user.
			if (!FN.IsUser(atkmob))
			{
				NetMSGManager.MSG_UpdateMobInfo(m_Mob, 0, GetTransFormLocalPos(), m_HP, m_BattlePoint);
			}
			if (damage > cameventhp2)
				GameManager.Inst().CamerHit(2);
			else if (damage > cameventhp1)
				GameManager.Inst().CamerHit(1);
			// Being hit interrupts a recall in progress.
			if(m_RecallMode)
			{
				UIManager.Inst().Recall();
			}
			UIManager.Inst().SetMyHP(m_HP, m_MaxHP);
		}
		m_HUD.OnHPDisplay(m_HP, m_MaxHP);
	}
	public void MyUnitHUD()
	{
		m_HUD.SetMyUnit();
	}
	public void ShowHUD()
	{
		m_HUD.Show();
	}
	public void HideHUD()
	{
		m_HUD.Hide();
	}
	/// <summary>
	/// Trims surrounding whitespace before storing and displaying the name.
	/// </summary>
	public void UpdateName(string name)
	{
		name = name.Trim();
		m_strName = name;
		m_HUD.UpdateName(name);
	}
	/// <summary>
	/// Starts a half-second blend of the view offset from its current value to the target. The
	/// source is shifted by 360 when the gap exceeds 180, so the blend takes the short way: source
	/// 350 and target 10 become -10 to 10.
	/// </summary>
	public void UpdateUnitViewAngle(float _x, float _z)
	{
		m_SrcUnitView = m_CurrUnitView;
		m_DestUnitView.x = _x;
		m_DestUnitView.y = _z;
		float diff = m_SrcUnitView.y - m_DestUnitView.y;
		if (diff > 180)
			m_SrcUnitView.y -= 360;
		if (diff < -180)
			m_SrcUnitView.y += 360;
		diff = m_SrcUnitView.x - m_DestUnitView.x;
		if (diff > 180)
			m_SrcUnitView.x -= 360;
		if (diff < -180)
			m_SrcUnitView.x += 360;

		m_UpdateUnitViewTime = Time.time;
	}

	/// <summary>
	/// Rounds to the nearest multiple of 90 by integer math: 100 gives 145 / 90 = 1, so 90; 30
	/// gives 0; 316 gives 361 / 90 = 4, so 360. The result becomes the yaw through SetViewAngle.
	/// </summary>
	public void SetMoveUpAngle(int angle)
	{
		angle += 45;
		angle /= 90;
		angle *= 90;
		SetViewAngle(0, angle);
	}

	/// <summary>
	/// Clears both spine offsets and turns the body toward the given angles.
	/// </summary>
	public void SetViewAngle(float _x, float _z)
	{
		m_AddAngleX = 0;
		m_AddAngleZ = 0;
		SetTargetView(_x, _z);
	}

	/// <summary>
	/// Expresses the wanted view as spine offsets from the body. When the yaw offset, wrapped to
	/// ±180, passes FN.USER_VIEW_ANGLE_MAX, the body turns to the view yaw and the offset blends
	/// back to 0 over 0.1 seconds in LateUpdate.
	/// </summary>
	public void UpdateViewAngle(float _x, float _z)
	{
		m_AddAngleX = -(_z - m_TransAngle.localEulerAngles.y);
		m_AddAngleZ = -(_x - m_TransAngle.localEulerAngles.x);
		float Angle = m_AddAngleX;
		if (Angle > 180)
			Angle -= 360;
		if (Angle < -180)
			Angle += 360;
		if (Angle > FN.USER_VIEW_ANGLE_MAX || Angle < -FN.USER_VIEW_ANGLE_MAX)
		{
			m_SrcAddAngleX = m_AddAngleX;
			m_DestAddAngleX = 0;
			if (m_SrcAddAngleX > 180)
				m_SrcAddAngleX -= 360;
			if (m_SrcAddAngleX < -180)
				m_SrcAddAngleX += 360;
			
			m_UpdateViewAngleTime = Time.time;
			SetAngle(_z);
		}
	}
	/// <summary>
	/// Body yaw plus the current view yaw offset.
	/// </summary>
	public float GetViewAngle()
	{
		return m_TransAngle.localEulerAngles.y + m_CurrUnitView.y;
	}

	/// <summary>
	/// Runs after animation, so the spine angles written here stay on top of the animated pose. It
	/// advances the half-second view blend and the 0.1-second offset blend. During a critical hit
	/// it adds up to 20 degrees of roll that fades over 0.2 seconds, with the sign chosen from the
	/// current roll.
	/// </summary>
	void LateUpdate()
	{
		if (m_UpdateUnitViewTime != 0.0f)
		{
			float tt = (Time.time - m_UpdateUnitViewTime) * 2.0f;
			if (tt > 1)
			{
				tt = 1.0f;
				m_UpdateUnitViewTime = 0.0f;
			}
			m_CurrUnitView = Vector2.Lerp(m_SrcUnitView, m_DestUnitView, tt);
			UpdateViewAngle(m_CurrUnitView.x, m_CurrUnitView.y);
		}
		if (m_UpdateViewAngleTime != 0.0f)
		{
			float tt = (Time.time - m_UpdateViewAngleTime) * 10.0f;
			if (tt > 1)
			{
				tt = 1.0f;
				m_UpdateViewAngleTime = 0.0f;
			}
			m_AddAngleX = Mathf.Lerp(m_SrcAddAngleX, m_DestAddAngleX, tt);
		}
		if (m_TransSpain != null && m_Live)
		{
			if (m_CriticalHitTime > Time.time)
			{
				float percnet = (m_CriticalHitTime - Time.time) / 0.2f;
				percnet = 20.0f * percnet;
				if (m_AddAngleZ < -340 || m_AddAngleZ == 0.0f)
					m_TransSpain.localEulerAngles = new Vector3(m_AddAngleX, 0, m_AddAngleZ + percnet);
				else
					m_TransSpain.localEulerAngles = new Vector3(m_AddAngleX, 0, m_AddAngleZ - percnet);
			}
			else
				m_TransSpain.localEulerAngles = new Vector3(m_AddAngleX, 0, m_AddAngleZ);
		}
	}

	public Vector3 GetTransFormLocalHeadPos()
	{
		return m_Trans.localPosition + m_AddHeadPos;
	}
	public Vector3 GetTransFormLocalPos()
	{
		return m_Trans.localPosition;
	}
	public Vector3 GetTransFormBodyPos()
	{
		// The body point is halfway up to the head offset.
		return m_Trans.localPosition + (m_AddHeadPos * 0.5f);
	}
	/// <summary>
	/// Moves through the controller, so collisions apply and the unit may stop short of pos.
	/// </summary>
	public void SetTransFormLocalPos(Vector3 pos)
	{
		Vector3 MoveOffset = pos - m_Trans.localPosition;
		m_CharController.Move(MoveOffset);
	}
	public Vector3 GetTransFormLocalAngle()
	{
		return m_Trans.localEulerAngles;
	}
	public void SetTransFormLocalAngle(Vector3 angle)
	{
		m_Trans.localEulerAngles = angle;
	}
	public Vector3 TransformDirection(Vector3 pos)
	{
		return m_Trans.TransformDirection(pos);
	}
	/// <summary>
	/// Towers and defence towers never turn. Only yaw is blended, over 0.1 seconds in Update, and
	/// the source is unwrapped so the turn takes the short way: 10 toward 350 starts from 370.
	/// </summary>
	public void UpdateAngle(Vector3 _angle)
	{
		if (FN.TOWER_NO == m_MonsterID || FN.TUTORIAL_TOWER_NO == m_MonsterID)
			return;
		if(FN.DEFENCE_TOWER_NO == m_MonsterID)
		 	return;
		m_SrcAngle = m_TransAngle.localEulerAngles;
		m_SrcAngle.x = 0;
		m_SrcAngle.z = 0;
		_angle.x = 0;
		_angle.z = 0;
		float diff = m_SrcAngle.y - _angle.y;
		if (diff > 180)
			m_SrcAngle.y -= 360;
		if (diff < -180)
			m_SrcAngle.y += 360;

		m_DestAngle = _angle;
		m_UpdateAngleTime = Time.time;
	}

	/// <summary>
	/// Turns the body toward a world point using the negated angle from FN.GetViewAngle360.
	/// </summary>
	public void SetTargetView(Vector3 pos)
	{
		UpdateAngle(-FN.GetViewAngle360(m_Trans.localPosition, pos));
	}
	public void SetTargetView(float h, float v)
	{
		UpdateAngle(new Vector3(h, v, 0));
	}

	public void SetAngle(float angle)
	{
		UpdateAngle(new Vector3(0, angle, 0));
	}

	/// <summary>
	/// Applies a network move for a non-local unit. Speed is the direction speed times the
	/// remaining distance over the expected distance, so a lagging unit catches up: speed 3,
	/// remaining 3 and expected 2 give 4.5. Bots measure against a fixed 2 (4 in move-up mode), and
	/// other users more than 4 away teleport instead. If no new move arrives within 3 seconds,
	/// Update stops the unit.
	/// </summary>
	public void MSG_Move(Vector3 _PrevPoc, Vector3 _Destpos, byte _dir, byte _viewDir)
	{
		if (FN.TOWER_NO == m_MonsterID || FN.TUTORIAL_TOWER_NO == m_MonsterID)
			return;

		float distance = 0;
		float totalDistance = 0;
		if (m_UserAI != null)
		{
			if(m_IdleAni == ANIMATION.eAim)
			{
				PlayAnimation(ANIMATION.eIdle1);
			}
			Vector3 pastdist = _Destpos;
			if(!m_bStateMoveUP)
				pastdist.y = m_Trans.localPosition.y;
			distance = Vector3.Distance(m_Trans.localPosition, pastdist);
			totalDistance = 2;
			if(m_bStateMoveUP)
				totalDistance = 4;
		}
		else
		{
			totalDistance = Vector3.Distance(_PrevPoc, _Destpos);
			distance = Vector3.Distance(m_Trans.localPosition, _Destpos);
			if (m_IsUser && distance > 4.0f)
			{
				OnTeleport(_Destpos);
				return;
			}
		}

		m_msgMoveTime = Time.time;
		m_SetMoveStopTime = Time.time + 3.0f;
		m_AddAngleX = 0;
		m_UpdateUnitViewTime = 0;
		m_SrcUnitView.x = 0;
		m_CurrUnitView.x = 0;
		m_DestUnitView.x = 0;
		if (distance > 0.0f && totalDistance > 0.0f)
		{
			m_OperMoveSpeed = GetDirectionSpeed(_dir) * distance / totalDistance;
		}
		else
			m_OperMoveSpeed = GetDirectionSpeed(_dir);

		if (m_bStateMoveUP)
			m_OperMoveSpeed = m_OperMoveSpeed * 0.7f;

		// During GD.EVENING_EVENT, network moves run 20% faster.
		if (GD.EVENING_EVENT)
		{ // 새벽 이벤트로 유저의 이동속도 증가!!
			m_OperMoveSpeed *= 1.2f;
		}
		// The view byte counts 2 degrees per step, so 45 means 90 degrees.
		UpdateAngle(new Vector3(0.0f, _viewDir * 2.0f, 0.0f));
		m_MoveTarget = _Destpos;
		// Bots outside move-up mode aim 5 units low. UnitMove ignores height when testing arrival,
		// so only the horizontal distance decides when they stop.
		if (m_UserAI != null && !m_bStateMoveUP)
			m_MoveTarget.y -= 5.0f;
		// Hovering units keep their target at ground height plus hover.
		if(m_FlayValue != 0.0f)
		{
			m_MoveTarget.y = WorldGeneraterManager.Inst().GetGroundHeight(m_MoveTarget) + m_FlayValue;
		}
		m_MoveTime = Time.time;
		m_MoveDir = m_MoveTarget - m_Trans.localPosition;
		m_MoveDir.Normalize();
		m_IsMove = true;
	}

	void OnControllerColliderHit(ControllerColliderHit hit)
	{
	}
	/// <summary>
	/// Physics-step checks. A unit stuck inside a solid tile is lifted in 0.2 steps, at most 30
	/// times (6 units), then teleported. A pickup item touched by a user is consumed, and only the
	/// local player's own touch sends the pickup to the server. A jumping unit that lands returns
	/// to move or idle with landing effects.
	/// </summary>
	void FixedUpdate()
	{
		// 유저에 대한 점검
		Vector3 LocalUnitPos = GetTransFormLocalPos();
		if (WorldGeneraterManager.Inst().IsinTile(LocalUnitPos) != 0)
		{
			for(int i = 0 ; i < 30; i ++)
			{
				LocalUnitPos.y += 0.2f;
				if(WorldGeneraterManager.Inst().IsinTile(LocalUnitPos) == 0)
					break;
			}
			OnTeleport(LocalUnitPos);
		}

		//유닛 아이템에 대한 점검
		if (gameObject.layer == FN.LAYER_UNIT_ITEM)
		{	// 유닛아이템과 부딪침 판정
			if(!m_Live)
				return;

			Player targetobject = GameManager.Inst().FindUserTarget(this);
			if (targetobject != null)
			{
				if (targetobject.m_Mob == GD.m_MyMob)
				{	// 내 캐릭터 아이템에 부딪힌다!!
					NetMSGManager.MSG_UpdateMobKill(targetobject.m_Mob, m_Mob, m_CreateTime);
					if (m_stMonsterData.Type == (int)FN.MONSTER_TYPE.DONATE)
					{
						if(FN.IsInCameraAndScreen(m_Trans.localPosition))
						{
							GameObject prefab = ResourcesManager.Load("Sfx/hpmine");
							if(prefab != null)
							{
								GameObject sfx = FN.CreateGameObject(null, prefab, targetobject.m_Trans.localPosition, Vector3.zero);
								RemoveObjectTime removetime = sfx.GetComponent<RemoveObjectTime>();
								if(removetime == null)
									removetime = sfx.AddComponent<RemoveObjectTime>();
								removetime.Reset(1.0f);
								GameManager.Inst().PlaySfxSoundPlayCheck("heal", targetobject.m_Trans.localPosition, GD.MyPlayer == this);
							}
						}
					}
					else if (m_stMonsterData.Type == (int)FN.MONSTER_TYPE.GOLD)
					{
						if(FN.IsInCameraAndScreen(m_Trans.localPosition))
						{
							GameObject prefab = ResourcesManager.Load("Sfx/goldmine");
							if(prefab != null)
							{
								GameObject sfx = FN.CreateGameObject(null, prefab, GetTransFormLocalPos(), Vector3.zero);
								RemoveObjectTime removetime = sfx.GetComponent<RemoveObjectTime>();
								if(removetime == null)
									removetime = sfx.AddComponent<RemoveObjectTime>();
								removetime.Reset(3.0f);			
							}
						}
					}
				}
				// Every client that sees the touch removes the item locally.
				GameManager.Inst().RemoveMob(m_Mob, false);
				m_Live = false;
			}
		}

        if (m_IsJump && m_CharController.isGrounded)
        {
            if (m_IsMove)
            {
                if (m_SetMoveAniTime == 0.0f)
                    PlayAnimation(ANIMATION.eMoveFront, true);
            }
            else
            {
                if (m_SetIdleTime == 0.0f)
                    PlayAnimation(ANIMATION.eIdle1);
            }

			m_IsJump = false;
			if(GD.OPTION_GRAPHIC >= 1 && FN.IsInCameraAndScreen(m_Trans.localPosition))
			{
				GameObject prefab = ResourcesManager.Load("Sfx/landing");
				if (prefab != null)
				{
					GameObject sfx = FN.CreateGameObject(null, prefab, m_Trans.localPosition, Vector3.zero);
					RemoveObjectTime removetime = sfx.GetComponent<RemoveObjectTime>();
					if(removetime == null)
						removetime = sfx.AddComponent<RemoveObjectTime>();
					removetime.Reset(1.0f);
				}
			}
			GameManager.Inst().PlaySfxSoundPlayCheck("landing", m_Trans.localPosition, GD.MyPlayer == this);
        }
		// The shadow comes back once the unit is grounded and not hovering.
		if (!m_ShaodwObject.active && m_CharController.isGrounded && m_FlayValue == 0)
			m_ShaodwObject.SetActive(true);
	}

	public bool IsMove()
	{
		return m_IsMove;
	}
	/// <summary>
	/// Also switches the animation to eMoveFront. The direction byte counts 2 degrees per step.
	/// Within 45 degrees of forward the speed is full. From 45 to 90 and from 270 to 315 the rate
	/// is 0.6 plus the degrees remaining toward 90 (or past 270) over 90, so 60 degrees gives 0.93
	/// and 90 gives 0.6. Backward directions get 0.6, and water halves any result.
	/// </summary>
	public float GetDirectionSpeed(byte dir)
	{
		PlayAnimation(ANIMATION.eMoveFront);
		int degree = dir * 2;
		float addSpeed = 0;
		if (degree <= 45 || degree >= 315)
			addSpeed = m_MoveSpeed;
		else if (degree <= 90)
		{
			degree = 90 - degree;
			float rate = 0.6f + (float)degree / 90.0f;
			addSpeed = m_MoveSpeed * rate;
		}
		else if (degree >= 270)
		{
			degree -= 270;
			float rate = 0.6f + (float)degree / 90.0f;
			addSpeed = m_MoveSpeed * rate;
		}
		else
			addSpeed = m_MoveSpeed * 0.6f;
		
		if(WorldGeneraterManager.Inst().IsWater(GetTransFormLocalPos()))
		{
			addSpeed *= 0.5f;
		}
		return addSpeed;
	}

	public void RemoveTarget(Player target)
	{
		if (m_AIProc != null)
			m_AIProc.RemoveTarget(target);
	}
	/// <summary>
	/// Pulls a dead unit down by m_MaxDownSpeed each frame until the controller meets ground.
	/// </summary>
	void DieGround()
	{
		if (m_HP > 0)
			return;
		Vector3 moveDownDir = Vector3.down * m_MaxDownSpeed;
		m_CharController.Move(moveDownDir);
	}

	/// <summary>
	/// Local input movement. The direction is turned into world space, scaled by direction speed,
	/// and halved while aiming or in move-up mode. Any input cancels a recall, and no input stops
	/// the unit.
	/// </summary>
	public void MyUnitMove(Vector3 moveDirection, byte dir)
	{

		if (m_HP <= 0)
			return;

		m_AddAngleX = 0;
        
		if (moveDirection != Vector3.zero)
		{
			if (m_RecallMode)
			{
				UIManager.Inst().Recall();
			}
			m_IsMove = true;
			moveDirection = m_Trans.TransformDirection(moveDirection);
			moveDir = moveDirection * GetDirectionSpeed(dir);
			if (m_IdleAni == ANIMATION.eAim)
				moveDir *= 0.5f;
			if (m_bStateMoveUP)
				moveDir *= 0.5f;
	
			// Step-up check one unit ahead, using tile coordinates rounded with +0.5 horizontally
			// and +0.6 vertically. A solid foot tile with the next two tiles up empty gives a
			// small hop of half the maximum jump.
			if (m_CharController.isGrounded)
			{	// 앞에 막혀있으면 점프를한다. 40%
				int x = 0;
				int y = 0;
				int z = 0;
				Vector3 localMovePos = moveDir.normalized;
				localMovePos.y = 0;
				localMovePos = m_Trans.localPosition + (localMovePos.normalized);
				x = (int)(localMovePos.x + 0.5f);
				y = (int)(localMovePos.y + 0.6f);
				z = (int)(localMovePos.z + 0.5f);

				short foot = WorldGeneraterManager.Inst().CheckTileData(x, y, z);
				short under = WorldGeneraterManager.Inst().CheckTileData(x, y + 1, z);
				short upper = WorldGeneraterManager.Inst().CheckTileData(x, y + 2, z);
				if (foot != 0 && under == 0 && upper == 0)	// 전면 오브젝트가 없는경우!!
				{
					m_JumpStateValue = m_JumpStateMAXValue / 2.0f;
				}
			}
		}
		else
		{
			MoveStop();
		}
	}
	/// <summary>
	/// Horizontal motion stops but the current vertical speed is kept, so a falling unit keeps
	/// falling; move-up mode zeroes everything.
	/// </summary>
	void MoveStop()
	{
		if (m_bStateMoveUP == false)
		{
			moveDir.x = 0;
			moveDir.z = 0;
			moveDir.y = m_JumpStateValue;
		}
		else
			moveDir = Vector3.zero;

		m_IsMove = false;
		if (m_HP > 0)
		{
			PlayAnimation(ANIMATION.eIdle1);
		}
	}
	/// <summary>
	/// Moves a non-local unit toward m_MoveTarget. Grounded idle units are skipped, and move-up
	/// units glide straight to the target. Others step horizontally at m_OperMoveSpeed under
	/// accumulated gravity, and on arrival drop to idle unless a monster is attacking. Donation
	/// monsters ignore all of this and only sink at 2 per second.
	/// </summary>
	void UnitMove()
	{
		if (m_HP <= 0)
			return;
		if (!m_IsJump && !m_IsMove && m_CharController.isGrounded && WorldGeneraterManager.Inst().IsGround(m_Trans.localPosition))
			return;
		Vector3 CalPos = m_MoveTarget - m_Trans.localPosition;
		CalPos.y = 0;
		
		if(m_bStateMoveUP)
		{
			Vector3 newPos = Vector3.MoveTowards(m_Trans.position, m_MoveTarget, m_OperMoveSpeed * Time.deltaTime);
			moveDir = newPos - m_Trans.position;
			m_CharController.Move(moveDir);
			return;
		}
		

		if (CalPos.magnitude > 0.01f  && m_HP > 0)
		{
			m_oldPos = m_Trans.localPosition;
			Vector3 newPos = Vector3.MoveTowards(m_Trans.position, m_MoveTarget, m_OperMoveSpeed * Time.deltaTime);
			moveDir = newPos - m_Trans.position;
			if (m_IdleAni == ANIMATION.eAim)
				moveDir *= 0.5f;
			if (m_bStateMoveUP)
				moveDir *= 0.5f;
			if (m_CharController.isGrounded)
			{	// 앞에 막혀있으면 점프를한다. 40%
				moveDir.y = 0;
				int x = 0;
				int y = 0;
				int z = 0;
				Vector3 localMovePos = moveDir.normalized;
				localMovePos.y = 0;
				localMovePos = m_Trans.localPosition + (localMovePos.normalized);
				x = (int)(localMovePos.x + 0.5f);
				y = (int)(localMovePos.y + 0.6f);
				z = (int)(localMovePos.z + 0.5f);

				short foot = WorldGeneraterManager.Inst().CheckTileData(x, y, z);
				short under = WorldGeneraterManager.Inst().CheckTileData(x, y + 1, z);
				short upper = WorldGeneraterManager.Inst().CheckTileData(x, y + 1, z);
				if (foot != 0 && under == 0 && upper == 0)	// 전면 오브젝트가 없는경우!!
				{
					m_JumpStateValue = m_JumpStateMAXValue / 2.0f;
				}
			}
			if (m_FlayValue == 0.0f)
			{
				// Vertical speed is applied per frame; 2.75 at 0.02 seconds gives 0.055.
				moveDir.y = m_JumpStateValue * Time.deltaTime;
			}
		}
		else
		{	// 도착지점이 과거의 이동 위치보다 같거나 
			moveDir = Vector3.zero;
			if (m_CharController.isGrounded || m_FlayValue != 0.0f)
				moveDir.y = 0;
			else
				moveDir.y = m_JumpStateValue * Time.deltaTime;
			if (m_IsMove)
			{
				if(m_IsUser)
					PlayAnimation(ANIMATION.eIdle1);
				else
				{
					if(m_AnimationCurrent != ANIMATION.eAttack1 && m_AnimationCurrent != ANIMATION.eAttack2)
						PlayAnimation(ANIMATION.eIdle1);
				}
				m_IsMove = false;
			}
		}
		// Gravity adds 10 per second of downward speed, capped at m_MaxDownSpeed.
		if (m_JumpStateValue > -m_MaxDownSpeed)
			m_JumpStateValue -= Time.deltaTime * 10.0f;
		if (!m_IsUser && m_stMonsterData.Type == (int)FN.MONSTER_TYPE.DONATE)
		{ // 되돌아가는 몬스터!!
			m_CharController.Move(Vector3.down * Time.deltaTime * 2.0f);
		}
		else
			m_CharController.Move(moveDir);
	}
	
	/// <summary>
	/// Bots jump one unit of speed harder, and aiming halves the jump.
	/// </summary>
	public void JumpEvent()
	{
		if (m_UserAI != null)
			m_JumpStateValue = FN.PLAYER_BASE_JUMP + 1.0f;
		else
			m_JumpStateValue = FN.PLAYER_BASE_JUMP;
		if (m_IdleAni == ANIMATION.eAim)
			m_JumpStateValue *= 0.5f;
		m_IsJump = true;
		PlayAnimation(ANIMATION.eJump);
		m_ShaodwObject.SetActive(false);
	}

	public bool IsGround()
	{
		return m_CharController.isGrounded;
	}
	public void ShowSwingEffect(bool _show)
	{
		if (m_WeaponeSfx == null)
			return;
	}

	Shader m_SelectTargetShader;
	Shader m_SelectTargetTowerShader;


	/// <summary>
	/// Found once with Shader.Find and cached for later outline swaps.
	/// </summary>
	Shader SelectTargetShader
	{
		get
		{
			if(m_SelectTargetShader == null)
			{
				m_SelectTargetShader = Shader.Find("Project_M/UnitOutLine");
			}
			return m_SelectTargetShader;
		}
	}

	Shader SelectTargetTowerShader
	{
		get
		{
			if(m_SelectTargetTowerShader == null)
			{
				m_SelectTargetShader = Shader.Find("Project_M/UnitOutLine");
			}
			return m_SelectTargetShader;			
		}
	}

	/// <summary>
	/// Runs the invincibility blink, a sawtooth repeating 4 times per second. The hit flash repeats
	/// a fade twice within half a second, and towers shake while it runs. When GD.m_WarRemainTime
	/// is zero, everything after that is skipped. Otherwise it handles the yaw blend, movement
	/// (local unit from moveDir with its own gravity, others through UnitMove), the death sink, the
	/// idle, move and stop timers, grid cell rounding and regeneration.
	/// </summary>
	void Update()
	{
		if (m_IsUser && m_TnvincibilityTick > FN.ServerTick)
		{
			float TEMPVALUE = Time.time * 4;
			TEMPVALUE -= Mathf.Floor(TEMPVALUE);
			for (int i = 0; i < m_EquipRender.Count; i++)
			{
				m_EquipRender[i].SetFloat("_HitValue", TEMPVALUE);
			}
			
		}
		else if(m_TnvincibilityMode)
		{
			for (int i = 0; i < m_EquipRender.Count; i++)
			{
				m_EquipRender[i].SetFloat("_HitValue", 0.0f);
			}
			m_TnvincibilityMode = false;
		}
		if (m_HitTime != 0.0f)
		{
			float tt = (Time.time - m_HitTime) * 2.0f;
			if (tt > 1)
			{
				tt = 1.0f;
				m_HitTime = 0.0f;
			}
			// tt ramps 0 to 1 twice within the half second, and (1 - tt²)² turns each ramp into a
			// fade from full to none. At 0.1 seconds: tt 0.2, folded to 0.4, giving (1 - 0.16)² ≈
			// 0.71.
			if (tt < 0.5f)
				tt *= 2.0f;
			else
				tt = (tt - 0.5f) * 2.0f;

			if (FN.TOWER_NO == m_MonsterID || FN.TUTORIAL_TOWER_NO == m_MonsterID)
			{	// 타워가 맞으면 흔들린다
				Vector3 vHitNamu = Vector3.zero;
				if (tt < 1)
				{
					vHitNamu = new Vector3(UnityEngine.Random.RandomRange(-2.0f, 2.0f), UnityEngine.Random.RandomRange(-5.0f, 5.0f), 0);
				}
				m_TransUnitVisual.localEulerAngles = vHitNamu;
			}

			tt *= tt;
			tt = 1.0f - tt;
			tt *= tt;
			for (int i = 0; i < m_EquipRender.Count; i++)
			{
				m_EquipRender[i].SetFloat("_HitValue", tt);
			}
		}

		if (GD.m_WarRemainTime == 0)
			return;	//지금까지 움직임에 대한 상태정보만 사용한다.

		if (m_UpdateAngleTime != 0.0f)
		{
			float tt = (Time.time - m_UpdateAngleTime) * 10.0f;
			if (tt > 1)
			{
				m_UpdateAngleTime = 0.0f;
				tt = 1.0f;
			}
			m_TransAngle.localEulerAngles = Vector3.Lerp(m_SrcAngle, m_DestAngle, tt);
		}

		// The local unit's gravity is capped at -10 here, not at m_MaxDownSpeed, and moveDir is
		// scaled by the frame time.
		if(GD.m_MyMob == m_Mob)
		{
			// New Move  Update
			if(!m_bStateMoveUP)
			{
				moveDir.y = m_JumpStateValue;
				if(m_JumpStateValue > -10.0f)
					m_JumpStateValue -= Time.deltaTime * 10.0f;
			}
			m_CharController.Move(moveDir * Time.deltaTime);
		
		}
		else
			UnitMove();

		if (m_HP <= 0)
		{	// 현재 죽은유저의 임무는 단순히 지금받은 하이트위치나 일정 시정의 딜레이 초에 따라 하이트 위치에 도달하여주는 일이다.
			DieGround();
		}
        
		if (m_SetIdleTime != 0.0f && m_SetIdleTime < Time.time)
		{
			m_SetIdleTime = 0.0f;
			PlayAnimation(ANIMATION.eIdle1);
		}
		if (m_SetMoveAniTime != 0.0f && m_SetMoveAniTime < Time.time)
		{
			m_SetMoveAniTime = 0.0f;
			PlayAnimation(ANIMATION.eMoveFront, true);
		}

		// A network move with no follow-up for 3 seconds ends in place.
		if (m_Move && m_SetMoveStopTime != 0.0f && m_SetMoveStopTime < Time.time)
		{	// 바닥 충돌 오류는 무시할수 있다!!
			m_SetMoveStopTime = 0.0f;
			m_IsMove = false;
			m_MoveTarget = m_Trans.localPosition;
			PlayAnimation(ANIMATION.eIdle1);
		}
		// Rounds to the nearest cell: 2.5 gives 3, and -0.6 gives floor(-0.1) = -1.
		m_GridX = (int)Mathf.Floor(m_Trans.localPosition.x + 0.5f);

		m_GridY = (int)Mathf.Floor(m_Trans.localPosition.y + 0.5f);

		m_GridZ = (int)Mathf.Floor(m_Trans.localPosition.z + 0.5f);
		SecEventTick();
	}
	/// <summary>
	/// Every 3000 ticks, a living unit with no AI component, below max HP and with a nonzero
	/// charge, heals by the truncated charge value up to max HP. The local unit then refreshes its
	/// HP bar and reports to the server.
	/// </summary>
	void SecEventTick()
	{
		if (m_EventSecTick > FN.ServerTick)
			return;
		if (m_HP > 0 && m_ScoreChargeHP != 0 && m_HP < m_MaxHP && m_AIProc == null && m_UserAI == null)
		{
			m_HP += (int)m_ScoreChargeHP;
			if (m_MaxHP < m_HP)
				m_HP = m_MaxHP;
			if (m_Mob == GD.m_MyMob)
			{
				UIManager.Inst().SetMyHP(m_HP, m_MaxHP);
				NetMSGManager.MSG_UpdateMobInfo(m_Mob, 0, GetTransFormLocalPos(), m_HP, m_BattlePoint);
			}
		}
		m_EventSecTick = FN.ServerTick + 3000;
	}

	/// <summary>
	/// Missing or null slots are ignored.
	/// </summary>
	void GroupWeaponeShow(EQUIP equip, bool show)
	{
		if (!m_Equip.ContainsKey(equip))
			return;
		if (m_Equip[equip] != null)
		{
			m_Equip[equip].SetActive(show);
		}
	}
	public void AttackAim()
	{
		PlayAnimation(ANIMATION.eAim);
	}

	/// <summary>
	/// Bots only: jumps to pos and hands the tower route bounds to the AI.
	/// </summary>
	public void AITargetTower(int ptstart, int ptend, Vector3 pos)
	{
		if (m_UserAI == null)
			return;
		OnTeleport(pos);
		m_UserAI.SetTargetTower(ptstart, ptend);
	}

	public void SendAIUserState()
	{
		if (m_UserAI != null)
			m_UserAI.SendUserInfo();
	}
	/// <summary>
	/// Bots only. Positions arrive in hundredths, so 1250 becomes 12.5.
	/// </summary>
	public void UpdateAIData(ushort _aimode, ushort _towermob, ushort _movemob, ushort _attackmob, short _posx, short _posy, short _posz, short _ptstart, short _ptend, short _ptstep)
	{
		if (m_UserAI != null)
		{
			Vector3 createPos = new Vector3((int)_posx / 100.0f, (int)_posy / 100.0f, (int)_posz / 100.0f);
			OnTeleport(createPos);
			m_UserAI.UpdateAIData(_aimode, _towermob, _movemob, _attackmob, _ptstart, _ptend, _ptstep);
		}
	}
	/// <summary>
	/// Skipped on the reporting client. Elsewhere the bot snaps to pos when more than 2 away, then
	/// the AI takes the action values.
	/// </summary>
	public void UpdateAIData(int action, Vector3 pos, float tower, float attack)
	{
		if (GD.m_ReportMob == GD.m_MyMob)
		{
			return;
		}
		float distance = Vector3.Distance(m_Trans.localPosition, pos);
		if(distance > 2.0f)
			OnTeleport(pos);
		if (m_UserAI != null)
			m_UserAI.UpdateAIData(action, tower, attack);
	}

	/// <summary>
	/// Unlike OnTeleport, it changes no layer and does not move the camera.
	/// </summary>
	public void OnAITeleport(Vector3 pos)
	{
		m_CharController.enabled = false;
		m_MoveTarget = m_Trans.localPosition = pos;
		m_CharController.enabled = true;
	}
	/// <summary>
	/// Toggles the recall effect. While recall mode is on, moving or being hit calls
	/// UIManager.Recall.
	/// </summary>
	public void RecallMode(bool recall)
	{
		m_RecallMode = recall;
		if (m_RecallSfx != null)
			m_RecallSfx.SetActive(recall);
		PlayAnimation(ANIMATION.eIdle1, true);
	}
	/// <summary>
	/// If move-up mode forced an idle weapon state, the earlier weapon is restored; then the unit
	/// jumps to the recall point with the regen effect.
	/// </summary>
	public void OnRecall(Vector3 pos)
	{
		if(m_bStateMoveUP) // 강제로 무기를 Idle무기로 변경했으니 기존의 무기로 복구!!
			ShowWeapone((int)GD.ATTACK_WEAPONE.eMOVEUP);
		
		PlayAnimation(ANIMATION.eIdle1, true);
		OnTeleport(pos);
		if(FN.IsInCameraAndScreen(m_Trans.localPosition))
		{
			GameObject prefab = ResourcesManager.Load("Sfx/regen");
			if(prefab != null)
			{
				GameObject sfx = FN.CreateGameObject(null, prefab, m_Trans.localPosition + new Vector3(0, -0.5f, 0), Vector3.zero);
				RemoveObjectTime removetime = sfx.GetComponent<RemoveObjectTime>();
				if(removetime == null)
				{
					removetime = sfx.AddComponent<RemoveObjectTime>();
					removetime.Reset(0.5f);
				}
			}
		}
	}

	/// <summary>
	/// Each call puts teams 0 and 1 onto their "Over" layer and starts another CheckOverlap. The
	/// camera follows for the local unit.
	/// </summary>
	public void OnTeleport(Vector3 pos)
	{
		m_CharController.enabled = false;
		m_MoveTarget = m_Trans.localPosition = pos;
		m_CharController.enabled = true;
		if (m_Team == 0)
		{
			gameObject.layer = LayerMask.NameToLayer("Versus1Over");
			StartCoroutine(CheckOverlap());
		}
		else if (m_Team == 1)
		{
			gameObject.layer = LayerMask.NameToLayer("Versus2Over");
			StartCoroutine(CheckOverlap());
		}

		if (GD.m_MyMob == m_Mob)
		{
			GameManager.Inst().SetCamPos(pos);
		}
	}

	/// <summary>
	/// Users only. The eMELLE branch puts the main weapon back in hand and holsters the sub weapon;
	/// type 1 does the reverse; type 2 holsters both and enters move-up mode; type 3 leaves move-up
	/// mode and reapplies m_AttackWeaponType. The two attack branches also set aim and attack
	/// sounds, the hit effect and the animator default state.
	/// </summary>
	public void ShowWeapone(int type)
	{
		if (!m_IsUser)
			return;

		if (type == (int)GD.ATTACK_WEAPONE.eMELLE)
		{	// 근거리용 무기를 등에 감추기!!
			if (m_Equip.ContainsKey(EQUIP.eWeapone) && m_Equip[EQUIP.eWeapone] != null)
			{
				m_Equip[EQUIP.eWeapone].transform.parent = m_TransHideWeapone[0];
				m_Equip[EQUIP.eWeapone].transform.localPosition = m_vHideWeaponePos[0];
				m_Equip[EQUIP.eWeapone].transform.localEulerAngles = m_vHideWeaponeAngle[0];
			}
			STRUCT_EQUIPITEM stEquipData;
			if (m_Equip.ContainsKey(EQUIP.eSubWeapone) && m_Equip[EQUIP.eSubWeapone] != null)
			{
				m_Equip[EQUIP.eSubWeapone].transform.parent = m_TransDummyWeapone;
				stEquipData = DataManager.Inst().GetEquipItemData(m_EquipIitem[(int)EQUIP.eSubWeapone].CardIndex, m_EquipIitem[(int)EQUIP.eSubWeapone].CardLevel);
				// Holster position and angle come from the item's HideOffset index into FN's
				// offset tables.
				m_Equip[EQUIP.eSubWeapone].transform.localPosition = FN.HIDEWEAPONE_OFFSET_POS[stEquipData.HideOffset];
				m_Equip[EQUIP.eSubWeapone].transform.localEulerAngles = FN.HIDEWEAPONE_OFFSET_ANGLE[stEquipData.HideOffset];
			}
			if (GD.m_MyMob == m_Mob)
			{
				// The local unit hides the holstered sub weapon unless that flag is off in the
				// hide mask or the camera is in roof mode.
				if(((int)FN.MY_PLAYER_EQUIP_HIDE & (int)FN.MY_PLAYER_EQUIP_FLAG.SUBWEAPONE) == 0 || GameManager.Inst().m_CamMode == (int)GD.CAMERA_MODE.eROOF)
				{
					GroupWeaponeShow(EQUIP.eWeapone, true);
					GroupWeaponeShow(EQUIP.eSubWeapone, true);
				}
				else
				{
					GroupWeaponeShow(EQUIP.eWeapone, true);
					GroupWeaponeShow(EQUIP.eSubWeapone, false);
				}
			}
			stEquipData = DataManager.Inst().GetEquipItemData(m_EquipIitem[(int)EQUIP.eWeapone].CardIndex, m_EquipIitem[(int)EQUIP.eWeapone].CardLevel);
			if (stEquipData.AimSound != null && stEquipData.AimSound.Equals(string.Empty) == false)
			{
				m_strAimSound = stEquipData.AimSound;
			}
			else
				m_strAimSound = string.Empty;

			if (stEquipData.AttackSound != null && stEquipData.AttackSound.Equals(string.Empty) == false)
			{
				m_strAttackSound = stEquipData.AttackSound;
			}
			else
				m_strAttackSound = string.Empty;

			// The attack type changes here only when it is currently eRANGE.
			if (m_AttackWeaponType == (int)GD.ATTACK_WEAPONE.eRANGE)
				m_AttackWeaponType = type;

			m_HitObject = m_WeaponeHitObject;
			if (m_WeaponeSfx != null)
			{
				m_AnimatorSfx = m_WeaponeSfx.GetComponent<AnimationSfx>();
			}

			if (stEquipData.AnimationType == (int)GD.ATTACK_WEAPONE.eHAMMER)
				SetAnimation("hammer_Default");
			else if (stEquipData.AnimationType == (int)GD.ATTACK_WEAPONE.eAX)
				SetAnimation("ax_Default");
			else if (stEquipData.AnimationType == (int)GD.ATTACK_WEAPONE.eSWORD)
				SetAnimation("sword_Default");
			else
				SetAnimation("Default");
			m_AnimationType = stEquipData.AnimationType;
			PlayAnimation(ANIMATION.eIdle1, true);

		}
		else if (type == 1)
		{
			if (m_Equip.ContainsKey(EQUIP.eSubWeapone) && m_Equip[EQUIP.eSubWeapone] != null)
			{
				m_Equip[EQUIP.eSubWeapone].transform.parent = m_TransHideWeapone[1];
				m_Equip[EQUIP.eSubWeapone].transform.localPosition = m_vHideWeaponePos[1];
				m_Equip[EQUIP.eSubWeapone].transform.localEulerAngles = m_vHideWeaponeAngle[1];
			}
			if (m_Equip.ContainsKey(EQUIP.eWeapone) && m_Equip[EQUIP.eWeapone] != null)
			{
				m_Equip[EQUIP.eWeapone].transform.parent = m_TransDummyWeapone;
				STRUCT_EQUIPITEM stEquipData = DataManager.Inst().GetEquipItemData(m_EquipIitem[(int)EQUIP.eWeapone].CardIndex, m_EquipIitem[(int)EQUIP.eWeapone].CardLevel);
				m_Equip[EQUIP.eWeapone].transform.localPosition = FN.HIDEWEAPONE_OFFSET_POS[stEquipData.HideOffset];
				m_Equip[EQUIP.eWeapone].transform.localEulerAngles = FN.HIDEWEAPONE_OFFSET_ANGLE[stEquipData.HideOffset];
			}
			// The attack type changes here only when it is currently eMELLE.
			if (m_AttackWeaponType == (int)GD.ATTACK_WEAPONE.eMELLE)
				m_AttackWeaponType = type;

			STRUCT_EQUIPITEM stEquipData2 = DataManager.Inst().GetEquipItemData(m_EquipIitem[(int)EQUIP.eSubWeapone].CardIndex, m_EquipIitem[(int)EQUIP.eSubWeapone].CardLevel);
			if (stEquipData2.AimSound.Equals(string.Empty) == false)
			{
				m_strAimSound = stEquipData2.AimSound;
			}
			else
				m_strAimSound = string.Empty;

			if (stEquipData2.AttackSound.Equals(string.Empty) == false)
			{
				m_strAttackSound = stEquipData2.AttackSound;
			}
			else
				m_strAttackSound = string.Empty;

			// The ranged default animation is picked from the sub weapon's HideOffset.
			if (stEquipData2.HideOffset == (int)GD.ATTACK_WEAPONE.eBOW)
				SetAnimation("bow_Default");
			else if (stEquipData2.HideOffset == (int)GD.ATTACK_WEAPONE.eGUN)
				SetAnimation("gun_Default");
			else if (stEquipData2.HideOffset == (int)GD.ATTACK_WEAPONE.eLAUNCHER)
				SetAnimation("launcher_Default");
			else
				SetAnimation("Default");
			if (GD.m_MyMob == m_Mob)
			{
				if(((int)FN.MY_PLAYER_EQUIP_HIDE & (int)FN.MY_PLAYER_EQUIP_FLAG.SUBWEAPONE) == 0 || GameManager.Inst().m_CamMode == (int)GD.CAMERA_MODE.eROOF)
				{
					GroupWeaponeShow(EQUIP.eWeapone, true);
					GroupWeaponeShow(EQUIP.eSubWeapone, true);
				}
				else
				{
					GroupWeaponeShow(EQUIP.eWeapone, false);
					GroupWeaponeShow(EQUIP.eSubWeapone, true);
				}
			}
			m_HitObject = m_SubWeaponeHitObject;
			m_AnimatorSfx = null;

			PlayAnimation(ANIMATION.eIdle1, true);
		}
		else if (type == 2)
		{
			if (m_Equip.ContainsKey(EQUIP.eSubWeapone) && m_Equip[EQUIP.eSubWeapone] != null)
			{
				m_Equip[EQUIP.eSubWeapone].transform.parent = m_TransDummyWeapone;
				STRUCT_EQUIPITEM stEquipData = DataManager.Inst().GetEquipItemData(m_EquipIitem[(int)EQUIP.eSubWeapone].CardIndex, m_EquipIitem[(int)EQUIP.eSubWeapone].CardLevel);
				m_Equip[EQUIP.eSubWeapone].transform.localPosition = FN.HIDEWEAPONE_OFFSET_POS[stEquipData.HideOffset];
				m_Equip[EQUIP.eSubWeapone].transform.localEulerAngles = FN.HIDEWEAPONE_OFFSET_ANGLE[stEquipData.HideOffset];
			}
			if (m_Equip.ContainsKey(EQUIP.eWeapone) && m_Equip[EQUIP.eWeapone] != null)
			{
				m_Equip[EQUIP.eWeapone].transform.parent = m_TransDummyWeapone;
				STRUCT_EQUIPITEM stEquipData = DataManager.Inst().GetEquipItemData(m_EquipIitem[(int)EQUIP.eWeapone].CardIndex, m_EquipIitem[(int)EQUIP.eWeapone].CardLevel);
				m_Equip[EQUIP.eWeapone].transform.localPosition = FN.HIDEWEAPONE_OFFSET_POS[stEquipData.HideOffset];
				m_Equip[EQUIP.eWeapone].transform.localEulerAngles = FN.HIDEWEAPONE_OFFSET_ANGLE[stEquipData.HideOffset];
			}

			m_bStateMoveUP = true;

			// A moving unit goes straight into the move-up run; a still one goes to the move-up
			// idle.
			if (m_Move)
			{
				SetAnimation("bow_moveUp");
				PlayAnimation(ANIMATION.eMoveFront, true);
			}
			else
				SetAnimation("MoveUpIdle");
			
			if (m_Animator != null)
				m_Animator.speed = 1.0f;
			m_ShaodwObject.SetActive(false);
		}
		else if (type == 3)
		{
			m_bStateMoveUP = false;
			ShowWeapone(m_AttackWeaponType);
			m_ShaodwObject.SetActive(true);
		}
	}

	/// <summary>
	/// Plays the state on both the low and high layers when both exist, otherwise on the default
	/// layer.
	/// </summary>
	public void SetAnimation(string ani)
	{
		if (m_Animator != null)
		{
			if (m_LowLayer != -1 && m_HighLayer != -1)
			{
				m_Animator.Play(ani, m_LowLayer);
				m_Animator.Play(ani, m_HighLayer);
			}
			else
				m_Animator.Play(ani);
		}

	}
	//타겟을 향한 시점을 잡아준다.
	public void ViewTarget(Player target)
	{
		if (target == null)
			return;
		// The angle is wrapped into 0 to 360, floored and negated as the view yaw; for example -30
		// becomes 330 and then -330.
		Vector3 LookAt = FN.GetViewMissileAngle360(target.GetTransFormLocalPos(), GetTransFormLocalPos());
		if (LookAt.y < 0)
			LookAt.y += 360;
		if (LookAt.y > 360)
			LookAt.y = LookAt.y - 360;
		UpdateUnitViewAngle(0, -Mathf.Floor(LookAt.y));
	}
	/// <summary>
	/// Central animation switch. Towers forward to TowerEvent. Dead units accept only death
	/// animations, idle turns into the current m_IdleAni, and attacks alternate eAttack1 and
	/// eAttack2. Running is not allowed to interrupt aiming or a jump unless anicancel is set. The
	/// chosen value goes to "State", and timers are armed for the return to idle or run.
	/// </summary>
	public void PlayAnimation(ANIMATION ani, bool anicancel = false)
	{
		if (m_TowerEvent != null)
		{
			m_TowerEvent.PlayAnimation(ani, anicancel);
			return;
		}

		if(m_Animator == null)
			return;

		// With exactly zero HP, only death animations are accepted.
		if (m_HP == 0 && ani != ANIMATION.eDeath1 && ani != ANIMATION.eDeath2)
			return;
		if (ani == ANIMATION.eDeath1 || ani == ANIMATION.eDeath2)
		{
			if(m_bStateMoveUP)
				ShowWeapone((int)GD.ATTACK_WEAPONE.eMOVEUP);
		}


		// Aiming becomes the idle animation; a moving unit plays eMoveAttack instead.
		if (ani == ANIMATION.eAim)
		{
			m_IdleAni = ANIMATION.eAim;
			if (m_IsMove)
				ani = ANIMATION.eMoveAttack;
			
			if(!m_strAimSound.Equals(string.Empty))
			{
				GameManager.Inst().PlaySfxSoundPlayCheck(m_strAimSound, m_Trans.localPosition, GD.MyPlayer == this);
			}
		}
		if (ani == ANIMATION.eFire || anicancel)
			m_IdleAni = ANIMATION.eIdle1;

		if (ani == ANIMATION.eIdle1)
			ani = m_IdleAni;

		if (m_AnimationCurrent == ANIMATION.eDeath1 || m_AnimationCurrent == ANIMATION.eDeath2)
		{	// 죽어서는 변경하질 않는다.
			if (m_HP <= 0)
				return;
		}


		if (m_IsUser)
		{
			if (ani == ANIMATION.eDeath1)
			{	// 죽는 모션을 2가지로 나눈다!!
				// RandomRange on integers excludes 100, so 51 to 99 pick the second death: 49
				// chances in 100.
				if (UnityEngine.Random.RandomRange(0, 100) > 50)
				{
					GameManager.Inst().PlaySfxSoundPlayCheck("Death2", m_Trans.localPosition, GD.MyPlayer == this);

					ani = ANIMATION.eDeath2;
				}
				else
				{
					GameManager.Inst().PlaySfxSoundPlayCheck("Death", m_Trans.localPosition, GD.MyPlayer == this);

					ani = ANIMATION.eDeath1;
				}
			}
		}
		else if (m_AnimationCurrent != ani && ani == ANIMATION.eMoveFront)
		{
			//애니메이션 즉시 캔슬 합니다.
			m_Animator.ForceStateNormalizedTime(0.0f);
			
		}
		if(m_UserAI != null)
		{
			if (ani != ANIMATION.eIdle1 && ani != ANIMATION.eAttack1)
				m_AttackActionCnt = 0;
		}
		if (ani == ANIMATION.eAttack1)
		{	// 공격 모션을 2가지로 나눈다!!
			if (m_strAttackSound.Equals(string.Empty) == false)
			{
				GameManager.Inst().PlaySfxSoundPlayCheck(m_strAttackSound, m_Trans.localPosition, GD.MyPlayer == this);
			}
			if(m_IdleAni == ANIMATION.eAim || m_IdleAni == ANIMATION.eMoveAttack)
				m_IdleAni = ANIMATION.eIdle1;
			// A moving melee user attacks with eMoveAttack from the start of the clip.
			if (m_IsUser && m_AttackWeaponType == (int)GD.ATTACK_WEAPONE.eMELLE && m_IsMove)
			{	// 이동상태없데이트와 역방향 사격 모션
				ani = ANIMATION.eMoveAttack;
				m_Animator.ForceStateNormalizedTime(0.0f);
			}
			else if (m_AnimationCurrent == ANIMATION.eAttack1)
				ani = ANIMATION.eAttack2;
			else
				ani = ANIMATION.eAttack1;
			// IDEL 상태에서는 유닛이 2타 공격을 한다!!
			if (m_AttackWeaponType == (int)GD.ATTACK_WEAPONE.eMELLE && !m_IsMove && m_UserAI != null)
			{
				ani = ANIMATION.eAttack1 + m_AttackActionCnt;
				m_AttackActionCnt ++;
				m_AttackActionCnt = m_AttackActionCnt % 2;
			}
			// A ranged bot stops moving when it fires.
			if(m_UserAI != null && m_AttackWeaponType == (int)GD.ATTACK_WEAPONE.eRANGE && m_IsMove)
			{
				m_IsMove = false;
			}
			// SFX Animation 처리!!!
			if (m_AnimatorSfx != null)
			{
				if (!m_WeaponeSfx.active)
					m_WeaponeSfx.SetActive(true);
				m_AnimatorSfx.PlaySfx(m_AnimationType, ani);
			}
		}
		else if (m_WeaponeSfx != null)
		{
			if (m_WeaponeSfx.active)
				ShowSwingEffect(false);
		}

		// While aiming or attacking on the move, a plain run request is dropped unless anicancel
		// is set; the same holds during a jump.
		if(m_AnimationCurrent == ANIMATION.eMoveAttack || m_IdleAni == ANIMATION.eAim || m_IdleAni == ANIMATION.eMoveAttack)
		{
			if(ani == ANIMATION.eMoveFront && anicancel == false)
				return;
		}
		if(m_AnimationCurrent == ANIMATION.eJump && ani == ANIMATION.eMoveFront && anicancel == false)
			return;
		m_Animator.SetInteger("State", (int)ani);
		AnimatorStateInfo stateInfo;
		// The state length is read from layer 1 for users and layer 0 for monsters.
		if(m_IsUser)
		{
			 stateInfo = m_Animator.GetCurrentAnimatorStateInfo(1);
		}
		else
		{
			stateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
		}
		
		m_SetIdleTime = 0.0f;
		m_SetMoveAniTime = 0.0f;
		// Idle returns after the clip length times the animator speed over the attack speed, plus
		// 0.1 seconds. With length 0.8, speed 1 and attack speed 2: 0.4 + 0.1 = 0.5 seconds.
		if (ani == ANIMATION.eAttack1 || ani == ANIMATION.eAttack2)
		{
			m_SetIdleTime = Time.time + stateInfo.length * m_Animator.speed / m_AttackSpeed + 0.1f;
		}
		// A moving melee attack returns to the run after the clip instead of to idle.
		if (ani == ANIMATION.eMoveAttack && m_AttackWeaponType == (int)GD.ATTACK_WEAPONE.eMELLE)
		{
			m_SetMoveAniTime = Time.time + stateInfo.length * m_Animator.speed / m_AttackSpeed;
			m_SetIdleTime = 0;
		}

		if (ani == ANIMATION.eMoveFront)
		{
			m_Animator.speed = m_OperMoveSpeed / FN.MOVE_ANIMATION_CRITERION;
		}
		if(ani == ANIMATION.eAttack1 || ani == ANIMATION.eAttack2 || ani == ANIMATION.eAim)
			m_Animator.speed = m_AttackSpeed;
		else
			m_Animator.speed = 1.0f;
		m_AnimationCurrent = ani;

	}


	/// <summary>
	/// Instantiates the prefab under "NPC/" as a child and rebuilds the bone map. The spine is
	/// cleared and then found again; the weapon dummy is only replaced when the new visual has one.
	/// </summary>
	GameObject LoadNPC(string strPrefab)
	{
		strPrefab = string.Format("NPC/{0}", strPrefab);
		GameObject prefab = ResourcesManager.Load(strPrefab);
		GameObject obj = FN.CreateGameObject(m_Trans, prefab, Vector3.zero, Vector3.zero);
		m_TransBone.Clear();
		BuildTransBone(obj.transform);
		m_TransSpain = null;
		if (m_TransBone.ContainsKey("Bip001 Spine"))
			m_TransSpain = m_TransBone["Bip001 Spine"];
		if (m_TransBone.ContainsKey("Dummy_weaponequip"))
			m_TransDummyWeapone = m_TransBone["Dummy_weaponequip"];
		return obj;
	}
	/// <summary>
	/// Same as LoadNPC, but for prefabs under "Unit/Base/".
	/// </summary>
	GameObject LoadBone(string strBone)
	{
		strBone = string.Format("Unit/Base/{0}", strBone);
		GameObject prefab = ResourcesManager.Load(strBone);
		GameObject obj = FN.CreateGameObject(m_Trans, prefab, Vector3.zero, Vector3.zero);
		m_TransBone.Clear();
		BuildTransBone(obj.transform);
		m_TransSpain = null;
		if (m_TransBone.ContainsKey("Bip001 Spine"))
			m_TransSpain = m_TransBone["Bip001 Spine"];
		if (m_TransBone.ContainsKey("Dummy_weaponequip"))
			m_TransDummyWeapone = m_TransBone["Dummy_weaponequip"];
		return obj;
	}
	/// <summary>
	/// Registers children before the node itself. Dictionary.Add throws on a repeated name, so node
	/// names in a visual must be unique.
	/// </summary>
	void BuildTransBone(Transform trans)
	{
		for (int i = 0; i < trans.childCount; i++)
		{
			BuildTransBone(trans.GetChild(i));
		}
		m_TransBone.Add(trans.name, trans);
	}



	/// <summary>
	/// Swaps every cloned material to the outline shader, or back to the original shader stored at
	/// the same index.
	/// </summary>
	public void OnMyTarget(bool target)
	{
		if (!target)
		{
			for (int i = 0; i < m_EquipRender.Count; i++)
			{
				m_EquipRender[i].shader = m_EquipRenderShader[i];
			}
		}
		else
		{
			Shader shader = null;
            if(m_MonsterID == FN.TOWER_NO || m_MonsterID == FN.TUTORIAL_TOWER_NO)
                shader = SelectTargetTowerShader;
            else
				shader = SelectTargetShader;
			for (int i = 0; i < m_EquipRender.Count; i++)
			{
				m_EquipRender[i].shader = shader;
			}
		}
	}

	/// <summary>
	/// Gives the unit its own Material objects and records them with their original shaders.
	/// Monsters clone every material on every renderer of the visual. Users clone one material per
	/// renderer of each equipment piece. All clones start with no hit flash and a white color.
	/// </summary>
	void UpdateMaterList()
	{
		for (int i = 0; i < m_EquipRender.Count; i++)
			m_EquipRender[i] = null;
		m_EquipRender.Clear();
		for(int i = 0 ; i < m_EquipRenderShader.Count; i ++)
			m_EquipRenderShader[i] = null;
		m_EquipRenderShader.Clear();
		if (!m_IsUser)
		{
			SkinnedMeshRenderer[] skinMeshArray = m_UnitVisual.GetComponentsInChildren<SkinnedMeshRenderer>();
			for (int skinNo = 0; skinNo < skinMeshArray.Length; skinNo++)
			{
				Material[] clonMatArray = new Material[skinMeshArray[skinNo].materials.Length];
				for (int matno = 0; matno < skinMeshArray[skinNo].materials.Length; matno++)
				{
					clonMatArray[matno] = new Material(skinMeshArray[skinNo].materials[matno]);
					m_EquipRender.Add(clonMatArray[matno]);
					m_EquipRenderShader.Add(clonMatArray[matno].shader);
				}
				skinMeshArray[skinNo].materials = clonMatArray;
			}

			MeshRenderer[] meshArray = m_UnitVisual.GetComponentsInChildren<MeshRenderer>();
			for (int meshNo = 0; meshNo < meshArray.Length; meshNo++)
			{
				Material[] clonMatArray = new Material[meshArray[meshNo].materials.Length];
				for (int matno = 0; matno < meshArray[meshNo].materials.Length; matno++)
				{
					clonMatArray[matno] = new Material(meshArray[meshNo].materials[matno]);
					m_EquipRender.Add(clonMatArray[matno]);
					m_EquipRenderShader.Add(clonMatArray[matno].shader);
				}
				meshArray[meshNo].materials = clonMatArray;
			}
		}
		else
		{
			foreach (KeyValuePair<EQUIP, GameObject> Datas in m_Equip)
			{
				if (Datas.Value == null)
					continue;
				GameObject obj = Datas.Value;

				SkinnedMeshRenderer[] skinMeshArray = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
				for (int skinNo = 0; skinNo < skinMeshArray.Length; skinNo++)
				{
					Material clonMat = new Material(skinMeshArray[skinNo].material);
					m_EquipRender.Add(clonMat);
					m_EquipRenderShader.Add(clonMat.shader);
					skinMeshArray[skinNo].material = clonMat;
				}

				MeshRenderer[] meshArray = obj.GetComponentsInChildren<MeshRenderer>();
				for (int meshNo = 0; meshNo < meshArray.Length; meshNo++)
				{
					Material clonMat = new Material(meshArray[meshNo].material);
					m_EquipRender.Add(clonMat);
					m_EquipRenderShader.Add(clonMat.shader);
					meshArray[meshNo].material = clonMat;
				}
			}
		}
		for (int i = 0; i < m_EquipRender.Count; i++)
		{
			m_EquipRender[i].SetFloat("_HitValue", 0.0f);
			m_EquipRender[i].SetColor("_Color", Color.white);
		}
	}

	/// <summary>
	/// Destroys the slot's old object, then loads "Unit/" plus the name. The first skinned mesh is
	/// instantiated and its bones remapped by name onto this unit's skeleton, with unmatched bones
	/// left null; the root bone must exist in the map. Without skinned meshes, the first mesh whose
	/// parent name matches a bone is attached to that bone with a copied transform. If nothing
	/// loads or matches, the slot stays null.
	/// </summary>
	void SetEqip(EQUIP slot, string strPrfb)
	{
		strPrfb = string.Format("Unit/{0}", strPrfb);
		if (!m_Equip.ContainsKey(slot))
		{
			m_Equip[slot] = null;
		}
		else
		{
			FN.DestroyObject(m_Equip[slot]);
			m_Equip[slot] = null;
		}
        
		GameObject prefab = ResourcesManager.Load(strPrfb);
		if (prefab == null)
			return;
		SkinnedMeshRenderer[] skinMeshArray = prefab.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int skinNo = 0; skinNo < skinMeshArray.Length; skinNo++)
		{
			GameObject obj = FN.CreateGameObject(m_Trans, skinMeshArray[skinNo].gameObject, Vector3.zero, Vector3.zero);
			m_Equip[slot] = obj;
			SkinnedMeshRenderer eqipSkin = obj.GetComponent<SkinnedMeshRenderer>();
			Transform[] boneLists = new Transform[skinMeshArray[skinNo].bones.Length];
			for (int i = 0; i < eqipSkin.bones.Length; i++)
			{
				if (m_TransBone.ContainsKey(skinMeshArray[skinNo].bones[i].name))
				{
					boneLists[i] = m_TransBone[skinMeshArray[skinNo].bones[i].name];
				}
			}
			eqipSkin.rootBone = m_TransBone[skinMeshArray[skinNo].rootBone.name];
			eqipSkin.bones = boneLists;
			return;
		}
		MeshRenderer[] meshArray = prefab.GetComponentsInChildren<MeshRenderer>();
		for (int meshNo = 0; meshNo < meshArray.Length; meshNo++)
		{
			if (m_TransBone.ContainsKey(meshArray[meshNo].transform.parent.name))
			{
				GameObject obj = FN.CreateGameObject(m_TransBone[meshArray[meshNo].transform.parent.name], meshArray[meshNo].gameObject, Vector3.zero, Vector3.zero);
				m_Equip[slot] = obj;
				FN.CopyTransform(meshArray[meshNo].transform, obj.transform);
				return;
			}
		}
	}

	public void Set_Ai_State(STRUCT_AISTATE aistate)
	{
	}
	/// <summary>
	/// Forwards the state to whichever AI component this unit has.
	/// </summary>
	public void Ai_State(STRUCT_AISTATE aistate)
	{
		if (m_UserAI != null)
			m_UserAI.MSG_AI(aistate);
		if (m_AIProc != null)
			m_AIProc.MSG_AI(aistate);
	}

	/// <summary>
	/// Only bots receive the arrow result.
	/// </summary>
	public void ArrowResult(bool hit)
	{
		if (m_UserAI != null)
		{
			m_UserAI.ArrowResult(hit);
		}
	}
}
