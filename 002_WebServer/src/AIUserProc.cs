/*
 * Runs the decision logic for one AI-controlled Player. GetAIState reads the current AI_MODE and
 * fills a STRUCT_AISTATE with the next action (route step, climb, teleport, aim, shot, melee,
 * sidestep or retreat); it returns false when nothing should be sent. MSG_AI takes such a state
 * and applies it: it switches the mode and issues move, attack, weapon-swap and action-cast
 * messages through AIManager and NetMSGManager. Route following shares m_AIRoute, m_RouteStep and
 * m_TowerPos through the m_MoveTargetPos property. Most decisions are throttled by m_AiEventTime
 * against Time.fixedTime. SetPlayer must run first, because nearly every method dereferences
 * m_Player and m_CardData.
 */
using System.Collections.Generic;
using UnityEngine;
using CNetworkTCPDLL;

public class AIUserProc : MonoBehaviour
{
	/// <summary>
	/// The unit this component drives. It is null until SetPlayer assigns it.
	/// </summary>
	public Player m_Player = null;
	/// <summary>
	/// The last user (m_IsUser) that dealt positive damage, recorded by SetDamage. GetOutTarget
	/// uses it to pick a retreat direction.
	/// </summary>
	private Player m_DamageMob = null;
	/// <summary>
	/// Time.time until which m_DamageMob counts; SetDamage sets it 2.5 seconds ahead. GetOutTarget
	/// does nothing once the time has passed.
	/// </summary>
	private float m_DamageTime = 0.0f;
	/// <summary>
	/// The heading chosen by GetOutTarget, which bisects the directions to the attack target and to
	/// the attacker. The eGetOutMyTarget branch of GetAIState reuses it on later polls.
	/// </summary>
	private float m_DamageGetOutAngle = 0.0f;

	/// <summary>
	/// Tuning values looked up in SetPlayer: target-search and route levels, hit, move and accuracy
	/// percentages, the miss limit, view range and the summon tables.
	/// </summary>
	private STRUCT_AIITEM m_CardData;

	private int m_AIAttackFaile = 0;
	/// <summary>
	/// Time.time until which a recent hit may trigger a sidestep. SetDamage sets it 2.5 seconds
	/// ahead on any positive damage, and the attack branches reset it to 0 when they do not
	/// sidestep.
	/// </summary>
	private float m_AIDamageHitTime = 0f;
	
	/// <summary>
	/// Public backing field. Writes through m_AIMode also stamp m_UpdateMoveTime; writes straight
	/// to this field do not.
	/// </summary>
	public AI_MODE AIMode = AI_MODE.eIdle;
	/// <summary>
	/// Only a real mode change restarts m_UpdateMoveTime, which MSG_Move uses to measure how long a
	/// unit has made no progress.
	/// </summary>
	private AI_MODE m_AIMode
	{
		get
		{
			return AIMode;
		}
		set
		{
			if ( AIMode != value )
			{
				m_UpdateMoveTime = FN.ServerTick;
			}
			AIMode = value;
		}
	}

	/// <summary>
	/// FindAttackTarget returns this field whenever it is set, so a held target always wins over a
	/// fresh search.
	/// </summary>
	private Player AttackTarget = null;
	private Player m_AttackTarget
	{
		get
		{
			return AttackTarget;
		}
		set
		{
			AttackTarget = value;
		}
	}

	/// <summary>
	/// Replaced in SetPlayer by the card's view value and raised to at least the melee range.
	/// Summons in eAttack only happen when the target is closer than this.
	/// </summary>
	private float m_ViewRanage = 15.0f;
	/// <summary>
	/// AtkRange of weapon slot 1, set in SetPlayer. It is both the target-search radius and the far
	/// edge of the ranged-aim band.
	/// </summary>
	private float m_AttackRange = 0.0f;

	/// <summary>
	/// AtkRange of weapon slot 0. Distances at or below it choose the melee branch in eAttackWait.
	/// </summary>
	private float m_AttackMeleeRange = 0.0f;		// 근접 사거리..
	/// <summary>
	/// Sequence number passed with each ranged cast in MSG_AI. Being a ushort, it wraps from 65535
	/// back to 0.
	/// </summary>
	private ushort m_StandoffAttackCount = 0;
	public float m_MSGWAIT_TIME = 0;

	/// <summary>
	/// Session id of the tower target. UpdateTowerUnit uses it to find the current Player object
	/// for that tower again.
	/// </summary>
	private ushort m_TowerMob = 0;
	private Player m_TowerTarget = null;
	/// <summary>
	/// The tower the route leads to. While it is null, eTowerMoveing only reports its own position.
	/// </summary>
	private Player m_MoveTarget = null;

	private long m_AiSecTime = 0;		
	private float m_AiFindTargetTime = 0.0f;
	/// <summary>
	/// Revive deadline in server ticks. It is 0 while alive or after OnRevive. SetDamage sets it
	/// 10000 ticks ahead on death, and GetAIState pushes it 3000 further each time it resends a
	/// revive request.
	/// </summary>
	private long m_ReqReviveTime = 0;
	
	/// <summary>
	/// Last move target accepted by MSG_Move, quantized (y in tenths). A repeat of the same value
	/// means the unit has not advanced.
	/// </summary>
	private Vector3 m_SendMovePos = Vector3.zero;
	private Vector3 m_AttackTargetPos = Vector3.zero;

	/// <summary>
	/// Tower position captured when the tower target is set. It is the fallback move target after
	/// the route runs out, and the point the 5-unit defend check measures from.
	/// </summary>
	private Vector3 m_TowerPos;

	private Vector3 m_StartPos = Vector3.zero;
	private Vector3 m_MsgPos = Vector3.zero;
	private long m_SendTime = 0;

	/// <summary>
	/// Server tick of the last mode change or the last new quantized move target. MSG_Move compares
	/// against it to detect a stuck unit.
	/// </summary>
	private long m_UpdateMoveTime = 0;

	private float m_MoveUpDirection = 0;
	/// <summary>
	/// Consecutive ranged misses counted by ArrowResult. eAttackAim keeps firing while this is
	/// below m_CardData.Movecnt.
	/// </summary>
	private int m_AttackRangeHitFail = 0;
	/// <summary>
	/// Set by a ranged hit. It lets eAttackAim try a Moverate-percent sidestep, and it is cleared
	/// only when that sidestep happens.
	/// </summary>
	private bool m_AttackArrowHit = false;
	/// <summary>
	/// Number of eTowerDefend polls. The branch leaves the tower when the count equals a per-mob
	/// wait of 1 to 3.
	/// </summary>
	private int m_TowerDefendCount = 0;
	public float m_Aitime = 0.0f;
	/// <summary>
	/// Time.time before which no new summon is requested, and before which melee and ranged results
	/// in MSG_AI keep the current mode instead of returning to eAttack.
	/// </summary>
	float m_SummonTime = 0.0f;

	/// <summary>
	/// Throttle for CheckUpdate: the next Time.time at which a position and HP report may be sent.
	/// </summary>
	private float m_UpdateTime = 0.0f;
	private Vector3 m_UpdatePos;
	private int m_UpdateHP = 0;
	
	/// <summary>
	/// Every write also records the server tick in m_SendTime.
	/// </summary>
	private Vector3 SendPos
	{
		get
		{
			return m_MsgPos;
		}
		set
		{
			m_SendTime = FN.ServerTick;
			m_MsgPos = value;
		}
	}

	/// <summary>
	/// Server tick at which this unit started imprinting its tower target. The HOLY defend branch
	/// ends the imprint 8000 ticks later.
	/// </summary>
	private long m_ImprintTick = 0;

#region AI
	/// <summary>
	/// Waypoints loaded from DataManager for m_StartPoint to m_EndPoint. It is null once the last
	/// point is reached, and m_TowerPos is used after that.
	/// </summary>
	private List<Vector3> m_AIRoute = null;
	public int m_RouteStep = 0;
	public int m_StartPoint = 0;
	public int m_EndPoint = 0;
	public int m_SelectPoint = 0;
	
	private float m_AiEventTime = 0;	
	private int m_MoveChnageCnt = 0;

	/// <summary>
	/// Positions recorded by CheckMovePos, keyed by server tick. Entries older than 7000 ticks are
	/// removed on each call.
	/// </summary>
	public Dictionary<long, Vector3> m_MovePos = new Dictionary<long, Vector3>();
	private Vector3 m_LastMove = Vector3.zero;
	
	private float m_AIDateUpdateTick = 0;
	private float m_AIStateCheckTime = 0;	
		
	/// <summary>
	/// Reading this property has side effects. When the unit is within one m_MoveSpeed of the
	/// current waypoint, the getter advances m_RouteStep and returns the next point with its stored
	/// y. After the last point it sets m_AIRoute to null and returns m_TowerPos. Example: a 3-point
	/// route at step 2 that is reached yields null and the tower position. Callers overwrite y
	/// afterwards.
	/// </summary>
	private Vector3 m_MoveTargetPos
	{	
		get
		{
			if ( m_AIRoute == null || m_AIRoute.Count <= m_RouteStep )
				return m_TowerPos;

			Vector3 spos = m_AIRoute[m_RouteStep];

			// Only the current waypoint is snapped to ground height before the distance test.
			spos.y = WorldGeneraterManager.Inst().GetGroundHeight(spos);

			float dist = Vector3.Distance( m_Player.m_Trans.localPosition, spos );
			if( dist < m_Player.m_MoveSpeed )
			{
				if ( m_RouteStep < m_AIRoute.Count - 1 )
				{
					m_RouteStep++;

					return m_AIRoute[m_RouteStep];
				}
				else
				{
					m_AIRoute = null;

					return m_TowerPos;
				}
			}

			return spos;
		}
	}
#endregion
	
	void Start()
	{
	}

	/// <summary>
	/// Reports the result of a ranged shot. A miss adds to the failure count that pushes eAttackAim
	/// into eAttackMove; a hit clears it and sets m_AttackArrowHit.
	/// </summary>
	public void ArrowResult( bool bhit)
	{
		if ( bhit == false )
		{
			m_AttackRangeHitFail++;
		}
		else
		{
			m_AttackRangeHitFail = 0;
			m_AttackArrowHit = true;
		}
	}

	/// <summary>
	/// Applies a received AI state: m.Event selects the action, m.Pos carries a position, and
	/// Param1/Param2 carry ids, angles or flags depending on the event.
	/// </summary>
	public void MSG_AI(STRUCT_AISTATE m)
	{
		AI_MODE Aimode = (AI_MODE)m.Event;

		// While dead, a state is accepted only if it carries nonzero HP and the revive deadline
		// has passed; that HP then revives the unit. Any other state is ignored.
		if ( m_Player.m_HP == 0)
		{
			if ( m.HP != 0 && m_ReqReviveTime < FN.ServerTick )
				m_Player.SetAIHP(m.HP);		// 재부활 요청이 갔을때.. 받은 부활시간보다 클경우 부활처리...
			else
				return;

			// 요거는 리스폰 타임이 지나서 보낸것임...
		}
		
		if ( m_Player.m_Live == false )
		{
			m_Player.m_Live = true;
		}
	
		// Param1 and Param2 are the route's start and end point indices, which SetTargetTower maps
		// to a tower.
		if ( Aimode == AI_MODE.eSetMoveTower )
		{
			m_Player.OnTeleport(m.Pos);
			SetTargetTower(m.Param1, m.Param2);			
		}
		else if ( Aimode == AI_MODE.eTeleport )
		{
			m_Player.OnTeleport(m.Pos);
		}
		
		else if ( Aimode == AI_MODE.eTowerMoveing )
		{
			m_AIMode = AI_MODE.eTowerMoveing;

			m_AttackTarget = null;

		}
		else if ( Aimode == AI_MODE.eTowerDefend )
		{
			m_AIMode = AI_MODE.eTowerDefend;

			m_MoveTarget = null;
			m_TowerDefendCount = 0;
		}
		else if ( Aimode == AI_MODE.eSetMoveUP )
		{
			// Broadcasts the climb with Param1 as direction, then stores it and enters eMoveUp,
			// which GetAIState steps each poll.
			AIManager.Inst().MSG_ActionCast( m_Player.m_Mob, GameManager.ACTIONTYPE.eSetMoveUP, m_Player.GetTransFormLocalPos(), 0.0f, (int)(m.Param1) );

			m_MoveUpDirection = m.Param1;
			m_AIMode = AI_MODE.eMoveUp;
		}
		else if ( Aimode == AI_MODE.eMovePos )
		{
			// Relays a move from the body position to m.Pos, with Param1 as view direction byte
			// and Param2 as move type.
			Vector3 _pos = m_Player.GetTransFormBodyPos();

			AIManager.Inst().MSG_Move( m_Player.m_Mob, 0, (byte)m.Param1, _pos, m.Pos, m.Param2);
		}
		else if ( Aimode == AI_MODE.eAttackWait )
		{
			m_AIMode = AI_MODE.eAttackWait;

			// FindMob resolves the target id. If it yields null, the later melee and ranged events
			// simply fall back to eAttack.
			m_AttackTarget = GameManager.Inst().FindMob(m.Param1);

			m_Player.OnTeleport(m.Pos);
		}
		else if ( Aimode == AI_MODE.eAttack )
		{
			m_AIMode = AI_MODE.eAttack;
		}
		else if ( Aimode == AI_MODE.eAttackAim )
		{
			// Weapon type 0 is swapped for slot 1 before aiming, and the melee events swap back to
			// slot 0.
			if ( m_Player.AttackWeaponType == 0 )
			{
				AIManager.Inst().MSG_SwapWeapon(m_Player.m_Mob, 1, m_Player);
			}

			// GetAIState packs the negated y angle in Param1 and the x angle in Param2, so they
			// are passed here as (Param2, Param1).
			m_Player.UpdateUnitViewAngle( m.Param2, m.Param1);
			AIManager.Inst().MSG_ActionCast( m_Player.m_Mob, GameManager.ACTIONTYPE.eAttackAim
											, m_Player.GetTransFormLocalPos(), m.Param2, m.Param1 );
			
			m_AIMode = AI_MODE.eAttackAim;
		}
		else if ( Aimode == AI_MODE.eAttackMeleeMove )
		{
			// Moves toward m.Pos first, then performs the same melee strike as eAttackMelee.
			Vector3 _pos = m_Player.GetTransFormBodyPos();

			AIManager.Inst().MSG_Move( m_Player.m_Mob, 0, 0, _pos, m.Pos, m.Param2);

			if ( m_Player.AttackWeaponType == 1 )
			{
				AIManager.Inst().MSG_SwapWeapon(m_Player.m_Mob, 0, m_Player);
			}

			if ( m_AttackTarget != null )
			{
				// The strike originates 1.2 above the player, and missilePath becomes the target
				// position lifted by the same 1.2. Example: player (0,0,0), target (3,0,4) gives
				// origin (0,1.2,0) and path (3,1.2,4).
				Vector3 ptcr = m_Player.GetTransFormLocalPos()+new Vector3(0,1.2f,0);
				Vector3 missilePath = m_AttackTarget.GetTransFormLocalPos() - m_Player.GetTransFormLocalPos();
				Vector3 angle = FN.GetViewMissileAngle360(m_AttackTarget.GetTransFormLocalPos(), m_Player.GetTransFormLocalPos() );

				float anglex = angle.x;
				float angley = -angle.y;
				missilePath += ptcr;

				AIManager.Inst().MSG_Attack(m_Player.m_Mob, 0, 0, m_AttackTarget.m_Mob, 1, m_Player.GetAttackWeaponeIdx(0), ptcr, 0, missilePath, anglex, angley);
				
				// Until the summon cooldown expires the mode is left unchanged, so the unit keeps
				// whatever attack mode it is in.
				if ( m_SummonTime < Time.time )
					m_AIMode = AI_MODE.eAttack;
			}
			else
			{
				m_AIMode = AI_MODE.eAttack;
				
			}
		}
		else if ( Aimode == AI_MODE.eAttackMelee )
		{

			if ( m_Player.AttackWeaponType == 1 )
			{
				AIManager.Inst().MSG_SwapWeapon(m_Player.m_Mob, 0, m_Player);
			}

			if ( m_AttackTarget != null )
			{
				Vector3 ptcr = m_Player.GetTransFormLocalPos()+new Vector3(0,1.2f,0);
				Vector3 missilePath = m_AttackTarget.GetTransFormLocalPos() - m_Player.GetTransFormLocalPos();
				Vector3 angle = FN.GetViewMissileAngle360(m_AttackTarget.GetTransFormLocalPos(), m_Player.GetTransFormLocalPos() );

				float anglex = angle.x;
				float angley = -angle.y;
				missilePath += ptcr;

				AIManager.Inst().MSG_Attack(m_Player.m_Mob, 0, 0, m_AttackTarget.m_Mob, 1, m_Player.GetAttackWeaponeIdx(0), ptcr, 0, missilePath, anglex, angley);

				if ( m_SummonTime < Time.time )
					m_AIMode = AI_MODE.eAttack;
			}
			else
			{
				m_AIMode = AI_MODE.eAttack;
				
			}
		}
		else if ( Aimode == AI_MODE.eAttackRange )
		{
			// m.Pos is the bullet start from GetBulletStartPos.
			Vector3 srcpos = m.Pos;
			if ( m_AttackTarget != null)
			{
				Vector3 targetpos = m_AttackTarget.GetTransFormBodyPos();

				// A nonzero Param2 is a deliberate miss offset: the remainder after dividing by
				// 1000 sets the height and the thousands digit sets the length. Example 3090:
				// ang36 = 90, length 0.5 + 3 × 0.1 = 0.8, and y = 0.5 + 90/360 = 0.75. The
				// direction call receives the whole Param2 as its angle.
				if ( m.Param2 != 0 )
				{
					int ang36 = m.Param2 % 1000;				// 투명한 타겟오차 공식
					float leng = 0.5f + (float)(m.Param2/1000) * 0.1f;
					Vector3 away = FN.GetAngle360ToDiraion((float)m.Param2, leng);
					away.y = 0.5f + ang36/360.0f;

					targetpos += away;
				}
				
				Vector3 angle = FN.GetViewMissileAngle360( targetpos, srcpos);

				AIManager.Inst().MSG_AttackCastUnit( m_Player.m_Mob, m_StandoffAttackCount, srcpos, targetpos, 0, angle.x, -angle.y);

				// The counter advances once per ranged cast sent.
				m_StandoffAttackCount++;
				if ( m_SummonTime < Time.time )
					m_AIMode = AI_MODE.eAttack;
			}
			else
			{
				m_AIMode = AI_MODE.eAttack;
			}
		}
		else if ( Aimode == AI_MODE.eGetItemMove )
		{
			m_AIMode = AI_MODE.eGetItemMove;

			Vector3 _pos = m_Player.GetTransFormBodyPos();
			AIManager.Inst().MSG_Move( m_Player.m_Mob, 0, (byte)m.Param1, _pos, m.Pos, m.Param2);
		}
		else if ( Aimode == AI_MODE.eAttackMove )
		{
			m_AIMode = AI_MODE.eAttackMove;
			// Entering eAttackMove resets the miss count, so eAttackAim gets a full Movecnt shots
			// on its next round.
			m_AttackRangeHitFail = 0;
		}
		else if ( Aimode == AI_MODE.eTargetCancel )
		{
			// Drops the target, returns to route movement and plays the idle animation facing the
			// current view angle.
			m_AttackTarget = null;

			m_AIMode = AI_MODE.eTowerMoveing;

			// The angle is wrapped into 0..359 and halved, the same encoding used for every
			// teleport and idle direction in this class. Example: -90 becomes 270, then 135.
			int angle = (int)m_Player.GetViewAngle();
			if ( angle < 0 )
				angle+=360;

			angle/=2;


			AIManager.Inst().MSG_ActionCast( m_Player.m_Mob, GameManager.ACTIONTYPE.eAnimationIdle, m_Player.GetTransFormLocalPos(), 0, angle);
		}
		else if ( Aimode == AI_MODE.eMoveAttackWait )
		{
			Vector3 _pos = m_Player.GetTransFormBodyPos();

			AIManager.Inst().MSG_Move( m_Player.m_Mob, 0, (byte)m.Param1, _pos, m.Pos, m.Param2);

			m_AIMode = AI_MODE.eAttack;
		}
		else if ( Aimode == AI_MODE.eReSetAi )
		{
			// Clears tower, move target and movement history and returns to eStartinging, so the
			// next GetAIState picks a new route.
			InitAiTarget();
		}
		else if ( Aimode == AI_MODE.eMoveUpCancel )
		{
			// Cancels climbing for other clients at m.Pos and resumes route movement.
			NetMSGManager.MSG_ActionCast( m_Player.m_Mob, GameManager.ACTIONTYPE.eSetMoveUPCancel, m.Pos, 0, (int)(m.Param1) );
			m_AIMode = AI_MODE.eTowerMoveing;
		}
		else if ( Aimode == AI_MODE.eGetOutMyTarget )
		{
			Vector3 _pos = m_Player.GetTransFormBodyPos();

			AIManager.Inst().MSG_Move( m_Player.m_Mob, 0, (byte)m.Param1, _pos, m.Pos, m.Param2);
			
			m_AIMode = AI_MODE.eGetOutMyTarget;
		}
	}	

	/// <summary>
	/// A held target wins. Otherwise the card's atkLevel is compared with the unit's battle level:
	/// atkLevel 3 against level 5 uses the search that skips neutral units, while atkLevel 6 uses
	/// the user-only search.
	/// </summary>
	private Player FindAttackTarget(Player att_Unit, float maxDist, Player pOwner = null, float returnrange = 0)
	{
		if ( m_AttackTarget != null )
			return m_AttackTarget;

		if ( m_CardData.atkLevel <= att_Unit.m_BattleLevel )
		{
			return GameManager.Inst().FindAttackTargetSkipNeutrality( att_Unit,  maxDist, pOwner, returnrange);
		}
		
		return GameManager.Inst().FindAttackTargetUser( att_Unit,  maxDist, pOwner, returnrange);
	}
	
	/// <summary>
	/// Picks a teleport destination. If the route has a next waypoint, that waypoint is snapped to
	/// the ground. Otherwise it is the nearest point of GD.AIMapPointList within 10000 units. It
	/// returns Vector3.zero when nothing qualifies, and every caller treats zero as "no teleport".
	/// </summary>
	private Vector3 TeleportPos( Vector3 srcpos)
	{
		Vector3 tpos = Vector3.zero;
					
		float mdist = 10000.0f;

		if ( m_AIRoute == null || m_AIRoute.Count <= m_RouteStep+1 )
		{
			if ( GD.AIMapPointList != null )
			{
				for ( int j = 0; j < GD.AIMapPointList.Count; j++ )
				{
					
					float dist = Vector3.Distance(srcpos, GD.AIMapPointList[j] );
					if ( dist < mdist )
					{
						mdist = dist;
						tpos = GD.AIMapPointList[j];
					}
				}
			}
		}
		else
		{
			tpos = m_AIRoute[m_RouteStep+1];
			tpos.y = WorldGeneraterManager.Inst().GetGroundHeight(tpos);
		}
		
		return tpos;
	}




	/// <summary>
	/// Returns false when nothing should be sent: dead, or still throttled by m_AiEventTime.
	/// Otherwise it returns true with aistate filled; the state stays eIdle if no branch chose an
	/// action.
	/// </summary>
	public bool GetAIState( ref STRUCT_AISTATE aistate )
	{
		if ( m_Player.m_HP <= 0 )
		{
			// Once the revive deadline passes, this sends a revive request at the team's revive
			// point and pushes the deadline 3000 ticks further, so requests repeat until OnRevive
			// or a revive-carrying MSG_AI arrives.
			if ( m_ReqReviveTime != 0 && m_ReqReviveTime < FN.ServerTick )		// 리콰이어 리버트를 보냇이면 
			{
				Vector3 reviveposition = GD.RevivePos(m_Player.m_Team);
				NetMSGManager.MSG_ReqRevive( m_Player.m_Mob, 0, reviveposition );

				m_ReqReviveTime = FN.ServerTick + 3000;
				aistate.Session = m_Player.m_Mob;
				aistate.Event = (int)AI_MODE.eReqRevive;

				return false;
			}
			else
			{
				return false;
			}
		}

		// Defaults are set before the mode dispatch, so any branch that sets nothing reports eIdle
		// with the current HP.
		aistate.Session = m_Player.m_Mob;
		aistate.Event = (int)AI_MODE.eIdle;
		aistate.HP = (short)m_Player.m_HP;

		// Route selection. The state sent is eMoveTower, with Param1 as the current point and
		// Param2 as the chosen end point.
		if ( m_AIMode == AI_MODE.eStartinging )
		{
			// ARMY: start, end and select points reset to the team index (0 or 1). Candidate ends
			// are n in [4,8), or [2,4) when card moveLevel is at most the battle level. Collection
			// stops at the first missing or empty route.
			if ( GD.m_ZoneData.Mode == ZONEMODE.ARMY)
			{
				if ( m_Player.m_Team == 0 )
				{
					m_SelectPoint = m_EndPoint = m_StartPoint = 0;
				}
				else
				{
					m_SelectPoint = m_EndPoint = m_StartPoint = 1;
				}

				List<int> roulist = new List<int>();

				if ( m_Player.m_Team == 0)
				{
					int first = 4;
					int max = 8;

					if (  m_CardData.moveLevel <= m_Player.m_BattleLevel )
					{
						first = 2;
						max = 4;
					}

					for ( int n = first; n < max ; n++ )
					{
						List<Vector3> mm = DataManager.Inst().GetAIRoute( GD.m_ZoneData.Map, 0, n );
						if ( mm == null )
							break;
						if ( mm.Count == 0 )
							break;


						roulist.Add(n);
					}
				}
				else
				{
					int first = 4;
					int max = 8;

					if (  m_CardData.moveLevel <= m_Player.m_BattleLevel )
					{
						first = 2;
						max = 4;
					}

					for ( int n = first; n < max ; n++ )
					{
						List<Vector3> mm = DataManager.Inst().GetAIRoute( GD.m_ZoneData.Map, 1, n );
						if ( mm == null )
							break;
						if ( mm.Count == 0 )
							break;
						
						roulist.Add(n);
					}
				
				}
				
				// When no candidate exists, no eMoveTower is sent and the unit stays in
				// eStartinging to try again on the next poll.
				if ( roulist.Count > 0 )
				{
					// RandomRange with ints excludes the maximum, so every list index can be
					// chosen.
					int sidx = Random.RandomRange( 0, roulist.Count );
					int pp = roulist[sidx];

					aistate.Event = (int)AI_MODE.eMoveTower;
					aistate.Pos = m_Player.GetTransFormLocalPos();
					aistate.Param1 = (short)m_SelectPoint;
					aistate.Param2 = (short)pp;
					
					m_SelectPoint = pp;
				}
			}
			else
			{
				// Other modes: each enemy tower at index n adds end points 2+2n and 3+2n. This
				// matches the SetTargetTower mapping (2/3 tower 0, 4/5 tower 1, 6/7 tower 2).
				// Example: enemy towers 0 and 2 give {2,3,6,7}.
				List<int> roulist = new List<int>();


				for ( int n = 0; n < GD.m_TowerPlayer.Length; n++ )
				{
					Player pp = GD.m_TowerPlayer[n];
					
					if ( pp == null)
						continue;

					if ( pp.m_Team == m_Player.m_Team )
						continue;

					
					roulist.Add( 2 + n*2 );
					roulist.Add( 2 + n*2 + 1 );
				}

				if ( roulist.Count != 0 )
				{
					int sidx = Random.RandomRange( 0, roulist.Count );
					int pp = roulist[sidx];

					// After reaching a tower (m_SelectPoint above 1), the start point is replaced
					// by one of the two points of the nearest non-null tower of any team, chosen
					// at random.
					if ( m_SelectPoint > 1 )
					{

						float mindist = 10000.0f;
						for ( int n = 0; n < GD.m_TowerPlayer.Length; n++ )
						{
							Player pt = GD.m_TowerPlayer[n];
							
							if ( pt == null)
								continue;

							float dist =	FN.UnitDistance(m_Player, pt);
							
							if ( dist < mindist )
							{
								mindist = dist;
								m_SelectPoint = 2 + n*2 + Random.RandomRange( 0, 2);
							}
						}
					}
					
					aistate.Event = (int)AI_MODE.eMoveTower;
					aistate.Pos = m_Player.GetTransFormLocalPos();
					aistate.Param1 = (short)m_SelectPoint;
					aistate.Param2 = (short)pp;
					
					m_SelectPoint = pp;
				}

			}

		}
		else if ( m_AIMode == AI_MODE.eTowerMoveing )
		{
			// Without a move target the branch only echoes eTowerMoveing and its position.
			if ( m_MoveTarget == null)
			{
				aistate.Event = (int)AI_MODE.eTowerMoveing;
				aistate.Pos = m_Player.GetTransFormLocalPos();

				return true;
			}

			float setrange = Random.RandomRange(m_AttackMeleeRange, m_AttackRange );
			if ( setrange < m_AttackMeleeRange )
				setrange = m_AttackMeleeRange;

			// 주변에 타겟이 있는지 판별한다.
			Player findplayer = FindAttackTarget(  m_Player, m_AttackRange, null, 0.0f);
			
			// Line of sight is tested from the body position to a point 0.5 above the candidate's
			// feet. A blocked target is treated as none.
			Vector3 base_pos = m_Player.GetTransFormBodyPos();
			
			if ( findplayer != null )
			{
				Vector3 mpos = findplayer.GetTransFormLocalPos();
				mpos += new Vector3(0, 0.5f, 0);
				if ( FN.ObstaclesBlockCehck( base_pos, mpos ) )
				{
					findplayer = null;
				}
			}

			// The search above runs on every poll, but its result is used only once the throttle
			// has expired.
			if ( m_AiEventTime > Time.fixedTime )
			{
				return false;
			}

			// 볼 안에 타겟이 없는지 체크
			if ( findplayer == null)
			{
				Vector3 crpos = m_Player.GetTransFormBodyPos();		
				
				Vector3 dist = crpos - m_TowerPos;
				float dd = Vector3.Distance(crpos, m_TowerPos);	
				
				// Outside ARMY, arriving within 5 units of m_TowerPos switches to tower defence.
				if ( GD.m_ZoneData.Mode != ZONEMODE.ARMY && dd < 5.0f )
				{
					aistate.Event = (int)AI_MODE.eTowerDefend;
					aistate.Pos = m_Player.GetTransFormLocalPos();
					
					return true;
				}
				
				// Reading m_MoveTargetPos may advance m_RouteStep or end the route.
				Vector3 target = m_MoveTargetPos;
							
				target.y = crpos.y;
				Vector3 mpdir = target - crpos;
				mpdir.Normalize();

				// Probes the tile one unit ahead, at the feet and the two tiles above. Coordinates
				// are rounded by adding 0.5 and truncating, which for negative values rounds
				// toward zero (for example -0.7 becomes 0).
				Vector3 ptpos = crpos + mpdir;
				
				int ix = 0;
				int iy = 0;	
				int iz = 0;
				ix = (int)(ptpos.x+0.5f);
				iz = (int)(ptpos.z+0.5f);
				iy = (int)(ptpos.y+0.5f);
				
				short tile = WorldGeneraterManager.Inst().CheckTileData(ix, iy, iz);
				short tile1 = WorldGeneraterManager.Inst().CheckTileData(ix, iy+1, iz);		////	눈 기준 이동-캐릭 높이 길쭉
				short tile2 = WorldGeneraterManager.Inst().CheckTileData(ix, iy+2, iz);
				
				// Three stacked solid tiles ahead form a wall. The branch tries, in order:
				// climbing, a side step, then a teleport.
				if ( tile != 0 && tile1 != 0 && tile2 != 0 )		// 다음 칸이 언덕일 경우 올라가는것.. 최대 놈포함
				{
					int angle = (int)m_Player.GetViewAngle();
					int checkangle = angle;

					// Buckets the view angle into quadrants: 45–134 → 1, 135–224 → 2, 225–314 → 3,
					// and everything else, including negatives and 315 and above, → 0. Example:
					// 200 gives 2.
					if ( checkangle >= 45 && checkangle < 135 )
					{
						checkangle = 1;
					}
					else if ( checkangle >= 135 && checkangle < 225 )
					{
						checkangle = 2;
					}
					else if ( checkangle >= 225 && checkangle < 315 )
					{
						checkangle = 3;
					}
					else
					{
						checkangle = 0;
					}


					// Climbs only if a ray 60 units straight up is clear. Param1 is then the
					// quadrant times 90.
					dist = crpos + (new Vector3(0,1,0) * 60);
					if (  !FN.ObstaclesBlockCehck( crpos, dist ))
					{
						angle = 0 + checkangle*90;

						aistate.Event = (int)AI_MODE.eSetMoveUP;
						aistate.Pos = m_Player.GetTransFormLocalPos();
						aistate.Param1 = (short)(angle);
						m_AiEventTime = Time.fixedTime + 1.0f;
					}
					else
					{
						// Per quadrant, four side offsets are tried in order, and the first
						// walkable one is used.
						Vector3[,] exceptionmovetile = new Vector3[4,4]
						{
							{ new Vector3(1,0,1), new Vector3(-1,0,1), new Vector3(2,0,1), new Vector3(-2,0,1)},
							{ new Vector3(1,0,-1), new Vector3(1,0,1), new Vector3(1,0,-2), new Vector3(1,0,2)},
							{ new Vector3(-1,0,-1), new Vector3(1,0,-1), new Vector3(-2,0,-1), new Vector3(2,0,-1)},
							{ new Vector3(-1,0,1), new Vector3(-1,0,-1), new Vector3(-1,0,2), new Vector3(-1,0,-2)},
						};
						
						Vector3 setmove = Vector3.zero;
						for ( int k = 0; k < 4; k++ )
						{
							Vector3 movep = crpos+exceptionmovetile[checkangle,k];
							
							if( WorldGeneraterManager.Inst().IsTileMove(movep) )
							{
								setmove = movep;
								break;
							}
						}
						
						
						
						if ( setmove != Vector3.zero )
						{
						
							// Converts a direction into the heading byte: negate the angle, add
							// 90, wrap into 0..360, halve and floor. Example: an angle of 120
							// gives -30, wrapped to 330, halved to 165.
							dist = Vector3.zero-FN.GetAngle360ToDiraion( crpos, setmove);
							dist.y += 90;
							if ( dist.y < 0 )
								dist.y += 360;
							if ( dist.y > 360 )
								dist.y -= 360;
								
							dist.y = Mathf.Floor( dist.y*0.5f );
							
							aistate.Event = (int)AI_MODE.eMove;
							aistate.Pos = setmove;
							aistate.Param1 = (short)dist.y;
							
							CheckMovePos(ref aistate, setmove );
							
							
							m_AiEventTime = Time.fixedTime + 1.0f;
						}
						else
						{
							// Teleport fallback. It uses TeleportPos when map points exist,
							// otherwise a random free cell of the 4×4 grid around the probe.
							Vector3 target2 = Vector3.zero;
							float mdist = 10000.0f;

							if ( GD.AIMapPointList != null )
							{
								target2 = TeleportPos( crpos );
							}
							else
							{
								// The grid spans floor(x)-2 to floor(x)+1 on x and z. Example: x =
								// 10.3 covers 8, 9, 10 and 11. At least two free cells are
								// required, so a single free cell yields no teleport.
								float radiox = Mathf.Floor(ptpos.x)+2;
								float py = Mathf.Floor(ptpos.y);
								float radioz = Mathf.Floor(ptpos.z)+2;

								List<Vector3> spos_list = new List<Vector3>();

								for ( float sx = radiox-4; sx < radiox; sx++)
								{
									for ( float sz = radioz-4; sz < radioz; sz++)
									{
										Vector3 s_pos = new Vector3(sx, py, sz);

										if ( GameManager.Inst().InBoxUnit(s_pos) )
											continue;
										
										spos_list.Add(s_pos);
									}
								}

								if ( spos_list.Count > 1 )
								{
									int pidx = Random.RandomRange( 0, spos_list.Count );

									target2 = spos_list[pidx];
								}
							}
							angle = 0;
							if ( target2 != Vector3.zero )
							{
								angle = (int)m_Player.GetViewAngle();
								if ( angle < 0 )
									angle += 360;
								
								angle /= 2;

								aistate.Event = (int)AI_MODE.eTeleport;
								aistate.Pos = target2;
								aistate.Param1 = (short)angle;

								m_AiEventTime = Time.fixedTime + 1.0f;
							}
						}
					}
					
				}
				else 
				{
					// No full wall ahead. Param2 requests a jump when the two lower tiles are
					// solid, and otherwise with a 5% chance when not already jumping.
					byte tileValue = 0;
					if ( tile != 0 && tile1 != 0 )		//밟을수 있는 타일인 경우
						tileValue = 1;
					
					target.y = crpos.y;

					Vector3 mdir;

					dist = -FN.GetAngle360ToDiraion( crpos, target);
					dist.y += 90;
					if ( dist.y < 0 )
						dist.y += 360;
					if ( dist.y > 360 )
						dist.y -= 360;
						
					dist.y = Mathf.Floor( dist.y*0.5f );
					
					float move_dist = Vector3.Distance(crpos, target);
					
					// Within 1.5 × move speed the unit goes straight to the target; otherwise it
					// steps one move speed toward it. Example: speed 2 and distance 2.5 is below
					// 3, so the target itself is used.
					if ( move_dist < m_Player.m_MoveSpeed * 1.5f )
					{
						mdir = target;
					}
					else
					{
						mdir = Vector3.MoveTowards(crpos, target, m_Player.m_MoveSpeed );
					}
					
					if ( tileValue == 0 )
					{
						if ( !m_Player.m_IsJump )
						{
							if ( Random.RandomRange(0, 100) < 5 )
							{
								tileValue = 1;
							}
						}
					}
					
					aistate.Event = (int)AI_MODE.eMove;
					aistate.Pos = mdir;
					aistate.Param1 = (short)dist.y;
					aistate.Param2 = tileValue;
					
					// CheckMovePos may deflect aistate.Pos or turn the event into a teleport when
					// the unit appears stuck.
					CheckMovePos(ref aistate, mdir );
					
					m_AiEventTime = Time.fixedTime + 1.0f;
				}
				
			
			}
			else
			{
				// A visible target switches to eAttackWait carrying its id, with a shorter 0.5 s
				// throttle.
				aistate.Event = (int)AI_MODE.eAttackWait;
				aistate.Pos = m_Player.GetTransFormLocalPos();
				aistate.Param1 = (short)findplayer.m_Mob;		

				m_AiEventTime = Time.fixedTime + 0.5f;
			}
		}
		else if ( m_AIMode == AI_MODE.eGetOutMyTarget )
		{
			// Retreat continues only while the target is an AI whose own target is this unit.
			// Otherwise the move is cancelled.
			if ( m_AttackTarget == null || m_AttackTarget.m_IsUser || m_AttackTarget.m_AIProc == null || m_AttackTarget.m_AIProc.m_AttackTarget == null )
			{
				aistate.Event = (int)AI_MODE.eMoveCancel;
				aistate.Pos = m_Player.GetTransFormLocalPos();
				
				return true;				
			}

			if ( m_AttackTarget.m_AIProc != null && m_AttackTarget.m_AIProc.m_AttackTarget.m_Mob == m_Player.m_Mob )
			{
				Vector3 mdir;

				// Each retreat step is one move speed along the stored m_DamageGetOutAngle, with y
				// snapped to the ground.
				Vector3 movepos = FN.GetAngle360ToDiraion(m_DamageGetOutAngle, m_Player.m_MoveSpeed);
				Vector3 mplayer = m_Player.GetTransFormBodyPos();

				movepos+=mplayer;

				movepos.y = WorldGeneraterManager.Inst().GetGroundHeight(movepos);

				mdir = Vector3.zero- FN.GetAngle360ToDiraion( mplayer, movepos);
				mdir.y += 90;
				if ( mdir.y < 0 )
					mdir.y += 360;
				if ( mdir.y > 360 )
					mdir.y -= 360;
					
				mdir.y = Mathf.Floor( mdir.y*0.5f );

				aistate.Event = (int)AI_MODE.eGetOutMyTarget;
				aistate.Pos = movepos;
				aistate.Param1 = (short)mdir.y;

				// Param2 = 1 requests a jump, with a 10% chance when not already jumping.
				if ( !m_Player.m_IsJump && Random.RandomRange(0, 100) < 10 )
				{
					aistate.Param2 = 1;
				}
				else
				{
					aistate.Param2 = 0;
				}
			}
			else
			{
				aistate.Event = (int)AI_MODE.eMoveCancel;
				aistate.Pos = m_Player.GetTransFormLocalPos();
			}

			return true;

		}
		else if ( m_AIMode == AI_MODE.eAttackWait )
		{
			// A lost target, or one that IsAttack reports as not attackable, cancels the wait.
			if ( m_AttackTarget == null)
			{
				aistate.Event = (int)AI_MODE.eMoveCancel;
				aistate.Pos = m_Player.GetTransFormLocalPos();
				
				return true;				
			}

			if ( !m_AttackTarget.IsAttack( m_Player ) )
			{
				aistate.Event = (int)AI_MODE.eMoveCancel;
				aistate.Pos = m_Player.GetTransFormLocalPos();
				
				return true;
			}

			// 근접공격이 아닐경우 타겟이 멀어지면 돌아간다.

			if ( GetOutTarget(ref aistate) )
				return true;

			// This point runs only if GetOutTarget did not replace the state with a retreat.
			Vector3 base_pos = m_Player.GetTransFormBodyPos();
			Vector3 target_pos = m_AttackTarget.GetTransFormBodyPos();
			// The distance is floored to whole units before choosing a band. Example with melee 2
			// and range 10: 7.6 becomes 7 and aims; 1.9 becomes 1 and strikes; 11 matches neither
			// band and ends in eMoveCancel.
			float dist = Mathf.Floor(FN.UnitDistance( m_Player, m_AttackTarget ));
			bool bActionSet = false;

			if ( m_AiEventTime > Time.fixedTime )
			{
				return false;
			}

			// Ranged band: a blocked line of sight to the target, 0.5 above its body, cancels
			// instead of aiming.
			if( m_AttackRange >= dist && dist > m_AttackMeleeRange )
			{
				target_pos = m_AttackTarget.GetTransFormBodyPos();
				target_pos += new Vector3(0, 0.5f, 0);
				if ( FN.ObstaclesBlockCehck( base_pos, target_pos ) )
				{
					aistate.Event = (int)AI_MODE.eMoveCancel;
					aistate.Pos = m_Player.GetTransFormLocalPos();
					return true;
				}
				
				if( dist > m_AttackRange )
				{
					// 타겟 포지션이 멀어지면 공격시도 취소... 다시 뛰어가자...


					aistate.Event = (int)AI_MODE.eMoveCancel;
					aistate.Pos = m_Player.GetTransFormLocalPos();
					return true;
				}


				// Aim angles are packed as Param1 = -y and Param2 = x, which MSG_AI unpacks for
				// eAttackAim.
				Vector3 mdir = FN.GetViewMissileAngle360( target_pos , base_pos);

				aistate.Event = (int)AI_MODE.eAttackAim;
				aistate.Pos = m_Player.GetTransFormLocalPos();
				aistate.Param1 = (short)(-mdir.y);
				aistate.Param2 = (short)(mdir.x);
				bActionSet = true;

				if ( Random.RandomRange(0, 100) < 50)
					m_AiEventTime = Time.fixedTime + 1.0f;
				else
					m_AiEventTime = Time.fixedTime + 0.5f;
			}
			else if ( dist <= m_AttackMeleeRange )
			{
				// When recently hit, the unit sidesteps with a chance of hitRate percent.
				// AttackUnitMove returns true, so on that path the hit window is left open;
				// otherwise it is cleared.
				if ( m_AIDamageHitTime > Time.time )
				{
					if ( Random.RandomRange(0, 100) < m_CardData.hitRate )
					{
						if ( AttackUnitMove(ref aistate) )		//몬스터 옆 이동..
							return true;
					}
					m_AIDamageHitTime = 0;
				}

				Vector3 move_target;

				Vector3 t_transFormBodyPos = m_Player.GetTransFormBodyPos();
				target_pos = m_AttackTarget.GetTransFormBodyPos();

				// Picks an approach point rotated 20 to 44 degrees left or right of the target, as
				// seen from the unit.
				if ( Random.RandomRange(0, 100) < 50 )
				{
					move_target = FN.MoveDirectionPos( -Random.RandomRange(20, 45),  target_pos, t_transFormBodyPos);
				}
				else
				{
					move_target = FN.MoveDirectionPos( Random.RandomRange(20, 45),  target_pos, t_transFormBodyPos);
				}

				// If that point is not ground, or on a 50% roll, the unit melee-jumps in place at
				// the target. Otherwise it jump-moves there, with a 10% jump flag.
				if ( WorldGeneraterManager.Inst().IsMoveGround(move_target) == false || Random.RandomRange(0, 100) < 50 )
				{
					aistate.Event = (int)AI_MODE.eMeleeJump;
					aistate.Pos = m_Player.GetTransFormLocalPos();
					aistate.Param1 = (short)m_AttackTarget.m_Mob;
				}
				else
				{
					aistate.Event = (int)AI_MODE.eJumpMoveAttack;
					aistate.Pos = move_target;
					aistate.Param1 = (short)m_AttackTarget.m_Mob;

					if ( !m_Player.m_IsJump && Random.RandomRange(0, 100) < 10 )
					{
						aistate.Param2 = 1;
					}
				}

				bActionSet = true;

				// 70% of the time the next decision waits 1 s, otherwise 0.5 s.
				if ( Random.RandomRange(0, 100) < 70)
					m_AiEventTime = Time.fixedTime + 1.0f;
				else
					m_AiEventTime = Time.fixedTime + 0.5f;
			}
			if ( bActionSet == false )
			{
				aistate.Event = (int)AI_MODE.eMoveCancel;
				aistate.Pos = m_Player.GetTransFormLocalPos();
			}
		}
		else if ( m_AIMode == AI_MODE.eAttackAim )
		{
			// TargetCehckEvent has already written eTargetCancel when it returns false.
			if( TargetCehckEvent(ref aistate) == false )
				return true;

			if ( m_AIDamageHitTime > Time.time )
			{
				if ( Random.RandomRange(0, 100) < m_CardData.hitRate )
				{
					if ( AttackUnitMove(ref aistate) )		//몬스터 옆 이동..
						return true;
				}

				m_AIDamageHitTime = 0;
			}

			// After a hit arrow, a Moverate-percent roll may trigger a sidestep. Only a taken
			// sidestep clears the hit flag.
			if ( m_AttackArrowHit && m_AttackTarget != null )
			{
				int mrate = Random.RandomRange(0, 100);
				if ( mrate < m_CardData.Moverate )
				{
					if ( AttackUnitMove(ref aistate) )		//몬스터 옆 이동..
					{
						m_AttackArrowHit = false;
						return true;
					}
				}
			}

			if ( GetOutTarget(ref aistate) )
				return true;

			
			
			if ( m_AiEventTime > Time.fixedTime )
			{
				return false;
			}

			// Keeps firing while misses are below Movecnt. Example: Movecnt 3 stops after three
			// misses, switches to eAttackMove and resets the count.
			if ( m_CardData.Movecnt > m_AttackRangeHitFail )
			{


				int cal = Random.RandomRange(0, 100);
				int accuracyangle = 0;
				
				// With an Accuracy-percent chance a miss offset is encoded: angle 1..359 plus 1000
				// × (1..9). Example: 90 and 3 give 3090, and the largest value, 9359, fits in a
				// short.
				if ( cal <  m_CardData.Accuracy  )
				{
					int angle = Random.RandomRange(1, 360);
					int pangle = Random.RandomRange(1, 10);

					accuracyangle = angle+( pangle*1000);
 
				}

				aistate.Event = (int)AI_MODE.eAttackRange;
				// The bullet start, not the feet position, is sent, because MSG_AI uses m.Pos as
				// the shot origin.
				aistate.Pos = m_Player.GetBulletStartPos();
				aistate.Param1 = (short)m_AttackTarget.m_Mob;
				aistate.Param2 = (short)accuracyangle;

				if ( Random.RandomRange(0, 100) < 50)
					m_AiEventTime = Time.fixedTime + 1.0f;
				else
					m_AiEventTime = Time.fixedTime + 0.5f;
			}
			else
			{
				aistate.Event = (int)AI_MODE.eAttackMove;
				aistate.Pos = m_Player.GetTransFormLocalPos();
				aistate.Param1 = (short)m_AttackTarget.m_Mob;

				m_AttackRangeHitFail = 0;
			}
		}
		else if ( m_AIMode == AI_MODE.eAttack )
		{
			// eAttack is a short step: possibly summon, then return to eAttackWait with a 0.5 s
			// throttle.
			if ( GetOutTarget(ref aistate) )
				return true;

			if ( m_AiEventTime > Time.fixedTime )
			{
				return false;
			}

			// 소환체이고 예약이 안되어있으면 예약을 건다.
			if ( m_AttackTarget != null && GD.m_ReportMob == GD.m_MyMob && m_SummonTime < Time.time)
			{

				// Summoning needs a target, GD.m_ReportMob equal to GD.m_MyMob, an expired
				// cooldown, fewer than 2 mobs owned by this unit, and the target within view
				// range.
				int activecnt = GameManager.Inst().OwnerMobCnt( m_Player.m_Mob );
				if ( activecnt < 2 )
				{
					Vector3 srcpos		= m_Player.GetTransFormBodyPos();
					Vector3 targetpos	= m_AttackTarget.GetTransFormBodyPos();
						
					float dist = Vector3.Distance(srcpos, targetpos);

					if ( dist < m_ViewRanage )
					{
						Vector3 rpos = Vector3.zero;
						// Candidate cells form a 6×6 grid around the midpoint, from floor(c)-3 to
						// floor(c)+2, with y rounded to the nearest whole value. Occupied cells
						// are skipped, and zero means none was found.
						Vector3 centerpos = Vector3.Lerp(srcpos, targetpos, 0.5f);

						float x = Mathf.Floor(centerpos.x) + 3.0f;
						float y = Mathf.Floor(centerpos.y+0.5f);
						float z = Mathf.Floor(centerpos.z) + 3.0f;

						List<Vector3> pssdlist = new List<Vector3>();

						for ( float sx = x-6; sx < x; sx+=1.0f )
						{
							for ( float sz = z-6; sz < z; sz+=1.0f )
							{
								Vector3 npos = new Vector3(sx, y, sz);

								if ( GameManager.Inst().InBoxUnit( npos ))
									continue;

								pssdlist.Add( npos );
							}
						}

						if ( pssdlist.Count != 0 )
						{
							int idx = Random.Range( 0, pssdlist.Count );

							rpos = pssdlist[idx];
						}
						
						if ( rpos != Vector3.zero )
						{
							rpos = rpos+new Vector3(0,0.5f,0);
							if ( m_CardData.card != null )
							{
								// Draws 0..999 and takes the first n with the draw below rate[n];
								// with no match, n stays 0. Example: rates {500, 800, 1000} and a
								// draw of 650 pick index 1. A card id of 0 sends nothing.
								int bat = 0;
								int bid = Random.RandomRange( 0, 1000 );

								for ( int n = 0; n < m_CardData.rate.Length; n++)
								{
									if ( bid < m_CardData.rate[n] )
									{
										bat = n;
										break;
									}
								}

								if ( m_CardData.card[ bat ] != 0)
								{
									NetMSGManager.MSG_ReqSummonMob( m_Player.m_Mob, (ushort)m_CardData.card[bat], m_CardData.level[bat], rpos );
									m_SummonTime = Time.time + m_CardData.SummonTime;
								}

							}
						}
					}
				}
			}


			// Returns to eAttackWait whether or not a summon was sent. The target id is included
			// only if one is held.
			aistate.Event = (int)AI_MODE.eAttackWait;
			aistate.Pos = m_Player.GetTransFormLocalPos();
			if ( m_AttackTarget != null )
			{
				aistate.Param1 = (short)m_AttackTarget.m_Mob;
			}

			m_AiEventTime = Time.fixedTime + 0.5f;
			
			return true;
		}
		else if ( m_AIMode == AI_MODE.eAttackMove )
		{
			// Retreat takes priority, then the target check, then the throttle.
			if ( GetOutTarget(ref aistate) )
				return true;

			if( TargetCehckEvent(ref aistate) == false )
				return true;


			if ( m_AiEventTime > Time.fixedTime )
			{
				return false;
			}

			// Uses the same one-unit probe as route movement. A full wall toward the target
			// cancels the move.
			Vector3 ppos = m_Player.GetTransFormBodyPos();
			Vector3 taget = m_AttackTarget.GetTransFormBodyPos();
			taget.y = ppos.y;
			Vector3 dist = taget - ppos;
			dist.Normalize();

			Vector3 ptpos = ppos + dist;
			
			int ix = 0;
			int iy = 0;	
			int iz = 0;
			ix = (int)(ptpos.x+0.5f);
			iz = (int)(ptpos.z+0.5f);
			iy = (int)(ptpos.y+0.5f);
			
			short tile = WorldGeneraterManager.Inst().CheckTileData(ix, iy, iz);
			short tile1 = WorldGeneraterManager.Inst().CheckTileData(ix, iy+1, iz);		////	눈 기준 이동-캐릭 높이 길쭉
			short tile2 = WorldGeneraterManager.Inst().CheckTileData(ix, iy+2, iz);
			if ( tile != 0 && tile1 != 0 && tile2 != 0 )
			{
				aistate.Event = (int)AI_MODE.eMoveCancel;
				aistate.Pos = m_Player.GetTransFormLocalPos();
			}
			else
			{

				byte tileValue = 0;

				taget = m_AttackTarget.GetTransFormBodyPos();
				// The base step is one move speed toward the target. The random branches below may
				// rotate it.
				Vector3 jammoveit = Vector3.MoveTowards(ppos, taget, m_Player.m_MoveSpeed);
				Vector3 jammoveit2 = jammoveit;


				// Against a tower, a 1-in-4 roll switches straight to eAttackWait. The other three
				// are a left turn of up to 45°, a right turn, or straight. Other targets use
				// thirds: straight, left, right.
				if ( m_AttackTarget.m_MonsterID == FN.TOWER_NO )
				{
					int idx1 = Random.RandomRange(0, 4);
					if ( idx1 == 0 )
					{
						aistate.Event = (int)AI_MODE.eAttackWait;
						aistate.Pos = m_Player.GetTransFormLocalPos();
						aistate.Param1 = (short)m_AttackTarget.m_Mob;
						aistate.Param2 = 0;
						


						m_AiEventTime = Time.fixedTime + 0.5f;
						return true;		// 클라에서 처리될수 있도록 이벤트를 보낸다..
					}
					else if ( idx1 == 1)
					{
						jammoveit2 = FN.MoveDirectionPos( -Random.RandomRange(0f, 45f),  ppos, jammoveit );
					}
					else if ( idx1 == 2)
					{
						jammoveit2 = FN.MoveDirectionPos( Random.RandomRange(0f, 45f),  ppos, jammoveit );
					}
				}
				else
				{
					int idx1 = Random.RandomRange(0, 3);
					
					if ( idx1 == 1)
					{
						jammoveit2 = FN.MoveDirectionPos( -Random.RandomRange(0f, 45f),  ppos, jammoveit );
					}
					else if ( idx1 == 2)
					{
						jammoveit2 = FN.MoveDirectionPos( Random.RandomRange(0f, 45f),  ppos, jammoveit );
					}
				}


				// Jump flag when the two lower probe tiles are solid.
				if ( tile != 0 && tile1 != 0 )		//밟을수 있는 타일인 경우
					tileValue = 1;
				
				// A rotated point that is not ground falls back to the straight step.
				if ( WorldGeneraterManager.Inst().IsMoveGround(jammoveit2) == false)
				{
					jammoveit2 = jammoveit;
				}

				dist = Vector3.zero- FN.GetAngle360ToDiraion( ppos, jammoveit2);
				dist.y += 90;
				if ( dist.y < 0 )
					dist.y += 360;
				if ( dist.y > 360 )
					dist.y -= 360;
					
				dist.y = Mathf.Floor( dist.y*0.5f );

				
				// Sent as eGetItemMove; MSG_AI relays it as a move and adopts that mode.
				aistate.Event = (int)AI_MODE.eGetItemMove;
				aistate.Pos = jammoveit2;
				aistate.Param1 = (short)dist.y;
				aistate.Param2 = tileValue;
				m_AiEventTime = Time.fixedTime + 0.5f;
			}
			
		}
		else if ( m_AIMode == AI_MODE.eTowerDefend )
		{
			// HOLY: towers are captured by imprinting. This mode dereferences m_TowerTarget, so it
			// relies on SetTargetTower or UpdateAIData having set it.
			if ( GD.m_ZoneData.Mode == ZONEMODE.HOLY)
			{
				// 타워에 타겟이 없으면...
				// 나의 타겟이 있으면.. 빼앗아 해라.
				// 남의 타겟이 있으면. 타이밍 맞출때 까지 쫒아간다..
		
				if ( m_TowerTarget.m_ImprintMob == 0 )
				{
					// An unclaimed enemy tower is claimed: only when GD.m_ReportMob equals
					// GD.m_MyMob, the unit sends START, marks the tower with its mob id, records
					// the tick and enters imprint mode.
					if ( m_Player.m_ImprintMode == false && m_Player.m_Team != m_TowerTarget.m_Team )
					{
						if ( GD.m_ReportMob == GD.m_MyMob )
						{
							NetMSGManager.MSG_Imprint( m_Player.m_Mob,  m_TowerTarget.m_Mob, (int)ImprintingType.START);
							
							m_TowerTarget.m_ImprintMob = m_Player.m_Mob;
							m_ImprintTick = FN.ServerTick;
							m_Player.SetImprintMode(true, m_TowerTarget.m_Mob);
							
						}
					}
					else if ( m_Player.m_ImprintMode == false )
					{
						// The tower is not an enemy: enemies near it are attacked, and Param2
						// carries the tower id.
						Player findplayer = FindAttackTarget(  m_TowerTarget, m_AttackRange, null, 0.0f);

						if ( findplayer != null )
						{
							aistate.Event = (int)AI_MODE.eAttackMove;
							aistate.Pos = m_Player.GetTransFormLocalPos();
							aistate.Param1 = (short)findplayer.m_Mob;		

							aistate.Param2 = (short)m_TowerTarget.m_Mob;
						}
					}
					else if ( m_Player.m_Team == m_TowerTarget.m_Team )
					{
						// Reached only when in imprint mode at a friendly tower; the unit returns
						// to route movement.
						aistate.Event = (int)AI_MODE.eTowerMoveing;
						aistate.Pos = m_Player.GetTransFormLocalPos();
					}
				}
				else if ( m_TowerTarget.m_ImprintMob == m_Player.m_Mob )
				{
					if ( GD.m_ReportMob == GD.m_MyMob )
					{
						// Imprinting completes 8000 ticks after it started: END is sent, the claim
						// is cleared, the tower's HP is set to 0 and the unit moves on.
						long sub = FN.ServerTick - m_ImprintTick;
						if ( sub >= 8000 )
						{
							NetMSGManager.MSG_Imprint( m_Player.m_Mob,  m_TowerTarget.m_Mob, (int)ImprintingType.END);
							
							m_TowerTarget.m_ImprintMob = 0;
							m_TowerTarget.m_HP = 0;

							m_Player.SetImprintMode(false, 0);
							m_ImprintTick = 0;
							
							aistate.Event = (int)AI_MODE.eTowerMoveing;
							aistate.Pos = m_Player.GetTransFormLocalPos();
						}
					}

				}
				else
				{
					// Another unit holds the claim: the unit attacks anyone nearby, or waits out
					// its defend count.
					Player findplayer = FindAttackTarget(  m_Player, m_AttackRange, null, 0.0f);
					if ( findplayer != null )
					{
						aistate.Event = (int)AI_MODE.eAttackMove;
						aistate.Pos = m_Player.GetTransFormLocalPos();
						aistate.Param1 = (short)findplayer.m_Mob;		

						aistate.Param2 = (short)m_TowerTarget.m_Mob;
					}
					else
					{
						m_TowerDefendCount++;

						// The wait is 1 + mob % 3 polls, which is 1 to 3. Example: mob 7 waits 2.
						// The equality test fires only on that exact poll.
						int wait_time = 1 + m_Player.m_Mob % 3;
						if ( m_TowerDefendCount == wait_time )
						{
							aistate.Event = (int)AI_MODE.eTowerMoveing;
							aistate.Pos = m_Player.GetTransFormLocalPos();
						}
					}

				}
		
			}
			else
			{
				// Outside HOLY, the unit guards a friendly tower against nearby enemies. The wait
				// count advances for any tower team.
				if ( m_TowerTarget.m_Team == m_Player.m_Team )
				{
					Player findplayer = FindAttackTarget(  m_TowerTarget, m_AttackRange, null, 0.0f);
			
					if ( findplayer != null )
					{
						aistate.Event = (int)AI_MODE.eAttackMove;
						aistate.Pos = m_Player.GetTransFormLocalPos();
						aistate.Param1 = (short)findplayer.m_Mob;		

						aistate.Param2 = (short)m_TowerTarget.m_Mob;
					}
				}




					m_TowerDefendCount++;

					int wait_time = 1 + m_Player.m_Mob % 3;
					if ( m_TowerDefendCount == wait_time )
					{
						aistate.Event = (int)AI_MODE.eTowerMoveing;
						aistate.Pos = m_Player.GetTransFormLocalPos();
					}
								// 타워에서 일정 시간기다렸다가..
			}
			
		}
		else if( m_AIMode == AI_MODE.eMoveUp )
		{
			// Climbing mode, advanced once per throttle interval.
			if ( m_AiEventTime > Time.fixedTime )
			{
				return false;
			}

			Vector3 ppos = m_Player.GetTransFormLocalPos();
			Vector3 target = m_MoveTargetPos;
			target.y = ppos.y;
			Vector3 dist = Vector3.Normalize(target - ppos);
				
			Vector3 ptpos = ppos + dist;
			
			// An empty tile ahead at the current height means the top is reached, so the unit
			// tries to step up and over.
			short tile = WorldGeneraterManager.Inst().GetTileValue(ptpos);
			
			// Param1 for eInitMove is the transform's y angle, wrapped into 0..359 and halved.
			int angle = (int)m_Player.GetTransFormLocalAngle().y;
			if ( angle < 0 )
				angle += 360;
				
			angle/=2;

			if ( tile == 0 )
			{
				// 캐릭터 가운데가 타일이 아니면.. 
				dist.y ++;
				// The step-up target is one unit forward, at the floor of the raised height plus
				// one.
				Vector3 mamd = m_Player.GetTransFormLocalPos() + dist;
				mamd.y = Mathf.Floor(mamd.y) + 1.0f;
				
				if ( GameManager.Inst().InBoxUnitTest(m_Player, mamd ) == false )
				{
					aistate.Event = (int)AI_MODE.eInitMove;
					aistate.Pos = mamd;
					aistate.Param1 = (short)angle;
				}
				else
				{
					// If the step-up cell is blocked, two diagonal offsets for the view quadrant
					// are tried. On this path Param1 is the quadrant times 90 and is not halved.
					Vector3[,] move = new Vector3[4,2]
					{
						{ new Vector3(1,0,1), new Vector3(-1,0,1)},
						{ new Vector3(1,0,-1), new Vector3(1,0,1)},
						{ new Vector3(-1,0,-1), new Vector3(1,0,-1)},
						{ new Vector3(-1,0,1), new Vector3(-1,0,-1)},
					};
					
					mamd = Vector3.zero;

					 angle = (int)m_Player.GetViewAngle();
					if ( angle >= 45 && angle < 135 )
					{
						angle = 1;
					}
					else if ( angle >= 135 && angle < 225 )
					{
						angle = 2;
					}
					else if ( angle >= 225 && angle < 315 )
					{
						angle = 3;
					}
					else
					{
						angle = 0;
					}


					for ( int av = 0; av < 2; av++ )
					{
						Vector3 pmd = ppos + move[angle,av];
									
						if ( GameManager.Inst().InBoxUnitTest(m_Player, pmd ) == false )
						{
							mamd = pmd;
							break;
						}
					}
					
					if ( mamd != Vector3.zero )
					{
						angle = angle*90;

						aistate.Event = (int)AI_MODE.eInitMove;
						aistate.Pos = mamd;
						aistate.Param1 = (short)angle;
						
					}
					else
					{
						// The final teleport fallback is issued only when GD.m_ReportMob equals
						// GD.m_MyMob.
						if ( GD.m_ReportMob == GD.m_MyMob )
						{
							Vector3 target2 = Vector3.zero;
							float mdist = 10000.0f;

							if ( GD.AIMapPointList != null )
							{
								target2 = TeleportPos( ppos );
							}
							else
							{
								float radiox = Mathf.Floor(ptpos.x)+2;
								float py = Mathf.Floor(ptpos.y);
								float radioz = Mathf.Floor(ptpos.z)+2;

								List<Vector3> spos_list = new List<Vector3>();

								for ( float sx = radiox-4; sx < radiox; sx++)
								{
									for ( float sz = radioz-4; sz < radioz; sz++)
									{
										Vector3 s_pos = new Vector3(sx, py, sz);

										if ( GameManager.Inst().InBoxUnit(s_pos) )
											continue;
										
										spos_list.Add(s_pos);
									}
								}

								if ( spos_list.Count > 1 )
								{
									int pidx = Random.RandomRange( 0, spos_list.Count );
					
										target2 = spos_list[pidx];
								}
							}

							angle = 0;
							if ( target2 != Vector3.zero )
							{
								angle = (int)m_Player.GetViewAngle();
								if ( angle < 0 )
									angle += 360;

								angle/=2;

								aistate.Event = (int)AI_MODE.eTeleport;
								aistate.Pos = target2;
								aistate.Param1 = (short)angle;

								m_AiEventTime = Time.fixedTime + 1.0f;
								m_UpdateMoveTime = FN.ServerTick;
							}
						}
					}

				}
			}
			else
			{
				// The wall continues: the unit rises one unit per iteration, for up to
				// ceil(moveSpeed / 0.5) iterations, and stops once the tile ahead is empty. The
				// first unit is always added. Example: speed 2 allows up to 4 units.
				Vector3 movepos = ppos;
				ptpos = ppos + dist;


				// 갈수 있는 곳이 나올때 까지 포지션을 증가시킨다.
				for ( float f = 0; f < m_Player.m_MoveSpeed; f+=0.5f )
				{
					movepos+=Vector3.up;
					
					if ( WorldGeneraterManager.Inst().GetTileValue(ptpos) == 0 )
						break;
					
					ptpos+=Vector3.up;
				}

				aistate.Event = (int)AI_MODE.eMove;
				aistate.Pos = movepos;
				aistate.Param1 = (short)angle;

				CheckMovePos(ref aistate, movepos );
				
				
				m_AiEventTime = Time.fixedTime + 1.0f;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Detects a stuck unit from recent positions and may change aistate.Pos or turn the event into
	/// a teleport. It must run after Event and Pos are set.
	/// </summary>
	private void CheckMovePos(ref STRUCT_AISTATE aistate, Vector3 pos )
	{
		// History older than 7000 ticks is dropped, so only the recent window counts.
		long s_time = FN.ServerTick-7000;
	    
	    
		List<long> remove_lst = new List<long>();
		foreach ( KeyValuePair <long, Vector3> kv in m_MovePos )
		{
			if ( s_time > kv.Key)
			{
				remove_lst.Add( kv.Key );
			}

		}
	    
		for ( int i = 0; i < remove_lst.Count; i++ )
		{
			m_MovePos.Remove( remove_lst[i] );
		}
	    
		Vector3 dist = m_Player.GetTransFormLocalPos();
	    
		// If the unit moved less than 0.25 since the last recorded call, the move is bent 45 to 89
		// degrees. The original point is kept if the bent one is not ground.
		float differ = Vector3.Distance( m_LastMove, dist );
		
		if ( differ < 0.25f )
		{
			Vector3 poss;
			if ( m_MoveChnageCnt < 2 )
				poss = FN.MoveDirectionPos( Random.RandomRange(45, 90),  m_Player.GetTransFormLocalPos(), pos );
			else
				poss = FN.MoveDirectionPos( -Random.RandomRange(45, 90),  m_Player.GetTransFormLocalPos(), pos );
			
			if ( WorldGeneraterManager.Inst().IsMoveGround(poss) == false)
			{
				aistate.Pos = pos;
			}
			else
			{
				aistate.Pos = poss;
			}
			
			m_MoveChnageCnt = m_MoveChnageCnt%4;
		}
		
		// With at least five samples, only the two with the smallest and largest distance from the
		// world origin are compared. If they are within 0.5 of each other, the unit teleports.
		if ( m_MovePos.Count >= 5)
		{
			Vector3 mintarget2 = Vector3.zero;
			Vector3 maxtarget2 = Vector3.zero;
			float distmax = 0.0f;
			float distmin = 1000.0f;
			
			foreach ( KeyValuePair <long, Vector3> kv in m_MovePos )
			{
				float dist2 = Vector3.Distance( Vector3.zero, kv.Value );

				if ( dist2 < distmin )
				{
					distmin = dist2;
					mintarget2 = kv.Value;
				}

				if ( dist2 > distmax )
				{
					distmax = dist2;
					maxtarget2 = kv.Value;
				}
			}
			
			if ( Vector3.Distance( mintarget2, maxtarget2 ) < 0.5f )
			{
				Vector3 target2 = Vector3.zero;
				
				distmin = 10000.0f;

				if ( GD.AIMapPointList != null )
				{
					target2 = TeleportPos( pos );
				}
				else
				{

					float radiox = Mathf.Floor(pos.x)+2;
					float py = Mathf.Floor(pos.y);
					float radioz = Mathf.Floor(pos.z)+2;

					List<Vector3> spos_list = new List<Vector3>();

					for ( float sx = radiox-4; sx < radiox; sx++)
					{
						for ( float sz = radioz-4; sz < radioz; sz++)
						{
							Vector3 s_pos = new Vector3(sx, py, sz);

							if ( GameManager.Inst().InBoxUnit(s_pos) )
								continue;
							
							spos_list.Add(s_pos);
						}
					}

					if ( spos_list.Count > 1 )
					{
						int pidx = Random.RandomRange( 0, spos_list.Count );
		
							target2 = spos_list[pidx];
					}
				}

				int angle = 0;
				if ( target2 != Vector3.zero)
				{
					angle = (int)m_Player.GetViewAngle();
					if ( angle < 0 )
						angle += 360;

					angle/=2;
					aistate.Event = (int)AI_MODE.eTeleport;
					aistate.Pos = target2;

					// After a teleport the history is cleared and the current position is not
					// recorded.
					m_MovePos.Clear();
					return;
				}

			}
		}
	
		// The current position is stored under the current server tick as the new reference for
		// the next call.
		m_LastMove = dist;

		m_MovePos.Add( FN.ServerTick, dist );
		
	}

	/// <summary>
	/// Initializes everything for a new unit and must be called before any other method. It starts
	/// in eStartinging so the first GetAIState picks a route.
	/// </summary>
	public void SetPlayer( Player player )
	{
		m_AttackRangeHitFail = 0;
		m_StandoffAttackCount = 0;
		
		m_AttackRange = 10;
		m_AiSecTime = 0;

		m_Player = player;


		m_StandoffAttackCount = 0;

		m_AIMode = AI_MODE.eStartinging;
		m_ReqReviveTime = 0;

		// Staggers units by 2000 + (mob % 16) × 200 ticks. Example: mob 21 gets 2000 + 5 × 200 =
		// 3000.
		m_AiSecTime = FN.ServerTick + 2000 + (m_Player.m_Mob % 16 * 200);					// AI 자체 틱이 
		m_AiFindTargetTime = m_AiSecTime;
		m_SendMovePos = Vector3.zero;

		// Weapon slot 0 supplies the melee range and slot 1 the ranged range, overriding the 10
		// assigned above.
		STRUCT_EQUIPITEM equip = player.GetAttackWeaponeData(0);
		m_AttackMeleeRange = equip.AtkRange;

		equip = player.GetAttackWeaponeData(1);
		m_AttackRange = equip.AtkRange;
		
		m_StartPos = m_Player.GetTransFormLocalPos();
		SendPos = m_StartPos;

		m_UpdateMoveTime = FN.ServerTick;
		m_TowerTarget = null;
		m_TowerDefendCount = 0;
		m_SummonTime = Time.time;
		if ( m_Player.m_Team == 0 )
		{
			m_SelectPoint = m_EndPoint = m_StartPoint = 0;
		}
		else
		{
			m_SelectPoint = m_EndPoint = m_StartPoint = 1;
		}

		// The card is chosen by the account level and the visual info plus one.
		m_CardData = DataManager.Inst().GetAICard( GD.AccountData.nLevel, m_Player.m_VisualInfo+1 );
		m_ViewRanage = m_CardData.view;

		if ( m_ViewRanage < m_AttackMeleeRange )
			m_ViewRanage = m_AttackMeleeRange;

	}

	/// <summary>
	/// Clears tower and move targets and movement history, and returns to route selection. The
	/// attack target is kept.
	/// </summary>
	private void InitAiTarget()
	{
		m_TowerMob = 0;
		m_TowerTarget = null;
		m_MoveTarget = null;
		m_AIMode = AI_MODE.eStartinging;
		if( m_MovePos == null )
		{
			m_MovePos = new Dictionary<long, Vector3>();
		}
 
		m_MovePos.Clear();
	}

	/// <summary>
	/// A zero tower or attack value means "leave unchanged". Nonzero values are truncated to int
	/// mob ids and resolved with FindMob.
	/// </summary>
	public void UpdateAIData( int action,  float tower, float attack  )
	{
		m_AIMode = (AI_MODE)action;

		if ( tower != 0 )
		{
			int towerint = (int)tower;
			
			m_TowerTarget = GameManager.Inst().FindMob(towerint);
			m_TowerMob = (ushort)towerint;
		}
		
		if ( attack != 0 )
		{
			int attackint = (int)attack;
			
			m_AttackTarget = GameManager.Inst().FindMob(attackint);
		}

	}

	/// <summary>
	/// Restores a full state. Zero for the tower or move mob clears it, while the attack mob is
	/// always looked up. The route is reloaded and resumed at _ptstep.
	/// </summary>
	public void UpdateAIData( ushort _aimode, ushort _towermob, ushort _movemob, ushort _attackmob, short _ptstart, short _ptend, short _ptstep )
	{
		m_AIMode = (AI_MODE)_aimode;

		if ( _movemob != 0 )
			m_MoveTarget = GameManager.Inst().FindMob(_movemob);
		else
			m_MoveTarget = null;

		if ( _towermob != 0 )
		{
			m_TowerTarget = GameManager.Inst().FindMob(_towermob);
			m_TowerMob = _towermob;

			// Dereferences the looked-up tower, so _towermob must name an existing mob.
			m_TowerPos = m_TowerTarget.GetTransFormLocalPos();		// 내부에서 사용해야함...
		}
		else
		{
			m_TowerTarget = null;
			m_TowerMob = 0;
		}
		
		m_AttackTarget = GameManager.Inst().FindMob(_attackmob);
		
		
		m_StartPoint 	= _ptstart;
		m_EndPoint		= _ptend;
		m_RouteStep		= _ptstep;
		
		m_AIRoute = DataManager.Inst().GetAIRoute( GD.m_ZoneData.Map, m_StartPoint, m_EndPoint );
		
		// Holds m_AiSecTime 1000 ticks ahead of now.
		m_AiSecTime = FN.ServerTick+1000;			// 1초간 강제 AI로직 실행을 멈쳐준다...

	}
	
	/// <summary>
	/// Exports the state that the second UpdateAIData overload takes, plus position and HP.
	/// </summary>
	public void GetUserInfo( ref ushort _aimob, ref ushort _aimode, ref ushort _towermob, ref ushort _movemob, ref ushort _attackmob, ref short _posx, ref short _posy, ref short _posz
								, ref short _ptstart, ref short _ptend, ref short _ptstep, ref short _hp)
	{
		_aimob	   = m_Player.m_Mob;
		_aimode    = (ushort)m_AIMode;

		if ( m_TowerTarget != null )
			_towermob = m_TowerTarget.m_Mob;
		else
		_towermob = 0;
		
		if ( m_MoveTarget != null )
			_movemob = m_MoveTarget.m_Mob;
		else
			_movemob = 0;
			
		if ( m_AttackTarget != null )
			_attackmob = m_AttackTarget.m_Mob;
		else
			_attackmob = 0;

		Vector3 posmove = m_Player.GetTransFormLocalPos();

		// Positions are sent in hundredths as shorts. Example: 12.345 becomes 1234. This limits
		// them to about ±327 units.
		_posx = (short)(posmove.x * 100.0f);
		_posy = (short)(posmove.y * 100.0f);
		_posz = (short)(posmove.z * 100.0f);

		_ptstart 	= (short)m_StartPoint;
		_ptend	= (short)m_EndPoint;
		_ptstep   = (short)m_RouteStep;
		_hp 		= (short)m_Player.m_HP;

	}
	
	public void SendUserInfo()
	{
		// The mode is sent as action type 1000 + mode, with the tower and attack mob ids as the
		// parameters (0 when unset).
		GameManager.ACTIONTYPE _actiontype = (GameManager.ACTIONTYPE)(1000+(int)m_AIMode);
		
		int tower_mob = 0;
		if ( m_TowerTarget != null )
			tower_mob = m_TowerTarget.m_Mob;
		
		int attack_mob = 0;
		if ( m_AttackTarget != null )
			attack_mob = m_AttackTarget.m_Mob;
		
		NetMSGManager.MSG_ActionCast( m_Player.m_Mob, _actiontype, m_Player.GetTransFormLocalPos(),
												tower_mob, attack_mob );
	}


	/// <summary>
	/// Writes eTargetCancel and returns false when the target is missing or IsAttack rejects it;
	/// otherwise it returns true and leaves aistate alone.
	/// </summary>
	bool TargetCehckEvent(ref STRUCT_AISTATE aistate)
	{
		if ( m_AttackTarget == null)
		{
			aistate.Event = (int)AI_MODE.eTargetCancel;
			aistate.Pos = m_Player.GetTransFormLocalPos();
			
			return false;
		}

		if ( !m_AttackTarget.IsAttack( m_Player ) )
		{
			aistate.Event = (int)AI_MODE.eTargetCancel;
			aistate.Pos = m_Player.GetTransFormLocalPos();
			
			return false;
		}

		return true;
	
	}



	/// <summary>
	/// Builds a one-step move toward the target as eGetItemMove, with a jump flag and heading. It
	/// always returns true, so callers that invoke it always return its state.
	/// </summary>
	bool AttackUnitMove( ref  STRUCT_AISTATE aistate )
	{

		Vector3 move_target;

		Vector3 t_transFormBodyPos = m_Player.GetTransFormBodyPos();
		Vector3 target_pos = m_AttackTarget.GetTransFormBodyPos();
		Vector3 jammoveit = Vector3.MoveTowards(t_transFormBodyPos, target_pos, m_Player.m_MoveSpeed );

		if ( Random.RandomRange(0, 100) < 50 )
		{
			move_target = FN.MoveDirectionPos( -Random.RandomRange(75, 90),  t_transFormBodyPos, jammoveit );
		}
		else
		{
			move_target = FN.MoveDirectionPos( Random.RandomRange(75, 90),  t_transFormBodyPos, jammoveit );
		}

		if ( WorldGeneraterManager.Inst().IsMoveGround(move_target) == false)
		{
			move_target = jammoveit;
		}

		Vector3 t_vCheckPos = (target_pos - t_transFormBodyPos);
		t_vCheckPos.Normalize();

		Vector3 ptpos = (t_transFormBodyPos + t_vCheckPos);
		
		int ix = 0, iy = 0, iz = 0;
		ix = (int)(ptpos.x+0.5f);
		iz = (int)(ptpos.z+0.5f);
		iy = (int)(ptpos.y+0.5f);
		
		
		short iValue = WorldGeneraterManager.Inst().CheckTileData(ix, iy, iz);
		short tile1 = WorldGeneraterManager.Inst().CheckTileData(ix, iy+1, iz);		////	눈 기준 이동-캐릭 높이 길쭉
		short tile2 = WorldGeneraterManager.Inst().CheckTileData(ix, iy+2, iz);
		
		
		// Jumps when the two lower probe tiles are solid, and otherwise with a 10% chance.
		int jummit = 0;

		if ( iValue != 0 && tile1 != 0 )
		{
			jummit = 1;
		}
		
		if ( jummit == 0 )
		{
			if ( Random.RandomRange(0, 100) < 10 )
				jummit = 1;
		}

		Vector3 mdir = -FN.GetAngle360ToDiraion( t_transFormBodyPos, target_pos);
		mdir.y += 90;
		if ( mdir.y < 0 )
			mdir.y += 360;
		if ( mdir.y > 360 )
			mdir.y -= 360;
			
		mdir.y = Mathf.Floor( mdir.y*0.5f );

		aistate.Event = (int)AI_MODE.eGetItemMove;
		aistate.Pos = jammoveit;
		aistate.Param1 = (short)mdir.y;
		aistate.Param2 = (short)jummit;

		return true;

	}

	/// <summary>
	/// Decides whether to retreat from a user attacker. It applies only to targets on team 2,
	/// during the 2.5 s damage window, with a recorded attacker.
	/// </summary>
	bool GetOutTarget(ref STRUCT_AISTATE aistate)
	{
		if ( m_AttackTarget == null ) 
			return false;

		if ( m_AttackTarget.m_Team != 2 )			// 몬스터가 아니면 일단 체크안함
			return false;

		if ( m_DamageTime < Time.time )
			return false;

		// 공격자가 없으면 체크안함...
		if( m_DamageMob == null )
			return false;
			
		// Both directions are wrapped into 0..360 so that their difference can be taken.
		Vector3 m_gAngle = FN.GetViewMissileAngle360( m_AttackTarget.GetTransFormLocalPos(), m_Player.GetTransFormLocalPos());
		
		Vector3 m_AngleDamageTarget = FN.GetViewMissileAngle360( m_DamageMob.GetTransFormLocalPos(), m_Player.GetTransFormLocalPos());

		if ( m_gAngle.y < 0 )
			m_gAngle.y += 360;
			
		if ( m_AngleDamageTarget.y < 0 )
			m_AngleDamageTarget.y += 360;
			
		if ( m_gAngle.y > 360 )
			m_gAngle.y -= 360;
			
		if ( m_AngleDamageTarget.y > 360 )
			m_AngleDamageTarget.y -= 360;

		int moverate = Random.RandomRange(0, 100);

			float anglebs = m_AngleDamageTarget.y - m_gAngle.y;
			
			if ( anglebs < 0 )
				anglebs += 360;
				
			if ( anglebs > 360 )
				anglebs -= 360;

			// The retreat heading bisects the clockwise gap from the target direction to the
			// attacker direction. Example: target at 30° and attacker at 120° give a gap of 90 and
			// a heading of 75°.
			m_DamageGetOutAngle = m_gAngle.y + anglebs/2;
			
			Vector3 movepos = FN.GetAngle360ToDiraion(m_DamageGetOutAngle, m_Player.m_MoveSpeed);
			// Retreats only if the point one move speed along that heading is ground. Otherwise it
			// returns false and the caller continues.
			if ( WorldGeneraterManager.Inst().IsMoveGround(movepos + m_Player.GetTransFormBodyPos()) )
			{
				Vector3 mplayer = m_Player.GetTransFormBodyPos();

				movepos+=mplayer;

				movepos.y = WorldGeneraterManager.Inst().GetGroundHeight(movepos);
			
				m_gAngle = Vector3.zero- FN.GetAngle360ToDiraion( mplayer, movepos);
				m_gAngle.y += 90;
				if ( m_gAngle.y < 0 )
					m_gAngle.y += 360;
				if ( m_gAngle.y > 360 )
					m_gAngle.y -= 360;
					
				m_gAngle.y = Mathf.Floor( m_gAngle.y*0.5f );

				aistate.Event = (int)AI_MODE.eGetOutMyTarget;
				aistate.Pos = movepos;
				aistate.Param1 = (short)m_gAngle.y;

				if ( !m_Player.m_IsJump && Random.RandomRange(0, 100) < 10 )
				{
					aistate.Param2 = 1;
				}
				else
				{
					aistate.Param2 = 0;
				}
			
				return true;
			}

		return false;
	}

	/// <summary>
	/// Called on each hit. It detects death, opens the sidestep and retreat windows, and breaks
	/// this unit's tower imprint.
	/// </summary>
	public void SetDamage( Player atkmob, int damage, Vector3 dir, bool _MeleeAttack = false, bool sendkillmsg = true )
	{
		

		// The zero-deadline test runs death handling once per death: targets cleared, revive
		// deadline set 10000 ticks ahead, and route points reset to the team index.
		if ( m_Player.m_HP <= 0 && m_ReqReviveTime == 0 )
		{
			m_MoveTarget = null;
			m_AttackTarget = null;

			m_ReqReviveTime = FN.ServerTick+10000;
			
			if ( m_Player.m_Team == 0 )
			{
				m_SelectPoint = m_EndPoint = m_StartPoint = 0;
			}
			else
			{
				m_SelectPoint = m_EndPoint = m_StartPoint = 1;
			}

		}

		if ( damage > 0 )
		{
			m_AIDamageHitTime = Time.time + 2.5f;
		
			// Only attackers with m_IsUser are remembered for GetOutTarget; damage from AI units
			// only opens the sidestep window.
			if ( atkmob != null && atkmob.m_IsUser )
			{
				m_DamageMob = atkmob;
				m_DamageTime = Time.time + 2.5f;
			}
		}

		// Any hit breaks an imprint this unit holds. ERROR is sent only when GD.m_ReportMob equals
		// GD.m_MyMob, but the claim is cleared locally either way.
		if ( m_TowerTarget != null && m_TowerTarget.m_ImprintMob == m_Player.m_Mob )
		{
			if ( GD.m_ReportMob == GD.m_MyMob )
			{
				NetMSGManager.MSG_Imprint( m_Player.m_Mob,  m_TowerTarget.m_Mob, (int)ImprintingType.ERROR);
			}
			
			m_TowerTarget.m_ImprintMob = 0;
			m_ImprintTick = 0;
		}

		// Imprint mode is switched off on every call, even with zero damage.
		m_Player.SetImprintMode(false, 0);
	}
	
	/// <summary>
	/// Maps a route to its tower and starts moving there. ARMY expects two towers and targets
	/// whichever is not on this team. Otherwise end points 2/3, 4/5 and 6/7 select towers 0, 1 and
	/// 2, and any other value returns without changing anything.
	/// </summary>
	public void SetTargetTower(int start, int endpoint )
	{

		if ( GD.m_ZoneData.Mode == ZONEMODE.ARMY)
		{
			if ( GD.m_TowerPlayer[0].m_Team == m_Player.m_Team )
				m_MoveTarget = GD.m_TowerPlayer[1];
			else
				m_MoveTarget = GD.m_TowerPlayer[0];
		}
		else
		{
				if ( endpoint == 2 || endpoint == 3 )
				{
					m_MoveTarget = GD.m_TowerPlayer[0];
				}
				else if ( endpoint == 4 || endpoint == 5 )
				{
					m_MoveTarget = GD.m_TowerPlayer[1];
				}
				else if ( endpoint == 6 || endpoint == 7 )
				{
					m_MoveTarget = GD.m_TowerPlayer[2];
				}
				else
					return;
		}


		m_StartPoint = start;
		m_EndPoint = endpoint;
		
		// The route restarts at step 0, and the tower's current position becomes the fallback and
		// defend anchor.
		m_AIRoute = DataManager.Inst().GetAIRoute( GD.m_ZoneData.Map, start, endpoint );
		m_RouteStep = 0;

		m_TowerTarget = m_MoveTarget;
		
		m_TowerMob = m_MoveTarget.m_Mob;

		m_AIMode = AI_MODE.eTowerMoveing;
		m_TowerPos = m_MoveTarget.GetTransFormLocalPos();		// 내부에서 사용해야함...
		
		// Clearing the deadline stops GetAIState from sending revive requests.
		m_ReqReviveTime = 0;
	}
	
	/// <summary>
	/// Replaces the held tower reference with the GD.m_TowerPlayer entry whose session matches
	/// m_TowerMob. The move target follows only if it was the same object.
	/// </summary>
	public void UpdateTowerUnit()
	{
		if ( m_TowerTarget == null )
			return;
			
		Player newtower = null;
		for ( int n = 0; n < GD.m_TowerPlayer.Length ; n++ )
		{
			if (GD.m_TowerSession[n] == m_TowerMob )
			{
				if ( m_TowerTarget == m_MoveTarget )
				{
					m_TowerTarget = m_MoveTarget = GD.m_TowerPlayer[n];
				}
				else
				{
					m_TowerTarget = GD.m_TowerPlayer[n];
				}
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Wraps AIManager.MSG_Move with stuck handling.
	/// </summary>
	private void MSG_Move(byte _Dir, byte _viewDir, Vector3 _prevPos, Vector3 _Pos, short _Movetype = 0)
	{
		// The target is quantized to whole x and z and tenths of y, so small drift still counts as
		// the same spot.
		Vector3 vPos = new Vector3(Mathf.Floor(_Pos.x), Mathf.Floor(_Pos.y*10.0f), Mathf.Floor(_Pos.z) );

		long tick = FN.ServerTick-m_UpdateMoveTime;

		// A repeated target with move type 0, more than 2 ticks after m_UpdateMoveTime, counts as
		// stuck.
		if ( vPos == m_SendMovePos && _Movetype == 0 && tick > 2.0f)
		{
			// Units that are not reporting (GD.m_ReportMob differs from GD.m_MyMob) drop a stuck
			// move instead of correcting it.
			if ( GD.m_ReportMob != GD.m_MyMob )
				return;

			// Past 5 ticks the unit teleports. m_UpdateMoveTime restarts only if a destination was
			// found.
			if ( tick > 5.0f )
			{
				// 텔레포트
				Vector3 target2 = Vector3.zero;
				float mdist = 10000.0f;

				if ( GD.AIMapPointList != null )
				{
					target2 = TeleportPos( _prevPos );
				}
				else
				{
					float radiox = Mathf.Floor(vPos.x)+2;
					float py = Mathf.Floor(vPos.y/10.0f);
					float radioz = Mathf.Floor(vPos.z)+2;

					List<Vector3> spos_list = new List<Vector3>();

					for ( float sx = radiox-4; sx < radiox; sx++)
					{
						for ( float sz = radioz-4; sz < radioz; sz++)
						{
							Vector3 s_pos = new Vector3(sx, py, sz);

							if ( GameManager.Inst().InBoxUnit(s_pos) )
								continue;
							
							spos_list.Add(s_pos);
						}
					}

					if ( spos_list.Count > 1 )
					{
						int pidx = Random.RandomRange( 0, spos_list.Count );

						target2 = spos_list[pidx];
					}
				}

				int angle = 0;
				if (target2 != Vector3.zero)
				{
					angle = (int)m_Player.GetViewAngle();
					if ( angle < 0 )
						angle += 360;

					angle/=2;

					NetMSGManager.MSG_ActionCast(m_Player.m_Mob, GameManager.ACTIONTYPE.eTeleport, target2, 0, angle);

					m_UpdateMoveTime = FN.ServerTick;
				}
			}
			else			// 콜라이더 충돌 처리
			{
				// 조금 우측
				Vector3 jammoveit;
				// Up to 3 ticks the move bends 75 to 89 degrees one way, after that the other way.
				// A bend that is not ground falls back to the original target.
				if ( tick <= 3.0f )
				{
					jammoveit = FN.MoveDirectionPos( Random.RandomRange(75, 90),  _prevPos, _Pos );
				}
				else
				{
				// 반대로
					jammoveit = FN.MoveDirectionPos( -Random.RandomRange(75, 90),  _prevPos, _Pos );
				}

				if ( WorldGeneraterManager.Inst().IsMoveGround(jammoveit) == false)
				{
					jammoveit = _Pos;
				}
				m_SendMovePos = vPos;

				AIManager.Inst().MSG_Move(m_Player.m_Mob, _Dir, _viewDir, _prevPos, jammoveit, _Movetype);
			}
		}
		else
		{
			// A new quantized target restarts the stuck timer before the move is passed on
			// unchanged.
			if ( vPos != m_SendMovePos )
			{
				m_SendMovePos = vPos;
				m_UpdateMoveTime = FN.ServerTick;
			}
		
			AIManager.Inst().MSG_Move(m_Player.m_Mob, _Dir, _viewDir, _prevPos, _Pos, _Movetype);
		}
	}
	
	/// <summary>
	/// Sends position and HP only when GD.m_ReportMob equals GD.m_MyMob, and at most once every 5
	/// seconds.
	/// </summary>
	void CheckUpdate()
	{
		if ( Time.time < m_UpdateTime )
			return;
			
		if ( GD.m_ReportMob == GD.m_MyMob )
		{
			Vector3 vpos	=  m_Player.GetTransFormLocalPos();
			
			// An unchanged report returns without moving the throttle, so the next change is sent
			// at once.
			if ( m_UpdatePos == vpos && m_UpdateHP == m_Player.m_HP )
				return;
	
			NetMSGManager.MSG_UpdateMobInfo( m_Player.m_Mob, m_Player.m_MonsterID, vpos, m_Player.m_HP, m_Player.m_BattlePoint );

			m_UpdatePos = vpos;
			m_UpdateHP	= m_Player.m_HP;
			
			m_UpdateTime = Time.time +5.0f;
		}
	}
	
	
	/// <summary>
	/// Clears the revive deadline, so GetAIState stops requesting a revive and SetDamage can handle
	/// the next death.
	/// </summary>
	public void OnRevive()
	{
		m_ReqReviveTime = 0;
	}
	
}
