/// <summary>
/// Joinable match entry with room id, match id, scenario, saves and host role.
/// </summary>
public class JSONOpenJoinMatch
{
	public string roomID;
	public string id;
	public string scenario;
	public string lastSave;
	public string lastAutoSave;
	public string hostRole;
}
