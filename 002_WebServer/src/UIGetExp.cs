using UnityEngine;

/// <summary>
/// Exp gained by my unit, shown on the HUD as UIDamage shows damage taken.
/// </summary>
public class UIGetExp : UIDamage
{
	public void AddExp(int exp)
	{
		Play(string.Format("+{0}", exp));
	}
}
