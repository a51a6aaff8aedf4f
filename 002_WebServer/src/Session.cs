using System;
using System.Runtime.InteropServices;

/// <summary>
/// The 12-byte header at the start of every packet, little-endian. ID (offset 6) is the
/// session the packet is about; PacketStruct writes its own header over these bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct Session
{
	public short Length;

	public short Check;

	public short Type;

	public ushort ID;

	public uint Tick;
}
