/// <summary>
/// Base stat block: HP and MP caps and charge, attack, defence, speed, agility, critical, pick and
/// gold.
/// </summary>
public struct STRUCT_BASESCORE
{
	public int MAXHP;

	public int CHARGEHP;

	public int MAXMP;

	public float CHARGEMP;

	public int ATTACK;

	public int DEFENCE;

	public float SPEED;

	public float AGILE;

	public float CRITICAL;

	public int PICK;

	public int BASEGOLD;
}
