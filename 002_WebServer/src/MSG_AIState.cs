using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_AIState (2083): 28 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_AIState
{
	public Session head;

	public STRUCT_AISTATE AiState;
}
