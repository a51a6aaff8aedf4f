using UnityEngine;

/// <summary>
/// The AI's counterpart of NetMSGManager. Every client runs the monster AI (AIProc) and applies
/// the AI states it receives (AIProc.MSG_AI, AIUserProc.MSG_AI), so each client makes the same AI
/// moves and attacks itself: the messages are built as a player's are, headed with the AI unit's
/// session, and go straight to GameManager.PacketProc instead of the network. AI damage comes from
/// FN.GetAIDamage, which gives every client the same value.
/// </summary>
public class AIManager : MonoBehaviour
{
	private static AIManager m_Instance = null;

	public static AIManager Inst()
	{
		if (m_Instance == null)
		{
			GameObject go = new GameObject("AIManager");
			m_Instance = go.AddComponent<AIManager>();
		}
		return m_Instance;
	}

	public void MSG_Move(ushort mob, byte dir, byte viewDir, Vector3 prevPos, Vector3 pos, short moveType)
	{
		MSG_Move ms = new MSG_Move();
		ms.MobSession = mob;
		ms.movetype = moveType;
		ms.Direction = dir;
		ms.ViewDirection = viewDir;
		ms.PrevPos = prevPos;
		ms.DestPos = pos;
		ApplyMessage<MSG_Move>(MESSAGETYPE._MSG_Move, mob, ms);
	}

	/// <summary>
	/// Callers pass 0 or 1 as dam; the damage is worked out here from the attacker's and the
	/// target's scores. A hit with no target found still reaches the handler, which ends the arrow
	/// (unitID) or plays the swing.
	/// </summary>
	public void MSG_Attack(ushort mob, ushort damRate, ushort unitID, ushort target, int dam, int attackWeapon, Vector3 pos, byte direction, Vector3 tarpos, float anglex, float angley)
	{
		if (GameManager.Inst() == null)
			return;

		ushort cri = 0;
		int damage = 0;
		Player attacker = GameManager.Inst().FindMob(mob);
		Player victim = GameManager.Inst().FindMob(target);
		if (attacker != null && victim != null)
		{
			damage = FN.GetAIDamage(attacker.m_ScoreCritical, attacker.m_ScoreAtk, victim.m_ScoreDefense, ref cri);
		}

		// The same reduction as NetMSGManager.MSG_Attack: a DamRate of 1-100 takes that percentage off.
		if (damRate > 0 && damRate <= 100)
		{
			damage -= damage * damRate / 100;
		}

		MSG_Attack ms = new MSG_Attack();
		ms.MobSession = mob;
		ms.DamRate = damRate;
		ms.UnitID = unitID;
		ms.Target = target;
		ms.Damage = (ushort)damage;
		ms.Cri = cri;
		ms.Pos = pos;
		ms.Direction = direction;
		ms.TarPos = tarpos;
		ms.AngleX = anglex;
		ms.AngleY = angley;
		ms.AttackWeapon = attackWeapon;
		ApplyMessage<MSG_Attack>(MESSAGETYPE._MSG_Attack, mob, ms);
	}

	public void MSG_AttackList(ushort mob, ushort unitID, Player[] target, int attackWeapon, Vector3 pos, byte direction)
	{
		if (GameManager.Inst() == null)
			return;

		// As in NetMSGManager.MSG_AttackList, nothing happens without the attacker, whose scores
		// give the damage.
		Player attacker = GameManager.Inst().FindMob(mob);
		if (attacker == null)
			return;

		MSG_AttackList ms = new MSG_AttackList();
		FN.NewStruct<MSG_AttackList>(ref ms);
		ms.MobSession = mob;
		ms.UnitID = unitID;
		ms.Pos = pos;
		ms.AttackWeapon = attackWeapon;
		for (int i = 0; i < ms.Target.Length && i < target.Length; ++i)
		{
			if (target[i] == null)
				continue;

			ms.Target[i] = target[i].m_Mob;
			ms.Dam[i] = FN.GetAIDamage(attacker.m_ScoreCritical, attacker.m_ScoreAtk, target[i].m_ScoreDefense, ref ms.Cri[i]);
		}
		ApplyMessage<MSG_AttackList>(MESSAGETYPE._MSG_AttackList, mob, ms);
	}

	public void MSG_AttackCastUnit(ushort mob, ushort unitID, Vector3 pos, Vector3 tarpos, ushort targetMob, float anglex, float angley)
	{
		MSG_AttackCastUnit ms = new MSG_AttackCastUnit();
		ms.MobSession = mob;
		ms.UnitID = unitID;
		ms.Pos = pos;
		ms.TarPos = tarpos;
		ms.AngleX = anglex;
		ms.AngleY = angley;
		ms.TargetMob = targetMob;
		ApplyMessage<MSG_AttackCastUnit>(MESSAGETYPE._MSG_AttackCastUnit, mob, ms);
	}

	public void MSG_ActionCast(ushort mob, GameManager.ACTIONTYPE actionType, Vector3 pos, float dirX, float dirY)
	{
		MSG_ActionCast ms = new MSG_ActionCast();
		ms.MobSession = mob;
		ms.ActionType = (short)actionType;
		ms.AngleX = dirX;
		ms.AngleY = dirY;
		ms.Pos = pos;
		ApplyMessage<MSG_ActionCast>(MESSAGETYPE._MSG_ActionCast, mob, ms);
	}

	/// <summary>
	/// swapType 1 takes out the ranged weapon, 0 the melee one. The receiving handler
	/// (Player.UpdateUserInfo) shows the ranged weapon when the weapon slot holds a ranged item, so
	/// for swapType 1 the two weapon slots of the bot's equipment are sent exchanged.
	/// </summary>
	public void MSG_SwapWeapon(ushort mob, short swapType, Player player)
	{
		if (player == null || player.EquipItem == null)
			return;

		MSG_SwapWeapon ms = new MSG_SwapWeapon();
		FN.NewStruct<MSG_SwapWeapon>(ref ms);
		ms.SwapType = swapType;
		ms.UserInfo.Equip = new STRUCT_CARD[player.EquipItem.Length];
		for (int i = 0; i < player.EquipItem.Length; ++i)
		{
			ms.UserInfo.Equip[i] = player.EquipItem[i];
		}
		if (swapType == 1)
		{
			ms.UserInfo.Equip[(int)Player.EQUIP.eWeapone] = player.EquipItem[(int)Player.EQUIP.eSubWeapone];
			ms.UserInfo.Equip[(int)Player.EQUIP.eSubWeapone] = player.EquipItem[(int)Player.EQUIP.eWeapone];
		}
		ms.UserInfo.BattleExp = player.m_BattleExp;
		ms.UserInfo.BattleLevel = (byte)player.m_BattleLevel;
		ApplyMessage<MSG_SwapWeapon>(MESSAGETYPE._MSG_SwapWeapon, mob, ms);
	}

	/// <summary>
	/// Hands the message to the game's packet handler as if it came in, headed with the AI unit's
	/// session and the current server tick (so the handler's clock sync leaves the clock alone).
	/// </summary>
	void ApplyMessage<T>(MESSAGETYPE type, ushort mob, T ms)
	{
		if (GameManager.Inst() == null)
			return;

		PacketStruct<T> ps = new PacketStruct<T>((short)type, mob, (uint)FN.ServerTick, ms);
		GameManager.Inst().PacketProc(ps.ToSend(), false);
	}
}
