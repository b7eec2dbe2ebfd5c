/*
 * Runs the same handshake and command relay as PhotonNetSync, but over Unity's legacy NetworkView
 * RPCs for LAN play. Network.isServer picks the host, and the receiver also records LAN as the
 * multiplayer type. The host sends the match's scenarioFileName.
 */
using UnityEngine;
using System;

public class UnityNetSync : MonoBehaviour, NetSync
{
	Game game;
	
	private void OnNetworkInstantiate (NetworkMessageInfo info)
	{
		// Registers with Net so that StopNetwork can later destroy this object.
		game = GameObject.Find ("/Game(Clone)").GetComponent<Game> ();
		game.net.SetNetSync (this);
		// The server starts first and stays on hold until ReceiveOtherPlayerIsReady arrives from
		// the client.
		if (Network.isServer) {
			game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = true;
			game.ww2t.scenarioPlayer.StartMatch (game.ww2t.scenarioPlayer.fromAutosaveChoice);
			string playerType = Scenario.SCENARIO_ATTACKER;			// this is other player
			// Example: if the server chose SCENARIO_ATTACKER, the client gets SCENARIO_DEFENDER;
			// otherwise it gets SCENARIO_ATTACKER.
			if (game.ww2t.scenarioPlayer.attackerOrDefenderChoice == Scenario.SCENARIO_ATTACKER) {
				playerType = Scenario.SCENARIO_DEFENDER;
			}
			
			
			SendStartGamePlay (playerType, game.ww2t.match.name, game.ww2t.match.scenarioFileName, game.ww2t.scenarioPlayer.fromAutosaveChoice);
		}
	}
	
	
	public void SendStartGamePlay (string playerType, string matchName, string scenarioFilename, bool fromAutosave)
	{
		// The NetworkView is looked up on each send. Random.seed goes along so both sides start
		// the match with the same seed.
		GetComponent< NetworkView> ().RPC ("ReceiveStartGamePlay", RPCMode.Others, new object[]{ UnityEngine.Random.seed, game.ww2t.scenarioPlayer.scenarioMD5, playerType, matchName, scenarioFilename, fromAutosave });
	}
	
	[RPC]
	public void ReceiveStartGamePlay (int randomSeed, string scenarioMD5, string playerType, string matchName, string scenarioFilename, bool fromAutosave)
	{
		// Marks this side's match as LAN play before StartMatch uses the stored choices.
		game.ww2t.scenarioPlayer.multiPlayerChoice = Scenario.MULTIPLAYER_TYPE_LAN;
		game.ww2t.scenarioPlayer.fromAutosaveChoice = fromAutosave;
		game.ww2t.scenarioPlayer.matchFileNameChoice = matchName;
		game.ww2t.scenarioPlayer.scenarioFileNameChoice = scenarioFilename;
		game.ww2t.scenarioPlayer.attackerOrDefenderChoice = playerType;
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = false;
		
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
		GetComponent< NetworkView> ().RPC ("ReceiveCommand", RPCMode.Others, new object[]{ command });
	}
	
	[RPC]
	public void ReceiveCommand (string command)
	{
		game.ww2t.ParseNetworkCommandString (command);
	}
	
	public void SendScenarioHash ()
	{
		GetComponent< NetworkView> ().RPC ("ReceiveScenarioHash", RPCMode.Others, new object[]{ game.ww2t.scenarioPlayer.scenarioMD5 });
	}
	
	[RPC]
	public void ReceiveScenarioHash (string scenarioMD5)
	{
		game.ww2t.scenarioPlayer.VerifyScenarioHash (scenarioMD5);
	}
	
	public void SendOtherPlayerIsReady ()
	{
		GetComponent< NetworkView> ().RPC ("ReceiveOtherPlayerIsReady", RPCMode.Others);
	}
	
	[RPC]
	public void ReceiveOtherPlayerIsReady ()
	{
		game.net.isConnected = true;
		game.ww2t.scenarioPlayer.onHoldTillOtherPlayerIsReady = false;
		// Runs on the host: marks the link as up, lifts the hold and refreshes the phase so play
		// can go on.
		game.ww2t.scenarioPlayer.GetCurrentPhase ().Refresh ();
		game.vM.Log ("Both players ready to play");
	}
}
