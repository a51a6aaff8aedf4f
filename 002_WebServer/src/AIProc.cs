/*
 * Drives one AI-controlled unit as a state machine over m_AIMode, with a per-unit aggro table and
 * periodic status reports. Update calls Sec1_Event every frame while war time remains. Sec1_Event
 * runs AI_2SecProc only once the server tick passes m_Ai2SecTime, and it also removes units whose
 * lifetime has run out. AI_2SecProc changes the mode and sends move and attack messages through
 * AIManager. GetAIState works out a compact decision record (event code, position, params) for its
 * caller, and MSG_AI applies such a record to this unit. InitData has to run first, because every
 * other method reads m_player and m_Monster, and it creates the aggro dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AssemblyCSharp;

public class AIProc : MonoBehaviour {
	
	/// <summary>
	/// Zeroed by the m_AttackTarget setter when the target changes (and on every assignment for
	/// non-tower units), and overwritten from Param2 of an incoming eTowerAttackTarget state.
	/// </summary>
	public int m_TowerAttackCount = 0;
	
	/// <summary>
	/// Owner id from InitData; the owning Player itself is resolved into m_OwnerPlayer.
	/// </summary>
	private ushort m_OwnerMob;
	/// <summary>
	/// Monster data from InitData; its Type, Move_Ai, FindType, AttackType, ranges and Atk_Cycle
	/// choose most of the branches below.
	/// </summary>
	private STRUCT_MONSTER m_Monster;
	private Player m_player;
	public AI_MODE m_AIMode;
	/// <summary>
	/// Server tick after which the next AI step is due. AI_2SecProc adds nextTime to it, and
	/// GetAIState sets it to tick + Atk_Cycle after an attack decision.
	/// </summary>
	private long m_Ai2SecTime;
	
	/// <summary>
	/// Null when FindMob finds no unit for the owner id.
	/// </summary>
	private Player m_OwnerPlayer = null;
	/// <summary>
	/// Backing field; go through m_AttackTarget so that dead targets are dropped and the tower
	/// marker effect is kept in step.
	/// </summary>
	private Player m_AtackTargetMob = null;
	
	/// <summary>
	/// Sequence number passed to MSG_AttackCastUnit for guided and ranged shots; InitData resets it
	/// to 1 and each shot adds one.
	/// </summary>
	private ushort m_StandoffAttackCount = 1;
	
	/// <summary>
	/// Home point used by leashing and returning. For Move_Ai 5 units InitData replaces it with the
	/// first enemy-team tower position.
	/// </summary>
	private Vector3 m_PosHome;
	private Transform m_Trans = null;
	/// <summary>
	/// Falls back to the unit's own transform when there is no owner, so the distance to the owner
	/// is then zero.
	/// </summary>
	private Transform m_TransOwner = null;
	private float m_AttackCoolTime = 0f;
	/// <summary>
	/// Marker effect spawned on a tower's current target.
	/// </summary>
	private GameObject m_SfxAttackTarget = null;
	
	/// <summary>
	/// Unit position at the moment the last move message was sent; SendMsgMove compares against it
	/// to notice when the unit has barely moved.
	/// </summary>
	private Vector3 sendMovePos = Vector3.zero;
	
	/// <summary>
	/// The getter clears a target whose HP is at or below zero before returning it. The setter
	/// treats the two tower ids specially, destroying the old marker and spawning a new one on the
	/// new target.
	/// </summary>
	public Player m_AttackTarget{
		get{
			if(m_AtackTargetMob != null)
			{
				if(m_AtackTargetMob.m_HP <= 0)
				{
					// Assigning through the property rather than the field also runs the tower
					// marker cleanup in the setter.
					m_AttackTarget = null;
				}
			}
			
			return m_AtackTargetMob;
		}
		set
		{
			if(m_player.m_MonsterID == FN.TOWER_NO || m_player.m_MonsterID == FN.TUTORIAL_TOWER_NO)
			{
				if(m_AtackTargetMob != null)
				{
					// The marker and the count are cleared only when both an old target and a
					// marker exist. This also restarts the count when the same target is
					// reassigned.
					if(m_SfxAttackTarget != null)
					{
						FN.DestroyObject(m_SfxAttackTarget);
						m_SfxAttackTarget = null;
						m_TowerAttackCount = 0;
					}
				}
				
				// The count survives only when the same target is reassigned and no marker was
				// present.
				if(m_AtackTargetMob != value)
					m_TowerAttackCount = 0;
				
				m_AtackTargetMob = value;
			
			// A new marker is created only for a non-null target, using the target's transform and
			// its head offset.
			if(m_AtackTargetMob)
			{
				GameObject modelTarget=ResourcesManager.Load("Sfx/towertarget");
				if(modelTarget != null)
				{
					m_SfxAttackTarget = FN.CreateGameObject(m_AtackTargetMob.m_Trans, modelTarget, m_AtackTargetMob.m_AddHeadPos, Vector3.zero);
				}
			}		
			}
			else
			{
				// Non-tower units keep no marker and restart the count on every assignment.
				m_AtackTargetMob = value;
				m_TowerAttackCount = 0;
			}
		}
	}

	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable () {
		// Restarting the schedule at the current tick keeps a re-enabled unit from running one
		// step per frame to catch up on an old m_Ai2SecTime, since AI_2SecProc adds only nextTime
		// per step.
		m_Ai2SecTime = FN.ServerTick;
	}
	
	/// <summary>
	/// Keyed by attacker mob id cast to int. Each value holds accumulated points and an expiry tick
	/// 15000 ms after the last hit. InitData creates or clears it.
	/// </summary>
	private	Dictionary<int,STRUCT_AIAGGRO> m_AiAggro = null;
	
	/// <summary>
	/// Tick after which a unit with a non-zero LifeTime is removed. InitData sets it from the
	/// create time, RemoveSet forces it to now, and it is zeroed once the kill time has been
	/// reported.
	/// </summary>
	long m_RemoveTime;
	
	/// <summary>
	/// Called every frame from Update despite its name; the AI step inside is throttled by
	/// m_Ai2SecTime.
	/// </summary>
	public void Sec1_Event()
	{
		// Outside the tutorial nothing runs while the network is disconnected.
		if(UIManager.Inst().m_bTutorial == false && CNetworkManager.GetInstance().IsConnected() == false)
		{
			return;
		}

		
		if(m_Monster.Type == 5)
		{
			// Disabling the component stops Update, so a Type 5 unit stays idle until re-enabled,
			// when OnEnable resets its schedule.
			enabled = false;
			return;
		}
		else if(m_Monster.Type == 4)
		{
			// Type 4 units never run AI steps: they only send status and expire, and they return
			// before the war-time logic.
			CheckUpdate();
						
			// The m_RemoveTime != 0 test stops the removal from repeating once the kill time has
			// been reported and the field zeroed.
			if(m_Monster.LifeTime != 0 && m_RemoveTime != 0 && m_RemoveTime < FN.ServerTick)
			{
				GameManager.Inst().RemoveMob(m_player.m_Mob);
				
				// Reports go out only where GD.m_ReportMob equals GD.m_MyMob, and only there is
				// m_RemoveTime zeroed.
				if(GD.m_ReportMob == GD.m_MyMob)
				{
					NetMSGManager.MSG_UpdateMobKillTime(m_player.m_MonsterID, m_player.m_Mob, m_player.m_CreateTime);
				    m_RemoveTime = 0;
				}
			}
			
			return;
		}
		
		long tick = FN.ServerTick;
		if(GD.m_WarRemainTime > 0)
		{
			if(tick > m_Ai2SecTime)
			{
				// Type 4 has already returned above, so here only Type 3 skips the AI step. That
				// path does not advance m_Ai2SecTime, so CheckUpdate's own timer is what throttles
				// it.
				if(m_Monster.Type != 3 && m_Monster.Type != 4)
				{
					AI_2SecProc();
				}
				else
				{
					CheckUpdate();
				}
			}
		}
		
		// Example: create time 10000 with LifeTime 30 gives m_RemoveTime 40000, so the unit is
		// removed on the first frame past tick 40000. Team 2 units skip this branch.
		if(m_Monster.LifeTime != 0 && m_RemoveTime < FN.ServerTick && m_player.m_Team != 2)
		{
			GameManager.Inst().RemoveMob(m_player.m_Mob);
			
			if(GD.m_ReportMob == GD.m_MyMob)
			{
				NetMSGManager.MSG_UpdateMobKillTime(m_player.m_MonsterID, m_player.m_Mob, m_player.m_CreateTime);
				m_RemoveTime = 0;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Nothing runs at all while the war timer is zero.
		if(GD.m_WarRemainTime == 0)
			return;
		
		Sec1_Event();
	}
	
	public void RemoveSet()
	{
		// Takes effect on the next Sec1_Event, and only for units with a non-zero LifeTime,
		// because the removal checks test LifeTime.
		m_RemoveTime = FN.ServerTick;
	}
	
	public STRUCT_MONSTER GetMonsterData()
	{
		return m_Monster;
	}
	
	
	/// <summary>
	/// Must be called before any other method. m_player is assigned before the m_AttackTarget reset
	/// because the setter reads m_player.m_MonsterID.
	/// </summary>
	public void InitData(ushort _owner, Player _player, STRUCT_MONSTER mondata, Vector3 _poshome, uint createtime)
	{	
		m_OwnerMob = _owner;
		
		m_player = _player;	
		m_Monster = mondata;
		
		// Create time is in milliseconds and LifeTime is multiplied by 1000. Example: create time
		// 5000 with LifeTime 60 gives 65000. The sum is cast to uint before it is stored in the
		// long.
		m_RemoveTime = (uint)(createtime + mondata.LifeTime * 1000);
		
		// Going through the setter also destroys a tower marker left from an earlier init.
		m_AttackTarget = null;
		// Makes the first AI step due right away.
		m_Ai2SecTime = FN.ServerTick;
	
		m_AIMode = AI_MODE.eStand;
		
		m_PosHome = _poshome;
		
		
		m_OwnerPlayer = GameManager.Inst().FindMob(_owner);
		
		// A Move_Ai 5 unit with an owner takes as its home the first tower whose team differs from
		// the owner's. If there is none, _poshome stays.
		if(m_Monster.Move_Ai == 5 && m_OwnerPlayer != null)
		{
			for(int i = 0 ; i < GD.m_TowerPlayer.Length ; i++)
			{
				if(GD.m_TowerPlayer[i] == null)
					continue;
				
				if(GD.m_TowerPlayer[i].m_Team == m_OwnerPlayer.m_Team)
					continue;
				
				m_PosHome = GD.m_TowerPlayer[i].GetTransFormLocalPos();
				break;
			}
		}
		
		
		m_Trans = transform;
				
		if(m_OwnerPlayer != null)
		{
			m_TransOwner = m_OwnerPlayer.transform;
		}
		else
		{
			m_TransOwner =  m_Trans;
		}
		
		// Guided and ranged shot numbering restarts with each init.
		m_StandoffAttackCount = 1;
		
		// Clearing the last reported values makes CheckUpdate's "nothing changed" test fail at its
		// next due time, so a fresh report follows.
		m_UpdatePos = Vector3.zero;
		m_UpdateHP = 0;
		
		// The dictionary is reused across inits rather than reallocated.
		if(m_AiAggro == null)
			m_AiAggro = new Dictionary<int,STRUCT_AIAGGRO>();
		else
			m_AiAggro.Clear();
		
	}

	
	/// <summary>
	/// Drops a unit from both the current target and the aggro table. A null argument is ignored.
	/// The int cast matches the key form SetDamage and AddAiAggro use.
	/// </summary>
	public void RemoveTarget(Player target)
	{
		if(target == null)
			return;
		
		if(m_AttackTarget == target)
		{
			m_AttackTarget = null;
		}
		
		if(m_AiAggro.ContainsKey((int)target.m_Mob) == true)
		{
			m_AiAggro.Remove((int)target.m_Mob);
		}
	}
	
	/// <summary>
	/// Selects a search by FindType. The first five kinds delegate to GameManager with an exclusion
	/// unit and protectRange, which is Return_Range minus 0.5 (Return_Range 10 gives 9.5). Attacked
	/// picks from the aggro table. Any other FindType yields null.
	/// </summary>
	public Player FindAttackTarget(Player att_Unit, float maxDist)
	{
		Player except = null;
		float protectRange = m_Monster.Return_Range - 0.5f;
		
		// Followers (Move_Ai 2) exclude their owner from the search.
		if(m_Monster.Move_Ai == 2)
			except = m_OwnerPlayer;
		
		if(m_Monster.FindType == ATTACKFIEND_TYPE.Min)
		{
			return GameManager.Inst().FindAttackTarget(m_player, maxDist, except, protectRange);
		}
		else if(m_Monster.FindType == ATTACKFIEND_TYPE.User)
		{
			return GameManager.Inst().FindAttackTargetUser(m_player, maxDist, except, protectRange);
		}
		else if(m_Monster.FindType == ATTACKFIEND_TYPE.Tower)
		{
			return GameManager.Inst().FindAttackTargetTower(m_player, maxDist, except, protectRange);
		}
		else if(m_Monster.FindType == ATTACKFIEND_TYPE.Air)
		{
			return GameManager.Inst().FindAttackTargetAir(m_player, maxDist, except, protectRange);
		}
		else if(m_Monster.FindType == ATTACKFIEND_TYPE.Ground)
		{
			return GameManager.Inst().FindAttackTargetGround(m_player, maxDist, except, protectRange);
		}
		else if(m_Monster.FindType == ATTACKFIEND_TYPE.Attacked)
		{
			
			// Attacked mode picks the unexpired aggro entry with the most points. Because only a
			// strictly higher running maximum skips an entry, an entry tying the maximum replaces
			// it, and a 0-point entry can still be chosen.
			int maxAggro = 0;
			Player maxMob = null;
			
			foreach (KeyValuePair<int, STRUCT_AIAGGRO> item in m_AiAggro)
			{
				STRUCT_AIAGGRO aggro = item.Value;
				
				if(maxAggro > aggro.point)
					continue;
				
				// Expired entries are only skipped here; they are removed by the retarget sweep in
				// the eAttack branches.
				if(aggro.updatetime > FN.ServerTick)
				{
					Player _player = GameManager.Inst().FindMob(item.Key);
					if(_player != null)
					{
						// The distance filters apply only when an exclusion unit is set (Move_Ai
						// 2), and they are measured from that unit.
						if(except != null)
						{
							float dis = FN.UnitDistance(_player, except);
							if(dis >= maxDist)
								continue;
							
							if(m_Monster.Move_Ai == 0 && m_Monster.Return_Range != 0)
							{
								float disHome = Vector3.Distance(_player.GetTransFormLocalPos(), m_PosHome) - (_player.m_Radius + except.m_Radius);
								if(disHome >= m_Monster.Return_Range)
									continue;
							}
						}
						
						maxAggro = aggro.point;
						maxMob = _player;
					}
				}
			}
			
			return maxMob;
		}
		return null;
	}
	
	private void SendMsgMove(byte dir, Vector3 pos)
	{
		// Units with zero Move_Speed never send movement.
		if(m_Monster.Move_Speed == 0)
			return;
		float dis = Vector3.Distance(m_Trans.localPosition, sendMovePos);
		// If the unit moved less than 0.25 since the last send, the destination is passed through
		// FN.MoveDirectionPos with +90 for even mob ids and -90 for odd ones, so the two parities
		// get opposite angles.
		if(dis < 0.25f)
		{	
			if(m_player.m_Mob % 2 == 0)
			{
				pos = FN.MoveDirectionPos(90f, m_Trans.localPosition, pos);
			}
			else
			{
				pos = FN.MoveDirectionPos(-90f, m_Trans.localPosition, pos);
			}
		}
		AIManager.Inst().MSG_Move (m_player.m_Mob, 0, dir, m_Trans.localPosition, pos, 0);
		// Records where the unit stood when sending, not the destination.
		sendMovePos = m_Trans.localPosition;
	}
	
	/// <summary>
	/// Runs one AI step and at the end adds nextTime (default 1000 ms) to m_Ai2SecTime. Every early
	/// return skips both CheckUpdate and that advance, so the next step runs on the next frame;
	/// mode changes take effect without waiting.
	/// </summary>
	private void AI_2SecProc()
	{
		long nextTime = 1000;
		
		// Dead units do nothing, and their schedule is not advanced.
		if(m_player.m_HP <= 0)
			return;
		
		// While imprinted, the unit only checks whether its host reached HP 0. If it has, it
		// reports the release with 0 and clears the link; either way the step ends here.
		if(m_player.m_ImprintMob != 0)
		{
			Player _attachObj = GameManager.Inst().FindMob(m_player.m_ImprintMob);
			if(_attachObj != null && _attachObj.m_HP == 0)
			{
				if(GD.m_ReportMob == GD.m_MyMob)
				{
					NetMSGManager.MSG_Imprint(m_player.m_ImprintMob, m_player.m_Mob, 0);
				}
				m_player.m_ImprintMob = 0;
			}
			
			return;
		}
		
		// Move_Ai 0 units have a leash. Once farther than Return_Range from home they switch to
		// eReturn and drop their target; a Return_Range of 0 disables the leash.
		if(m_Monster.Move_Ai == 0)
		{
			float posdis = Vector3.Distance(m_Trans.localPosition, m_PosHome);
			if(m_AIMode != AI_MODE.eReturn && m_Monster.Return_Range != 0 && posdis > m_Monster.Return_Range)
			{
				m_AIMode = AI_MODE.eReturn;
				
				m_AttackTarget = null;
				
				return;
			}
		}
		else if(m_Monster.Move_Ai == 2) // 따라다니는놈
		{
			// Followers switch to following when the owner is beyond Return_Range but still inside
			// Sigth. An owner beyond Sigth does not trigger this.
			float posdis = Vector3.Distance(m_TransOwner.localPosition, m_Trans.localPosition);
			
			if(m_AIMode != AI_MODE.eFloowMove && m_Monster.Return_Range != 0 && posdis > m_Monster.Return_Range && posdis < m_Monster.Sigth)
			{
				m_AIMode = AI_MODE.eFloowMove;
				
				m_AttackTarget = null;
				
				return;
			}
		}
		else if(m_Monster.Move_Ai == 5)
		{
			// With no target, a Move_Ai 5 unit is pushed into eMoveAttackTower from any other
			// mode, including the eStand it reaches on arrival.
			if(m_AIMode != AI_MODE.eMoveAttackTower && m_AttackTarget == null)
			{
				m_AIMode = AI_MODE.eMoveAttackTower;
				return;
			}
			
		}
		
		if(m_AIMode == AI_MODE.eStand)
		{
			if(m_AttackTarget != null)
			{
				m_AttackTarget = null;
			}
			
			// eStand drops any target and searches out to Sigth.
			Player _attackTarget = FindAttackTarget(m_player, m_Monster.Sigth);
			
			if(_attackTarget != null)
			{
				// The distance is floored before comparing. Example: with Atk_Range 3, a distance
				// of 2.9 floors to 2 and starts an attack, while 3.4 floors to 3 and chases
				// instead.
				float distance = Mathf.Floor(FN.UnitDistance(m_player, _attackTarget));
				
				if(distance < m_Monster.Atk_Range)
				{
					Vector3 dir = _attackTarget.GetTransFormLocalPos() - m_player.GetTransFormLocalPos();
					m_AttackTarget = _attackTarget;
					m_AIMode = AI_MODE.eAttackWait;
					
					// Resetting the schedule to now and returning makes the eAttackWait step run
					// on the next frame.
					m_Ai2SecTime = FN.ServerTick;
					return;
				}
				else if(m_Monster.Move_Speed != 0)
				{
					m_AttackTarget = _attackTarget;
					m_AIMode = AI_MODE.eAttackMove;
					return;
				}
				
			}
			else
			{
				// A follower with nothing in sight resumes following; other units search again
				// after 500 ms.
				if(m_Monster.Move_Ai == 2)
				{
					m_AIMode = AI_MODE.eFloowMove;
					
					m_AttackTarget = null;
				}
				else
				{
					nextTime = 500;
				}
			}
		}
		else if(m_AIMode == AI_MODE.eMoveAttackTower)
		{
			// Marching units attack anything within Sigth before moving on.
			Player _attackTarget = FindAttackTarget(m_player, m_Monster.Sigth);
			
			if(_attackTarget != null)
			{
				Vector3 dir = _attackTarget.GetTransFormLocalPos() - m_player.GetTransFormLocalPos();
				m_AttackTarget = _attackTarget;
				m_AIMode = AI_MODE.eAttackWait;
				return;
			}
			
			// Heading for the move message. The angle from FN is negated, shifted by 90, wrapped
			// into 0..360 and halved so it fits a byte. Example: a y of 200 becomes -200, then
			// -110, then 250, then 125.
			Vector3 dd = -FN.GetAngle360ToDiraion(m_Trans.localPosition, m_PosHome);		
	
			dd.y = dd.y + 90;
			if(dd.y < 0)
				dd.y += 360;
			
			if(dd.y > 360)
				dd.y = dd.y - 360;
			
			dd.y = Mathf.Floor(dd.y * 0.5f);
			
			Vector3 TargetPos = Vector3.zero;
			
			float _dis = Vector3.Distance(m_PosHome, m_Trans.localPosition);
			
			// Within 2.5 of home the unit heads straight there and becomes eStand. Otherwise the
			// destination is a point 0.5 from home on the unit's side, since MoveTowards steps
			// from home toward the unit.
			if(_dis < 2.5f)
			{
				TargetPos = m_PosHome;
				m_AIMode = AI_MODE.eStand;		
			}
			else
			{
				TargetPos = Vector3.MoveTowards(m_PosHome, m_Trans.localPosition, 0.5f);
			}
			
			nextTime = 500;
			
			SendMsgMove((byte)dd.y, TargetPos);			
			// A unit already within 0.1 of home also becomes eStand.
			_dis = Vector3.Distance(m_PosHome, m_Trans.localPosition);
			if(_dis < 0.1f)
				m_AIMode = AI_MODE.eStand;
		}
		else if(m_AIMode == AI_MODE.eAttack)
		{
			// The attack itself is issued in eAttackWait, so the modes alternate eAttackWait,
			// eAttack, eAttackWait. This branch only reconsiders the target.
			m_AIMode = AI_MODE.eAttackWait;
			
			if(m_AttackTarget != null)
			{
				// Retargeting is considered only while the current target is above 20% HP, using
				// integer math: 45 of 200 HP gives 4500/200 = 22.
				int HpPer = m_AttackTarget.m_HP * 100 / m_AttackTarget.m_MaxHP;
				if(HpPer > 20)
				{
					List<int> delno = new List<int>();
					
					int maxAggro = 0;
					int maxAggroMob = 0;
					
					int minHP = 100;
					int minHPMob = 0;
					// Expired keys are collected and removed after the loop because removing from
					// a Dictionary while enumerating it throws. Among live entries the loop tracks
					// the highest points and the lowest HP percent under 10.
					foreach (KeyValuePair<int, STRUCT_AIAGGRO> item in m_AiAggro)
					{
						STRUCT_AIAGGRO aggro = item.Value;
						if(aggro.updatetime < FN.ServerTick)
						{
							delno.Add(item.Key);
						}
						else
						{
							if(maxAggro < aggro.point)
							{
								maxAggro = aggro.point;
								maxAggroMob = item.Key;
							}
							
							Player _mob = GameManager.Inst().FindMob(item.Key);
							if(_mob != null)
							{
								HpPer = _mob.m_HP * 100 / _mob.m_MaxHP;
								
								if(HpPer < 10 && HpPer < minHP)
								{
									minHP = HpPer;
									minHPMob = item.Key;
								}
							}
						}
					}
					
					if(delno.Count > 0)
					{
						for(int i = 0 ; i < delno.Count ;i++)
						{
							m_AiAggro.Remove(delno[i]);
						}
						delno.Clear();
					}
					
					// A nearly dead attacker is preferred over the highest-aggro one. Key 0 means
					// none was found; FindMob may return null, which clears the target.
					if(minHPMob != 0)
					{
						m_AttackTarget = GameManager.Inst().FindMob(minHPMob);
					}
					else if(maxAggroMob != 0)
					{
						m_AttackTarget = GameManager.Inst().FindMob(maxAggroMob);
					}
				}		
			}
			
			// A suicide unit looks for users within Dmg_Range of its head. If the first slot is
			// filled, it sends the attack list and removes itself; otherwise it closes to 2 units
			// from a living target.
			if(m_Monster.AttackType == ATTACK_TYPE.eSuicide)
			{
				Vector3 targetpos = m_player.GetTransFormLocalHeadPos();
				Player[] _attackTarget = GameManager.Inst().FindDistanceUser(m_player, targetpos, m_player, m_player.m_stMonsterData.Dmg_Range);
				if(_attackTarget[0] != null)
				{
					AIManager.Inst ().MSG_AttackList (m_player.m_Mob, 0, _attackTarget, 0, targetpos, 0);
					GameManager.Inst().RemoveMob(m_player.m_Mob);
					
					if(GD.m_ReportMob == GD.m_MyMob)
					{
						NetMSGManager.MSG_UpdateMobKillTime(m_player.m_MonsterID, m_player.m_Mob, m_player.m_CreateTime);
						m_RemoveTime = 0;
					}
				}
				else if(m_AttackTarget != null)
				{					
					if(m_AttackTarget.m_HP != 0)
					{
						Vector3 d = - FN.GetAngle360ToDiraion(m_Trans.localPosition, m_AttackTarget.GetTransFormLocalPos());
		
						d.y = d.y + 90;
						if(d.y < 0)
							d.y += 360;
						
						if(d.y > 360)
							d.y = d.y - 360;
						
						d.y = Mathf.Floor(d.y * 0.5f);
						
						Vector3 AttackPos = Vector3.MoveTowards(m_AttackTarget.GetTransFormLocalPos(), m_Trans.localPosition, 2f);
						
						// No move is sent when the approach point is within 0.1 of the unit.
						if(Vector3.Distance(AttackPos, m_Trans.localPosition) > 0.1f)	
							SendMsgMove((byte)d.y, AttackPos);
						
					}		
					else
					{
						m_AttackTarget = null;
						m_AIMode = AI_MODE.eStand;
					}
				}
				
				nextTime = m_Monster.Atk_Cycle;
			}
			
			// This return skips CheckUpdate and the schedule advance, so eAttackWait follows on
			// the next frame.
			return;
		}
		else if(m_AIMode == AI_MODE.eAttackWait)
		{			
			if(m_AttackTarget == null)
			{
				m_AIMode = AI_MODE.eStand;
				return;
			}
			
			// A dead target, or one that IsAttack rejects for this unit, sends the unit back to
			// eStand.
			if(m_AttackTarget.m_HP == 0 || m_AttackTarget.IsAttack(m_player) == false)
			{
				m_AttackTarget = null;
				m_AIMode = AI_MODE.eStand;
				return;
			}
			
			
			// Guided shots need a clear line from head to body and raw distance within Atk_Range,
			// and they carry the target id. Ranged shots below do the same but pass 0 as the
			// target.
			if(m_Monster.AttackType == ATTACK_TYPE.eGuided)
			{	
				Vector3 startPos = m_player.GetTransFormLocalHeadPos();
				Vector3 targetPos = m_AttackTarget.GetTransFormBodyPos();
				
				if(FN.ObstaclesBlockCehck(startPos, targetPos))
				{
					m_AttackTarget = null;
					m_AIMode = AI_MODE.eStand;
					return;
				}
				
				float distance = FN.UnitDistance(m_player, m_AttackTarget);
				
				if(distance > m_Monster.Atk_Range)
				{
					m_AttackTarget = null;
					m_AIMode = AI_MODE.eStand;
					return;
				}
				
				// Shots start at the bullet start position raised by Bulletpos.
				Vector3 StartPos = m_player.GetBulletStartPos() + new Vector3(0, m_Monster.Bulletpos, 0);
				Vector3 Angle = FN.GetViewMissileAngle360(targetPos, StartPos);
				
				AIManager.Inst ().MSG_AttackCastUnit (m_player.m_Mob, m_StandoffAttackCount, StartPos, targetPos, m_AttackTarget.m_Mob, Angle.x, -Angle.y);			
				
				// The evening event slows the tower's guided fire: Atk_Cycle 1000 gives 1250 ms.
				if(m_player.m_MonsterID == FN.TOWER_NO && GD.EVENING_EVENT)
				{
					nextTime = m_Monster.Atk_Cycle * 125 / 100;
				}
				else
				{
					nextTime = m_Monster.Atk_Cycle;
				}
				
				m_StandoffAttackCount++;
				
			}
			else if(m_Monster.AttackType == ATTACK_TYPE.eRange)
			{	
				
				
				Vector3 startPos = m_player.GetTransFormLocalHeadPos();
				Vector3 targetPos = m_AttackTarget.GetTransFormBodyPos();
				
				if(FN.ObstaclesBlockCehck(startPos, targetPos))
				{
					m_AttackTarget = null;
					m_AIMode = AI_MODE.eStand;
					return;
				}
				
				float distance = FN.UnitDistance(m_player, m_AttackTarget);
				
				if(distance > m_Monster.Atk_Range)
				{
					m_AttackTarget = null;
					m_AIMode = AI_MODE.eStand;
					return;
				}
				
				Vector3 StartPos = m_player.GetBulletStartPos() + new Vector3(0, m_Monster.Bulletpos, 0);
				Vector3 Angle = FN.GetViewMissileAngle360(targetPos, StartPos);
				
				AIManager.Inst ().MSG_AttackCastUnit (m_player.m_Mob, m_StandoffAttackCount, StartPos, targetPos, 0, Angle.x, -Angle.y);			
				
				// For ranged tower fire the factor is 150%: Atk_Cycle 1000 gives 1500 ms.
				if(m_player.m_MonsterID == FN.TOWER_NO && GD.EVENING_EVENT)
				{
					nextTime = m_Monster.Atk_Cycle * 150 / 100;
				}
				else
				{
					nextTime = m_Monster.Atk_Cycle;
				}
				
				m_StandoffAttackCount++;
				
			}
			else if(m_Monster.AttackType == ATTACK_TYPE.eMelee)
			{
				Vector3 startPos = m_player.GetTransFormLocalHeadPos();
				Vector3 targetPos = m_AttackTarget.GetTransFormLocalPos();
				// Unlike eStand, this distance is not floored before the range test.
				float distance = FN.UnitDistance(m_AttackTarget, m_player);
				
				if(distance < m_Monster.Atk_Range)
				{
					AIManager.Inst ().MSG_Attack(m_player.m_Mob, 0, 0, m_AttackTarget.m_Mob, 0, 0, startPos, 0, targetPos, 0, 0);
					nextTime = m_Monster.Atk_Cycle;
				}
				else
				{
					// An out-of-range melee unit switches to chasing; the return skips the
					// schedule advance.
					m_AIMode = AI_MODE.eAttackMove;
					return;
				}
			}
			else if(m_Monster.AttackType == ATTACK_TYPE.eSuicide)
			{
				nextTime = m_Monster.Atk_Cycle;
			}
			// Every attack type that got this far moves on to eAttack for the retarget check.
			m_AIMode = AI_MODE.eAttack;
		}
		else if(m_AIMode == AI_MODE.eReturn)
		{
			// A returning unit fights only what is inside Atk_Range, not Sigth.
			Player _attackTarget = FindAttackTarget(m_player, m_Monster.Atk_Range);
			
			if(_attackTarget != null)
			{
				Vector3 dir = _attackTarget.GetTransFormLocalPos() - m_player.GetTransFormLocalPos();
				m_AttackTarget = _attackTarget;
				m_AIMode = AI_MODE.eAttackWait;
				return;
			}
			
			Vector3 d = - FN.GetAngle360ToDiraion(m_Trans.localPosition, m_PosHome);		
	
			d.y = d.y + 90;
			if(d.y < 0)
				d.y += 360;
			
			if(d.y > 360)
				d.y = d.y - 360;
			
			d.y = Mathf.Floor(d.y * 0.5f);
			
			Vector3 targetPos = new Vector3();
			
			float dis = Vector3.Distance(m_PosHome, m_Trans.localPosition);
			
			if(dis < 2.5f)
			{
				targetPos = m_PosHome;
				m_AIMode = AI_MODE.eStand;		
			}
			else
			{
				// The destination is 2 units from home on the unit's side.
				targetPos = Vector3.MoveTowards(m_PosHome, m_Trans.localPosition, 2f);
			}
			
			SendMsgMove((byte)d.y, targetPos);
			
			dis = Vector3.Distance(m_PosHome, m_Trans.localPosition);
			if(dis < 0.1f)
				m_AIMode = AI_MODE.eStand;
		}
		else if(m_AIMode == AI_MODE.eAttackMove)
		{
			
			if(m_AttackTarget == null)
			{
				m_AIMode = AI_MODE.eStand;
				return;
			}
			
			// Chasing stops when IsAttack rejects this unit.
			if(m_AttackTarget.IsAttack(m_player) == false)
			{
				m_AttackTarget = null;
				m_AIMode = AI_MODE.eStand;
				return;
			}
			
			// The distance is floored, as in eStand.
			float distance = Mathf.Floor(FN.UnitDistance(m_player, m_AttackTarget));
			
			if(distance > m_Monster.Atk_Range)
			{		
				Vector3 d = - FN.GetAngle360ToDiraion(m_Trans.localPosition, m_AttackTarget.GetTransFormLocalPos());
		
				d.y = d.y + 90;
				if(d.y < 0)
					d.y += 360;
				
				if(d.y > 360)
					d.y = d.y - 360;
				
				d.y = Mathf.Floor(d.y * 0.5f);
				
				// The destination is 2 units short of the target, on the unit's side. If the unit
				// is already within 0.1 of it, it switches to eAttackWait without sending a move.
				Vector3 targetPos = Vector3.MoveTowards(m_AttackTarget.GetTransFormLocalPos(), m_Trans.localPosition, 2f);
				
				if(Vector3.Distance(targetPos, m_Trans.localPosition) < 0.1f)
				{
					m_AIMode = AI_MODE.eAttackWait;
				}
				else
				{
					SendMsgMove((byte)d.y, targetPos);
				}
				
			}
			else
			{
				// In range, a suicide unit goes to eAttack, where the blast check runs. Other
				// units send an attack aimed from 1.2 above their own position.
				if(m_Monster.AttackType == ATTACK_TYPE.eSuicide)
				{
					m_AIMode = AI_MODE.eAttack;
					
					nextTime = m_Monster.Atk_Cycle;
				}
				else
				{
					Vector3 startPos = m_player.GetTransFormLocalPos() + new Vector3(0 , 1.2f, 0);
					Vector3 targetPos = m_AttackTarget.GetTransFormLocalPos() - m_player.GetTransFormLocalPos();
					
							
					Vector3 Angle = FN.GetViewMissileAngle360(m_AttackTarget.GetTransFormLocalPos(), m_player.GetTransFormLocalPos());		
					
			
					float targetX = Angle.x;
					float targetY = -Angle.y;
					
					// Adding startPos turns the target offset into the target position raised by
					// 1.2. Example: self (0,0,0) and target (4,0,3) give startPos (0,1.2,0) and
					// targetPos (4,1.2,3).
					targetPos += startPos;
				
					AIManager.Inst ().MSG_Attack(m_player.m_Mob, 0, 0, m_AttackTarget.m_Mob, 1, 0, startPos, 0, targetPos, targetX, targetY);
					if(startPos == m_Trans.localPosition)
					{
						m_AIMode = AI_MODE.eAttack;
					}
					
					nextTime = m_Monster.Atk_Cycle;
				}
			}
		}
		else if(m_AIMode == AI_MODE.eFloowMove)
		{
			// Followers attack anything within Atk_Range before moving.
			Player _attackTarget = FindAttackTarget(m_player, m_Monster.Atk_Range);
			
			if(_attackTarget != null)
			{
				m_AttackTarget = _attackTarget;
				m_AIMode = AI_MODE.eAttackWait;
				return;
			}
			
			float dis = Vector3.Distance(m_TransOwner.localPosition, m_Trans.localPosition);
			
			if(dis > 2f)
			{
				Vector3 d = - FN.GetAngle360ToDiraion(m_Trans.localPosition, m_TransOwner.localPosition);		
		
				d.y = d.y + 90;
				if(d.y < 0)
					d.y += 360;
				
				if(d.y > 360)
					d.y = d.y - 360;
				
				d.y = Mathf.Floor(d.y * 0.5f);
				
				// The step length comes from nextTime, still 1000 here, so it is 1 unit. The
				// destination is 1 unit back from the owner toward the unit, and within 0.2 of the
				// unit the unit stands instead.
				float movelit = nextTime / 1000f;
				
				Vector3 targetPos = Vector3.MoveTowards(m_TransOwner.localPosition, m_Trans.localPosition, movelit);
				
				if(Vector3.Distance(targetPos, m_Trans.localPosition) < 0.2f)
				{
					m_AIMode = AI_MODE.eStand;	
				}
				else
				{
					SendMsgMove((byte)d.y, targetPos);
				}
				
			}
			else
			{
				m_AIMode = AI_MODE.eStand;
			}
			
			// Following re-evaluates every 500 ms.
			nextTime = 500;
		}
			
		CheckUpdate();
		
		// Only steps that reach the end push the schedule forward.
		m_Ai2SecTime += nextTime;
	}
	
	
	public static ushort AITestMob = 0;
	
	

	/// <summary>
	/// Sends an immediate report when the unit is alive and its HP differs from the last report. It
	/// then holds off CheckUpdate for 2000 ms.
	/// </summary>
	public void SendHPUpdateInfo()
	{
		if(m_player.m_HP == 0)
			return;
			
		if(m_UpdateHP == m_player.m_HP)
			return;
		
		if(GD.m_ReportMob == GD.m_MyMob)
		{
			NetMSGManager.MSG_UpdateMobInfo(m_player.m_Mob, m_player.m_MonsterID, m_player.GetTransFormLocalPos(),
								m_player.m_HP,
								m_player.m_BattlePoint);
		}
		
		m_UpdatePos = m_player.GetTransFormLocalPos();
		m_UpdateHP = m_player.m_HP;
		m_UpdateTime = FN.ServerTick + 2000;
	}
	
	/// <summary>
	/// Last reported position, last reported HP, and the tick before which CheckUpdate stays
	/// silent.
	/// </summary>
	private Vector3		m_UpdatePos = Vector3.zero;
	private int		m_UpdateHP = 0;
	private long		m_UpdateTime = 0;
	
	/// <summary>
	/// Throttled status report. Towers report only HP changes, at least 2000 ms apart; other units
	/// report a position or HP change, at least 5000 ms apart. The local copies update even where
	/// this client does not send, so the throttling applies everywhere.
	/// </summary>
	public void CheckUpdate()
	{
		
		if(FN.ServerTick < m_UpdateTime)
			return;
		
		if(m_player.m_HP == 0)
			return;
		
		if(m_player.m_MonsterID == FN.TOWER_NO)
		{
			if(m_UpdateHP == m_player.m_HP)
				return;
			
			if(GD.m_ReportMob == GD.m_MyMob)
			{
				NetMSGManager.MSG_UpdateMobInfo(m_player.m_Mob, m_player.m_MonsterID, m_player.GetTransFormLocalPos(),
									m_player.m_HP,
									m_player.m_BattlePoint);
			}
			
			m_UpdatePos = m_player.GetTransFormLocalPos();
			m_UpdateHP = m_player.m_HP;
			m_UpdateTime = FN.ServerTick + 2000;
		}
		else
		{			
			Vector3 _pos = m_player.GetTransFormLocalPos();
			if(m_UpdatePos == _pos && m_UpdateHP == m_player.m_HP)
				return;
			
			if(GD.m_ReportMob == GD.m_MyMob)
			{
				NetMSGManager.MSG_UpdateMobInfo(m_player.m_Mob, m_player.m_MonsterID, _pos,
									m_player.m_HP,
									m_player.m_BattlePoint);
			}
			
			m_UpdatePos = _pos;
			m_UpdateHP = m_player.m_HP;
			m_UpdateTime = FN.ServerTick + 5000;
		}
		
	}
	


	
	/// <summary>
	/// Adds points and refreshes the expiry to 15000 ms from now. Example: two hits of 30 inside
	/// that window total 60, expiring 15 s after the second hit.
	/// </summary>
	public void AddAiAggro(ushort atkmob, int aggroPoint)
	{
		if(m_AiAggro.ContainsKey((int)atkmob) == false)
		{
			STRUCT_AIAGGRO _ai;
			_ai = new STRUCT_AIAGGRO();
			
			_ai.updatetime = FN.ServerTick + 15000;
			_ai.point = aggroPoint;
						
			m_AiAggro[(int)atkmob] = _ai;
		}
		else
		{
			STRUCT_AIAGGRO _ai = m_AiAggro[(int)atkmob];
			_ai.updatetime = FN.ServerTick + 15000;
			_ai.point += aggroPoint;
			m_AiAggro[(int)atkmob] = _ai;
		}
	}
	
	/// <summary>
	/// Records aggro and may switch target; it does not change this unit's HP. Users add full
	/// damage and other units add half, by integer division (7 gives 3).
	/// </summary>
	public void SetDamage(ushort atkmob, int damage, Vector3 dir, bool _MeleeAttack = false, bool sendkillmsg = true)
	{
		// A dead unit loses its marker effect, but the method still goes on to record aggro.
		if(m_player.m_HP <= 0)
		{
			if(m_SfxAttackTarget != null)
			{
				FN.DestroyObject(m_SfxAttackTarget);
				m_SfxAttackTarget = null;
			}
		}
		
		int aggro = 0;
		if(FN.IsUser(atkmob))
		{
			aggro = damage;
		}
		else
		{
			aggro = damage / 2;
		}
		
		Player _player = GameManager.Inst().FindMob(atkmob);
		if(_player != null)
		{
			float dis = FN.UnitDistance(m_player, _player);
			
			// Attackers beyond both Sigth and Return_Range add no aggro.
			if(dis < m_Monster.Sigth || dis < m_Monster.Return_Range)
			{	
				if(m_AiAggro.ContainsKey((int)atkmob) == false)
				{
					STRUCT_AIAGGRO _ai;
					_ai = new STRUCT_AIAGGRO();
					
					_ai.updatetime = FN.ServerTick + 15000;
					_ai.point = aggro;
								
					m_AiAggro[(int)atkmob] = _ai;
				}
				else
				{
					STRUCT_AIAGGRO _ai = m_AiAggro[(int)atkmob];
					_ai.updatetime = FN.ServerTick + 15000;
					_ai.point += aggro;
					m_AiAggro[(int)atkmob] = _ai;
				}
			}
		}
		
		
		
		// A chasing unit turns on an attacker inside its floored Atk_Range.
		if(m_AIMode == AI_MODE.eAttackMove)
		{
			
			if(_player != null)
			{
				float distance = Mathf.Floor(FN.UnitDistance(m_player, _player));
				
				if(distance < m_Monster.Atk_Range)
				{
					Vector3 dir2 = _player.GetTransFormLocalPos() - m_player.GetTransFormLocalPos();
					m_AttackTarget = _player;
					m_AIMode = AI_MODE.eAttackWait;
				}
			}
		}
	}
	
	/// <summary>
	/// Applies a state record by casting its Event to AI_MODE; events with no matching case are
	/// ignored. The attack cases call OnAITeleport with m.Pos before firing, so the shot starts
	/// from the given position.
	/// </summary>
	public void MSG_AI(STRUCT_AISTATE m)
	{
		switch((AI_MODE)m.Event)
		{
		case AI_MODE.eTowerAttackTarget: 
			m_AttackTarget = GameManager.Inst().FindMob(m.Param1);
			// The tower's count is taken from Param2 after the setter has reset it.
			m_TowerAttackCount = m.Param2;
		break;
			
		case AI_MODE.eRegenHP: // Regen
			if(m_player.m_HP > 0)
			{
				// Regeneration is ignored for dead units.
				m_player.ChargeHP(m.Param1);
			}
		break;
		case AI_MODE.eReturn: // 귀환
			m_AttackTarget = null;
			m_AIMode = AI_MODE.eReturn;
		break;
		case AI_MODE.eFloowMove: // 주인따라가기
			m_AttackTarget = null;
			m_AIMode = AI_MODE.eFloowMove;
		break;
			
		case AI_MODE.eStand:
			m_AIMode = AI_MODE.eStand;
			if(m_AttackTarget != null)
			{
				m_AttackTarget = null;
			}
		break;
		case AI_MODE.eTeleportHPSet:
			// The unit is restored to full HP and then moved to m.Pos.
			m_player.SetHP(m_player.m_MaxHP);
			m_player.OnAITeleport(m.Pos);
			
			m_AIMode = AI_MODE.eStand;
			if(m_AttackTarget != null)
			{
				m_AttackTarget = null;
			}
		break;
		case AI_MODE.eTeleport:
			m_player.OnAITeleport(m.Pos);
			
			m_AIMode = AI_MODE.eStand;
			if(m_AttackTarget != null)
			{
				m_AttackTarget = null;
			}
		break;
		case AI_MODE.eAttackWait:
			m_AIMode = AI_MODE.eAttackWait;
			m_AttackTarget = GameManager.Inst().FindMob(m.Param1);
		break;
		case AI_MODE.eAttack:
			{
				m_player.OnAITeleport(m.Pos);
				
				m_AIMode = AI_MODE.eAttack;
				m_AttackTarget = GameManager.Inst().FindMob(m.Param1);
				
				if(m_AttackTarget != null)
				{								
					Vector3 targetPos = m_AttackTarget.GetTransFormLocalPos() - m_player.GetTransFormLocalPos();						
							
					Vector3 Angle = FN.GetViewMissileAngle360(m_AttackTarget.GetTransFormLocalPos(), m_player.GetTransFormLocalPos());		
					
			
					float targetX = Angle.x;
					float targetY = -Angle.y;
					
					Vector3 startPos = m_player.GetTransFormLocalPos() + new Vector3(0 , 1.2f, 0);
					
					targetPos += startPos;
				
					AIManager.Inst ().MSG_Attack(m_player.m_Mob, 0, 0, m_AttackTarget.m_Mob, 1, 0, startPos, 0, targetPos, targetX, targetY);
				}
			}
		break;
			
		// Moves the unit without changing m_AIMode. Param2 is cast to a byte direction.
		case AI_MODE.eMovePos:
		{
			m_AttackTarget = null;
			
			AIManager.Inst ().MSG_Move (m_player.m_Mob, 0, (byte)m.Param2, m_Trans.localPosition, m.Pos, 0);
		}
		break;
		
		case AI_MODE.eAttackMove:
		{
			m_AIMode = AI_MODE.eAttackMove;
			
			m_AttackTarget = GameManager.Inst().FindMob(m.Param1);
			
			AIManager.Inst ().MSG_Move (m_player.m_Mob, 0, (byte)m.Param2, m_Trans.localPosition, m.Pos, 0);
		}
		break;
			
		
		// Mirrors the eAttackWait shots but skips the line-of-sight and range checks. The shot
		// counter advances even when the target is not found.
		case AI_MODE.eAttackGuided:
		{
			m_player.OnAITeleport(m.Pos);
			
			m_AttackTarget = GameManager.Inst().FindMob(m.Param1);
			
			if(m_AttackTarget != null)
			{
				Vector3 startPos = m_player.GetTransFormLocalHeadPos();
				Vector3 targetPos = m_AttackTarget.GetTransFormBodyPos();
				
				Vector3 StartPos = m_player.GetBulletStartPos() + new Vector3(0, m_Monster.Bulletpos, 0);
				Vector3 Angle = FN.GetViewMissileAngle360(targetPos, StartPos);
				
				AIManager.Inst ().MSG_AttackCastUnit (m_player.m_Mob, m_StandoffAttackCount, StartPos, targetPos, m_AttackTarget.m_Mob, Angle.x, -Angle.y);			
				
			}
			
			m_StandoffAttackCount++;
			
			m_AIMode = AI_MODE.eAttack;
		}
		break;
		
		case AI_MODE.eAttackRange:
		{
			m_player.OnAITeleport(m.Pos);
			
			m_AttackTarget = GameManager.Inst().FindMob(m.Param1);
			
			if(m_AttackTarget != null)
			{
				Vector3 startPos = m_player.GetTransFormLocalHeadPos();
				Vector3 targetPos = m_AttackTarget.GetTransFormBodyPos();
				
				Vector3 StartPos = m_player.GetBulletStartPos() + new Vector3(0, m_Monster.Bulletpos, 0);
				Vector3 Angle = FN.GetViewMissileAngle360(targetPos, StartPos);
				
				AIManager.Inst ().MSG_AttackCastUnit (m_player.m_Mob, m_StandoffAttackCount, StartPos, targetPos, 0, Angle.x, -Angle.y);			
			}
			
			m_StandoffAttackCount++;
			
			m_AIMode = AI_MODE.eAttack;
		}
		break;
		
		case AI_MODE.eAttackMelee:
		{
			m_player.OnAITeleport(m.Pos);
			
			m_AttackTarget = GameManager.Inst().FindMob(m.Param1);
			
			if(m_AttackTarget != null)
			{
				Vector3 startPos = m_player.GetTransFormLocalHeadPos();
				Vector3 targetPos = m_AttackTarget.GetTransFormLocalPos();
				
				AIManager.Inst ().MSG_Attack(m_player.m_Mob, 0, 0, m_AttackTarget.m_Mob, 0, 0, startPos, 0, targetPos, 0, 0);
			}
			
			m_AIMode = AI_MODE.eAttack;
		}
		break;
		}
	}

	
	
	STRUCT_AISTATE state = new STRUCT_AISTATE();
	/// <summary>
	/// Returns false when the unit is dead, not yet due, or in eStand with nothing to do; otherwise
	/// it fills aistate. Only Session, Event and HP are reset at the start, so Param1, Param2 and
	/// Pos keep the caller's values unless a branch sets them.
	/// </summary>
	public bool GetAIState(ref STRUCT_AISTATE aistate)
	{
		if(m_player.m_HP <= 0)
			return false;
		
		long tick = FN.ServerTick;
		
		if(tick < m_Ai2SecTime)
			return false;
		
		// Here tick is at least m_Ai2SecTime, so outtime is zero or negative.
		float outtime = (m_Ai2SecTime - tick);
		
		if(outtime > 10f)
			outtime = 0;
		
		if(outtime > 0)
			return false;
		
		aistate.Session = m_player.m_Mob;
		aistate.Event = 0;
		aistate.HP = (short)m_player.m_HP;
		
		if(m_Monster.Move_Ai == 0)
		{
			float posdis = Vector3.Distance(m_Trans.localPosition, m_PosHome);
			if(m_AIMode != AI_MODE.eReturn && m_Monster.Return_Range != 0 && posdis > m_Monster.Return_Range)
			{	
				// For the leash event, Type 5 units send their home position and others send their
				// current one.
				if(m_Monster.Type == 5)
				{
					aistate.Event = 31;
					aistate.Pos = m_PosHome;
					aistate.Param1 = 0;
				}
				else
				{
					aistate.Event = 2; // 귀환
					aistate.Pos = m_player.GetTransFormLocalPos();
					aistate.Param1 = 0;
				}
				return true;
			}
		}
		else if(m_Monster.Move_Ai == 2) // 따라다니는놈
		{
			float posdis = Vector3.Distance(m_TransOwner.localPosition, m_Trans.localPosition);
			
			if(m_AIMode != AI_MODE.eFloowMove && m_Monster.Return_Range != 0 && posdis > m_Monster.Return_Range && posdis < m_Monster.Sigth)
			{
				aistate.Event = 3;
				aistate.Pos = m_player.GetTransFormLocalPos();
				// Param1 is filled only when there is a target.
				if(m_AttackTarget != null)
				{
					aistate.Param1 = (short)m_AttackTarget.m_Mob;
				}
				
				return true;
			}
		}
		
		if(m_AIMode == AI_MODE.eStand)
		{
			Player _attackTarget = FindAttackTarget(m_player, m_Monster.Sigth);
			
			if(_attackTarget != null)
			{
				float distance = Mathf.Floor(FN.UnitDistance(m_player, _attackTarget));
				
				if(distance < m_Monster.Atk_Range)
				{
					aistate.Event = 5;
					aistate.Pos = m_player.GetTransFormLocalPos();
					aistate.Param1 = (short)_attackTarget.m_Mob;	
					
					// After an attack decision the next one is due one Atk_Cycle later.
					m_Ai2SecTime = tick + m_Monster.Atk_Cycle;
					
					return true;
				}
				else if(m_Monster.Move_Speed != 0)
				{	
					Vector3 d = - FN.GetAngle360ToDiraion(m_player.GetTransFormLocalPos(), _attackTarget.GetTransFormLocalPos());		
			
					d.y = d.y + 90;
					if(d.y < 0)
						d.y += 360;
					
					if(d.y > 360)
						d.y = d.y - 360;
					
					d.y = Mathf.Floor(d.y * 0.5f);
					
					// Here MoveTowards steps from the unit toward the target. Example: self
					// (0,0,0) and target (10,0,0) give (2,0,0). The step is offered only if that
					// point is walkable ground; otherwise the method returns false.
					Vector3 TargetPos = Vector3.MoveTowards(m_player.GetTransFormLocalPos(), _attackTarget.GetTransFormLocalPos(), 2f);
					
					
					if(WorldGeneraterManager.Inst().IsMoveGround(TargetPos))
					{
						aistate.Event = 7;
						aistate.Pos = TargetPos;
						aistate.Param1 = (short)_attackTarget.m_Mob;
						aistate.Param2 = (short)d.y;
						return true;
					}
				}
				
			}
			
			return false;
		}
		else if(m_AIMode == AI_MODE.eAttack)
		{
			// Same sweep as in AI_2SecProc, but the choice goes only into Param1; m_AttackTarget
			// stays unchanged.
			Player _attackTarget = m_AttackTarget;
			
			if(m_AttackTarget != null)
			{
				int HpPer = _attackTarget.m_HP * 100 / _attackTarget.m_MaxHP;
				
				if(HpPer > 20)
				{

					List<int> delno = new List<int>();
					
					int maxAggro = 0;
					int maxAggroMob = 0;
					
					int minHP = 100;
					int minHPMob = 0;
					foreach (KeyValuePair<int, STRUCT_AIAGGRO> item in m_AiAggro)
					{
						STRUCT_AIAGGRO aggro = item.Value;
						if(aggro.updatetime < FN.ServerTick)
						{
							delno.Add(item.Key);
						}
						else
						{
							if(maxAggro < aggro.point)
							{
								maxAggro = aggro.point;
								maxAggroMob = item.Key;
							}
							
							Player _mob = GameManager.Inst().FindMob(item.Key);
							if(_mob != null)
							{
								HpPer = _mob.m_HP * 100 / _mob.m_MaxHP;
								
								if(HpPer < 10 && HpPer < minHP)
								{
									minHP = HpPer;
									minHPMob = item.Key;
								}
							}
						}
					}
					
					if(delno.Count > 0)
					{
						for(int i = 0 ; i < delno.Count ;i++)
						{
							m_AiAggro.Remove(delno[i]);
						}
						delno.Clear();
					}
					
					if(minHPMob != 0)
					{
						_attackTarget = GameManager.Inst().FindMob(minHPMob);
					}
					else if(maxAggroMob != 0)
					{
						_attackTarget = GameManager.Inst().FindMob(maxAggroMob);
					}
				}		
				
			}
			
			aistate.Event = 6;
			aistate.Pos = m_player.GetTransFormLocalPos();				
			
			if(_attackTarget != null)
				aistate.Param1 = (short)_attackTarget.m_Mob;
			
			return true;
		}
		else if(m_AIMode == AI_MODE.eAttackWait)
		{			
			
			if(m_AttackTarget == null)
			{
				aistate.Event = 1;
				aistate.Pos = m_player.GetTransFormLocalPos();
				return true;
			}
			
			if(m_AttackTarget.IsAttack(m_player) == false)
			{
				aistate.Event = 1;
				aistate.Pos = m_player.GetTransFormLocalPos();
				return true;
			}
			
			// The line-of-sight test here applies to every attack type, melee included.
			Vector3 startPos = m_player.GetTransFormLocalHeadPos();
			Vector3 targetPos = m_AttackTarget.GetTransFormBodyPos();
			
			if(FN.ObstaclesBlockCehck(startPos, targetPos))
			{
				aistate.Event = 1;
				aistate.Pos = m_player.GetTransFormLocalPos();
				return true;
			}
			
			if(m_Monster.AttackType == ATTACK_TYPE.eGuided)
			{	
				if(FN.ObstaclesBlockCehck(startPos, targetPos))
				{
					aistate.Event = 1;
					aistate.Pos = m_player.GetTransFormLocalPos();
					return true;
				}
				
				
				float distance = FN.UnitDistance(m_player, m_AttackTarget);
				
				if(distance > m_Monster.Atk_Range)
				{
					aistate.Event = 1;
					aistate.Pos = m_player.GetTransFormLocalPos();
					return true;
				}
				
				aistate.Event = 8;
				aistate.Pos = m_player.GetTransFormLocalPos();
				aistate.Param1 = (short)m_AttackTarget.m_Mob;
				
				m_Ai2SecTime = tick + m_Monster.Atk_Cycle;
				
				return true;
			}
			else if(m_Monster.AttackType == ATTACK_TYPE.eRange)
			{	
				if(FN.ObstaclesBlockCehck(startPos, targetPos))
				{
					aistate.Event = 1;
					aistate.Pos = m_player.GetTransFormLocalPos();
					return true;
				}
				
				float distance = FN.UnitDistance(m_player, m_AttackTarget);
				
				if(distance > m_Monster.Atk_Range)
				{
					aistate.Event = 1;
					aistate.Pos = m_player.GetTransFormLocalPos();
					return true;
				}
				
				aistate.Event = 20;
				aistate.Pos = m_player.GetTransFormLocalPos();
				aistate.Param1 = (short)m_AttackTarget.m_Mob;
				
				m_Ai2SecTime = tick + m_Monster.Atk_Cycle;
				
				return true;
			}
			else if(m_Monster.AttackType == ATTACK_TYPE.eMelee)
			{
				// Raw distance, not floored.
				float distance = FN.UnitDistance(m_AttackTarget, m_player);
				
				if(distance < m_Monster.Atk_Range)
				{
					aistate.Event = 19;
					aistate.Pos = m_player.GetTransFormLocalPos();
					aistate.Param1 = (short)m_AttackTarget.m_Mob;
					
					m_Ai2SecTime = tick + m_Monster.Atk_Cycle;
					
					return true;
				}
				else
				{
					if(m_Monster.Move_Speed == 0)
					{
						aistate.Event = 1;
						aistate.Pos = m_player.GetTransFormLocalPos();
						return true;
					}
					
					Vector3 d = - FN.GetAngle360ToDiraion(m_Trans.localPosition, m_AttackTarget.GetTransFormLocalPos());		
			
					d.y = d.y + 90;
					if(d.y < 0)
						d.y += 360;
					
					if(d.y > 360)
						d.y = d.y - 360;
					
					d.y = Mathf.Floor(d.y * 0.5f);
					
					Vector3 AttackPos = Vector3.MoveTowards(m_AttackTarget.GetTransFormLocalPos(), m_Trans.localPosition, 2f);
					
					if(WorldGeneraterManager.Inst().IsMoveGround(AttackPos))
					{
						aistate.Event = 7;
						aistate.Pos = AttackPos;
						aistate.Param1 = (short)m_AttackTarget.m_Mob;
						aistate.Param2 = (short)d.y;
						return true;
					}
					
					aistate.Event = 1;
					aistate.Pos = m_player.GetTransFormLocalPos();
					return true;
				}
			}
			else if(m_Monster.AttackType == ATTACK_TYPE.eSuicide)
			{
				// A blast reports the attack list and kill time directly, without the
				// GD.m_ReportMob gate and without RemoveMob. Both outcomes fall through to the
				// final return with Event 0.
				Vector3 targetpos = m_player.GetTransFormLocalHeadPos();
				Player[] _attackTarget = GameManager.Inst().FindDistanceUser(m_player,targetpos, m_player, m_player.m_stMonsterData.Dmg_Range);
				if(_attackTarget[0] != null)
				{
					NetMSGManager.MSG_AttackList (m_player.m_Mob, 0, _attackTarget, 0, targetpos, 0);
					
					NetMSGManager.MSG_UpdateMobKillTime(m_player.m_MonsterID, m_player.m_Mob, m_player.m_CreateTime);
					m_RemoveTime = 0;
				}
				
			}	
			
			
		}
		else if(m_AIMode == AI_MODE.eReturn)
		{
			// Immobile units cannot return.
			if(m_Monster.Move_Speed == 0)
			{
				aistate.Event = 1;
				aistate.Pos = m_player.GetTransFormLocalPos();
				return true;
			}
			
			Player _attackTarget = FindAttackTarget(m_player, m_Monster.Atk_Range);
			
			if(_attackTarget != null)
			{
				aistate.Event = 6;
				aistate.Pos = m_player.GetTransFormLocalPos();
				aistate.Param1 = (short)_attackTarget.m_Mob;
				return true;
			}
			
			Vector3 d = - FN.GetAngle360ToDiraion(m_Trans.localPosition, m_PosHome);		
	
			d.y = d.y + 90;
			if(d.y < 0)
				d.y += 360;
			
			if(d.y > 360)
				d.y = d.y - 360;
			
			d.y = Mathf.Floor(d.y * 0.5f);
			
			Vector3 targetPos = new Vector3();
			
			float dis = Vector3.Distance(m_PosHome, m_Trans.localPosition);
			
			if(dis < 2.5f)
			{
				targetPos = m_PosHome;
				// This is the branch where GetAIState sets eStand itself, once the unit is within
				// 2.5 of home.
				m_AIMode = AI_MODE.eStand;		
			}
			else
			{
				targetPos = Vector3.MoveTowards(m_PosHome, m_Trans.localPosition, 2f);
			}
			
			if(WorldGeneraterManager.Inst().IsMoveGround(targetPos))
			{
				aistate.Event = 7;
				aistate.Pos = targetPos;
				aistate.Param1 = 0;
				aistate.Param2 = (short)d.y;
				
				// If the step point is within 0.1 of the unit, it reports arrival at home instead
				// of a move.
				dis = Vector3.Distance(targetPos, m_Trans.localPosition);
				if(dis < 0.1f)
				{
					aistate.Event = 1;
					aistate.Pos = m_PosHome;
					return true;
				}
			
				
				return true;
			}
			
			aistate.Event = 1;
			aistate.Pos = m_player.GetTransFormLocalPos();
			return true;
		}
		else if(m_AIMode == AI_MODE.eAttackMove)
		{
			
			
			if(m_Monster.Move_Speed == 0)
			{
				aistate.Event = 1;
				aistate.Pos = m_player.GetTransFormLocalPos();
				return true;
			}
			
			if(m_AttackTarget == null)
			{
				aistate.Event = 1;
				aistate.Pos = m_player.GetTransFormLocalPos();
				return true;
			}
			
			if(m_AttackTarget.IsAttack(m_player) == false)
			{
				aistate.Event = 1;
				aistate.Pos = m_player.GetTransFormLocalPos();
				return true;
			}
			
			Vector3 _startPos = m_player.GetTransFormLocalHeadPos();
			Vector3 _targetPos = m_AttackTarget.GetTransFormBodyPos();
			
			if(FN.ObstaclesBlockCehck(_startPos, _targetPos))
			{
				aistate.Event = 1;
				aistate.Pos = m_player.GetTransFormLocalPos();
				return true;
			}
			
			float distance = Mathf.Floor(FN.UnitDistance(m_player, m_AttackTarget));
			
			if(distance > m_Monster.Atk_Range)
			{		
				Vector3 d = - FN.GetAngle360ToDiraion(m_Trans.localPosition, m_AttackTarget.GetTransFormLocalPos());		
		
				d.y = d.y + 90;
				if(d.y < 0)
					d.y += 360;
				
				if(d.y > 360)
					d.y = d.y - 360;
				
				d.y = Mathf.Floor(d.y * 0.5f);
				
				// The approach point is 2 units short of the target, on the unit's side.
				Vector3 targetPos = Vector3.MoveTowards(m_AttackTarget.GetTransFormLocalPos(), m_Trans.localPosition, 2f);
				
				// All three axes are compared here.
				if(Vector3.Distance(targetPos, m_Trans.localPosition) < 0.1f)
				{
					aistate.Event = 6;
					aistate.Pos = m_player.GetTransFormLocalPos();
					return true;
				}
				
				// There is no return here; the method ends through the final return true with
				// these fields set.
				aistate.Event = 7;
				aistate.Pos = targetPos;
				aistate.Param1 = (short)m_AttackTarget.m_Mob;
				aistate.Param2 = (short)d.y;
				
			}
			else
			{		
				// Inside Atk_Range the same event code is used whatever the AttackType.
				aistate.Event = 19;
				aistate.Pos = m_player.GetTransFormLocalPos();
				aistate.Param1 = (short)m_AttackTarget.m_Mob;
					
				m_Ai2SecTime = tick + m_Monster.Atk_Cycle;
					
				return true;
			}
		}
		
		// Modes with no branch of their own, such as eMoveAttackTower and eFloowMove, arrive here
		// with Event 0.
		return true;
	}
	
}
