/// <summary>
/// The printed values of a single-man counter (leader) of a nationality, as the national
/// capabilities chart gives them.
/// </summary>
public class SMCCapability {
	public int morale;
	public int brokenMorale;
	public int leadershipDRM;
}
