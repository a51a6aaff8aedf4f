using System;
using System.Runtime.InteropServices;

/// <summary>
/// A user name as zero-padded UTF-8; FN.CopyStringByteData keeps the text within 22 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct STRUCT_MOBNAME
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
	public byte[] name;
}
