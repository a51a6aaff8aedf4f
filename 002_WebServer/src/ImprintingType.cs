/// <summary>
/// MSG_Imprint.ImprintPoint: 0 cancels, 1 starts, 8 completes (GameManager._MSG_Imprint).
/// </summary>
public enum ImprintingType
{
	ERROR = 0,
	START = 1,
	END = 8,
}
