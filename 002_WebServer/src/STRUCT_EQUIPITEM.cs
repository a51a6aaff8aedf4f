/// <summary>
/// Equipment item definition: identity and slot, attack figures, effect and sound asset names, and
/// stat bonuses; most bonuses are floats but AddAtk is an int, and ItemSlot is a typed enum while
/// ItemType and Rarity stay raw ints.
/// </summary>
public struct STRUCT_EQUIPITEM
{
	public string ID;

	public int Group;

	public int Level;

	public int ItemType;

	public int AnimationType;

	public float Attack;

	public float AtkRange;

	public float DmgRange;

	public string Bullet;

	public string Effect_After;

	public string Effect_Blow;

	public float AddMaxHP;

	public float AddChargeHP;

	public float AddMaxMP;

	public float AddChargeMP;

	public int AddAtk;

	public float AddDefense;

	public float AddSpeed;

	public float AddAgile;

	public float AddCritical;

	public int Rarity;

	public int OpenGrade;

	public int HideOffset;

	public string AimSound;

	public string AttackSound;

	public string HitSound;

	public EQUIP_ITEM_TYPE ItemSlot;
}
