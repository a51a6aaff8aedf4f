/// <summary>
/// ID is a string, and towerhp is the only float.
/// </summary>
public struct STRUCT_USERGRADE
{
	public string ID;

	public int DemotePoint;

	public int RaisePoint;

	public int RewardPoint;

	public int Admission;

	public float towerhp;

	public int ADCoin;
}
