/// <summary>
/// A game world (server) of the world list: its area code, name, address and status.
/// </summary>
public class worldInfo
{
	public string area_code;
	public string name;
	public string server_addr;
	public string default_addr;		// "1": the world chosen by default
	public int status1;				// WorldStatus1, 1: maintenance
	public int status2;				// WorldStatus2
}
