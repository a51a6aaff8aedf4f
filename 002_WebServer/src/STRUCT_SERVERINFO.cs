/// <summary>
/// Server address pair: a DNS name string and an IP string.
/// </summary>
public struct STRUCT_SERVERINFO
{
	public string dns;

	public string ip;
}
