/*
 * Builds outgoing binary messages: callers append numbers and strings to a byte list, and reading
 * Data puts a 12-byte header in front (length, header constant, type, connection ID, four zero
 * bytes). BitConverter writes in the machine's byte order. StringFromBytes reads one
 * zero-terminated UTF-8 string back out of a buffer.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;

public class Packet
{
 	protected ArrayList alBuffer;
	public const short HEADER_VALUE = -23236; 

	public short nType;
	public short nConnID;
	public int nTick;

	private Packet()
	{
		alBuffer = new ArrayList(3);
	}

	public Packet(short nType, short nConnID, int nTick) : this()
	{
		this.nType = nType;
		this.nConnID = nConnID;
		this.nTick = nTick;
	}

	public short Length
	{
		// Adds the 12 header bytes that ToSend puts in front, so a 5-byte body reports 17.
		get {return (short)(alBuffer.Count + 12); }
	}

	//Data.
	public byte[] Data
	{
		get {return ToSend(); }
	}

	#region InsertData
	public void InsertBYTE(byte BYTE)
	{
		alBuffer.Add(BYTE);
	}

	public void InsertBYTEArray(byte[] BYTEList)
	{
		foreach(byte BYTE in BYTEList)
		{
			InsertBYTE(BYTE);
		}
	}

	public void InsertDWORD(int DWORD)
	{
		InsertBYTEArray(BitConverter.GetBytes(DWORD));
	}

	public void InsertWORD(short WORD)
	{
		InsertBYTEArray(BitConverter.GetBytes(WORD));
	}

	public void InsertNTStringASCII(string str)
	{
		InsertBYTEArray(Encoding.ASCII.GetBytes(str));
		// Adds a terminator only when the text didn't already end in a zero byte, so "ab" becomes
		// 61 62 00.
		if(str.Length == 0 || (byte)alBuffer[alBuffer.Count - 1]!=0)
		{
			InsertBYTE(0);
		}
	}

	public bool InsertNTStringASCII(string str, int nLength)
	{
		int length = Encoding.ASCII.GetByteCount(str);
		// Text that leaves no room for its terminator is rejected and nothing is written;
		// otherwise zeros pad it to exactly nLength, so "ab" with 5 gives 61 62 00 00 00.
		if(length >= nLength) return false;

		InsertBYTEArray(Encoding.ASCII.GetBytes(str));
		if(length == 0 || (byte)alBuffer[alBuffer.Count - 1]!=0)
		{
			InsertBYTE(0);
			length++;
		}

		for(int i=length; i<nLength; i++)
		{
			InsertBYTE(0);
		}
		return true;
	}

	public void InsertNTString(string str)
	{
		InsertBYTEArray(Encoding.UTF8.GetBytes(str));
		if(str.Length == 0 || (byte)alBuffer[alBuffer.Count - 1]!=0)
		{
			InsertBYTE(0);
		}
	}

	public void InsertNonNTString(string str)
	{
		char[] chars = new char[str.Length];
		int i1, i2;
		
		// Reverses the characters before encoding and adds no terminator, so "abc" is written as
		// "cba".
		for(i1 = str.Length - 1, i2 = 0; i1 >= 0 && i2 < str.Length; i1--, i2++)
		{
			chars[i2] = str[i1];
		}
		
		InsertBYTEArray(Encoding.UTF8.GetBytes(chars));
	}
	#endregion

	private byte[] ToSend() //ArrayList -> byte[]
	{
		ArrayList addBuf = new ArrayList(alBuffer);

		short len = Length;
		addBuf.InsertRange(0, BitConverter.GetBytes(len));

		len = HEADER_VALUE;
		addBuf.InsertRange(2, BitConverter.GetBytes(len));

		len = nType;
		addBuf.InsertRange(4, BitConverter.GetBytes(len));

		len = nConnID;
		addBuf.InsertRange(6, BitConverter.GetBytes(len));

		int i = 0;
		addBuf.InsertRange(8, BitConverter.GetBytes(i));

		byte[] toSend = new byte[addBuf.Count];
		addBuf.CopyTo(0, toSend, 0, addBuf.Count);

		return toSend;
	}

	public void Clear()
	{
		alBuffer.Clear();
	}

	public static string StringFromBytes(byte[] arr, int offset, int count, ref int len) //arr->string
	{
		byte[] block = new byte[count];
		len = 0;
		// len ends as the bytes consumed including the terminator: h i 00 with count 5 gives "hi"
		// and len 3. With no zero in range, len equals count and the last byte is zeroed.
		while ( len < count )
		{
			block[len] = arr[offset+len];
			if(0 == block[len])
			{
				len++;
				return Encoding.UTF8.GetString(block, 0, len - 1);
			}
			len++;
		}

		if(block[len-1] != 0) block[len-1] = 0;

		return Encoding.UTF8.GetString(block);
	}
}
