/// <summary>
/// Named only by the MapInfo alias in GameManager.cs; no member of it is used.
/// </summary>
public struct STRUCT_BASEMAPDATA
{
}
