/*
 * Monster definition row holding summon costs, targeting and movement ranges, combat stats, body
 * size figures, kill experience, and asset names for bullets, effects and sounds.
 */
using System;

public struct STRUCT_MONSTER
{
	public int Group;

	public int Level;

	public int Achievement;

	public string ID;

	public string NameID;

	public int CostMP;

	public int CostMat;

	public int Type;

	/// <summary>
	/// Attack style and target finding are typed enums, while Type, Move_Ai and Rarity stay plain
	/// numbers.
	/// </summary>
	public ATTACK_TYPE AttackType;

	public ATTACKFIEND_TYPE FindType;

	public float Sigth;

	public float Return_Range;

	public float Atk_Range;

	public int Atk_Air;

	public int Move_Ai;

	public float Move_Type;

	public float Move_Speed;

	public int HP;

	public int Rarity;

	public int OpenGrade;

	public int LifeTime;

	public int Attack;

	public int Defense;

	public float Dmg_Range;

	public int Atk_Cycle;

	public string Bullet;

	public string Effect_Blow;

	public string Summon_Sound;

	public float Stature;

	public float Bulletpos;

	public float Scale;

	public float Size;

	public float Height;

	public int Kill_EXP;

	public float BulletWait;

	public string Soundhit;

	public string Summon_sfx;

	public string soundDamage;
}
