/*
 * Photon side of the match handshake and of command relay between the two players. When the
 * networked object appears, the host starts its match on hold. It then sends the seed, scenario
 * hash, the other player's role and the match details. The other player applies these, starts the
 * same match and answers with a ready signal that lifts the host's hold. Commands and scenario
 * hashes are passed on as strings to ww2t.
 */
using UnityEngine;
using System;

public class PhotonNetSync : Photon.PunBehaviour, NetSync
{
	Game game;
	
	private PhotonView   myNetworkView;
	
	public override void OnPhotonInstantiate (PhotonMessageInfo info)
	{
		// Every Send method uses this cached view, so this must run before any of them.
		myNetworkView = GetComponent< PhotonView> ();
		game = GameObject.Find ("/Game(Clone)").GetComponent<Game> ();
		game.net.SetNetSync (this);
		
		
		if (game.net.isHost) {
			game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = true;
			game.ww2t.scenarioPlayer.StartMatch (game.ww2t.scenarioPlayer.fromAutosaveChoice);
			// Example: if the host chose SCENARIO_ATTACKER, the other player is sent
			// SCENARIO_DEFENDER; any other host choice sends SCENARIO_ATTACKER.
			string playerType = Scenario.SCENARIO_ATTACKER;			// this is other player
			if (game.ww2t.scenarioPlayer.attackerOrDefenderChoice == Scenario.SCENARIO_ATTACKER) {
				playerType = Scenario.SCENARIO_DEFENDER;
			}

			if (game.ww2t.match != null)
				SendStartGamePlay (playerType, game.ww2t.match.name, game.ww2t.match.scenarioName, game.ww2t.scenarioPlayer.fromAutosaveChoice);

		}

	}
	
	public void SendStartGamePlay (string playerType, string matchName, string scenarioFilename, bool fromAutosave)
	{
		// Random.seed and the scenario MD5 go along so the receiver passes the same values into
		// its StartMatch.
		myNetworkView.RPC ("ReceiveStartGamePlay", PhotonTargets.Others, new object[]{ UnityEngine.Random.seed, game.ww2t.scenarioPlayer.scenarioMD5, playerType, matchName, scenarioFilename, fromAutosave });
	}
	
	[PunRPC]
	public void ReceiveStartGamePlay (int randomSeed, string scenarioMD5, string playerType, string matchName, string scenarioFilename, bool fromAutosave)
	{
		// The receiver is never put on hold; its ready reply is what clears the host's hold.
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = false;
		game.ww2t.scenarioPlayer.fromAutosaveChoice = fromAutosave;
		game.ww2t.scenarioPlayer.matchFileNameChoice = matchName;
		game.ww2t.scenarioPlayer.scenarioFileNameChoice = scenarioFilename;
		game.ww2t.scenarioPlayer.attackerOrDefenderChoice = playerType;
		
		game.net.isConnected = true;
		game.ww2t.scenarioPlayer.StartMatch (randomSeed, scenarioMD5, fromAutosave);
		
		// Send ready signal to other player
		if (game.ww2t.match != null) {
			game.vM.Log ("Both players ready to play");
			SendOtherPlayerIsReady ();
		}
	}
	
	public void SendCommand (string command)
	{
		myNetworkView.RPC ("ReceiveCommand", PhotonTargets.Others, new object[]{ command });
	}
	
	[PunRPC]
	public void ReceiveCommand (string command)
	{
		game.ww2t.ParseNetworkCommandString (command);

	}
	
	public void SendScenarioHash ()
	{
		myNetworkView.RPC ("ReceiveScenarioHash", PhotonTargets.Others, new object[]{ game.ww2t.scenarioPlayer.scenarioMD5 });
	}
	
	[PunRPC]
	public void ReceiveScenarioHash (string scenarioMD5)
	{
		game.ww2t.scenarioPlayer.VerifyScenarioHash (scenarioMD5);
	}
	
	public void SendOtherPlayerIsReady ()
	{
		myNetworkView.RPC ("ReceiveOtherPlayerIsReady", PhotonTargets.Others);
	}
	
	[PunRPC]
	public void ReceiveOtherPlayerIsReady ()
	{
		game.net.isConnected = true;
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = false;
		game.ww2t.scenarioPlayer.GetCurrentPhase ().Refresh ();
		game.vM.Log ("Both players ready to play");
	}
}
