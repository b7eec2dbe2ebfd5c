/// <summary>
/// Match record with scenario, status, rating flag, player names and save references.
/// </summary>
public class JSONMatch
{
	public int    id;
	public string scenario;
	public int    status;
	public string dateCreated;
	public int    isRated;
	public string guestUserName;
	public string hostUserName;
	public string lastAutoSave;
	public string lastSave;
}
