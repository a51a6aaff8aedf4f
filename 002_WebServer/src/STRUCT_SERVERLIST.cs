/// <summary>
/// Same dns-and-address pair as STRUCT_SERVERINFO, with the address field named serverip.
/// </summary>
public struct STRUCT_SERVERLIST
{
	public string dns;

	public string serverip;
}
