using System;
using System.Runtime.InteropServices;

/// <summary>
/// _MSG_AccountClose (269), server to client, header only (12 bytes).
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct MSG_AccountClose
{
	public Session head;
}
