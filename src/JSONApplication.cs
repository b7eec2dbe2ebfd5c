/// <summary>
/// Application to a match, with its status, applicant and scenario.
/// </summary>
public class JSONApplication
{
	public int    id;
	public int    match;
	public int    status;
	public string dateCreated;
	public int    userID;
	public string userName;
	public string scenarioName;
}
