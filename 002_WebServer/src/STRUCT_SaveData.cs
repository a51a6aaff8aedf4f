/*
 * Serializable local settings: two user ids and background-music and sound toggles.
 */
using System;

[Serializable]
public struct STRUCT_SaveData
{
	public int UserID;

	public int UserUID;

	public bool OnBGM;

	public bool OnSound;
}
