/*
 * Serializable tile definition: name, object data, a two-dimensional texture name grid, integer
 * tile properties and a sound name.
 */
using System;

[Serializable]
public struct STRUCT_TILEDATA
{
	public string strName;

	public string ObjData;

	public string[,] Texture;

	public int nSubObjNo;

	public int nHP;

	public int nChunk;

	public int nCorner;

	public int nMove;

	public int nType;

	public int nEf_Code;

	public int nEf_Value;

	public string sound;
}
