/// <summary>
/// The object both players share over the network; it carries commands and scenario hashes to the
/// other player.
/// </summary>
public interface NetSync {
	void SendCommand(string command);
	void SendScenarioHash();
}
