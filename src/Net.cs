/*
 * Connects two players in one of two ways: on a LAN through Unity's legacy Network with UDP
 * address broadcasting, or through a Photon room named by an id. On a LAN the host calls
 * StartServer and StartBroadcastingIP and the client calls StartReceivingIP. Update then hands the
 * announced address to StartClient along with the stored password. With Photon, CreatePhotonRoom
 * or JoinPhotonRoom stores the room and role, and OnConnectedToMaster joins it. When the second
 * player arrives, a NetSync object is instantiated, registers itself through SetNetSync and shares
 * isHost and isConnected. Initialize must run first, because it creates the broadcaster.
 */
using UnityEngine;
using System.Net.Sockets;

public class Net : Photon.PunBehaviour
{

	/// <summary>
	/// Applied as Network.sendRate in StartServer.
	/// </summary>
	private static int SEND_RATE = 2;
	public static int BROADCAST_PORT = 11111;
	public static int GAME_PORT = 22222;	// Change if necessary to run multiple server instances
	
	
	public GameObject unityNetSyncPrefab;
	public GameObject photonNetSyncPrefab;
	

	private Game game;
	private UDPBroadcast udpBroadcast;
	public NetSync netSync;
	private bool isInitialized;
	public bool isConnected;
	/// <summary>
	/// Set by StartReceivingIP and used by StartClient. It must equal the incomingPassword the host
	/// set in StartServer.
	/// </summary>
	private string password;
	/// <summary>
	/// Stored because the join happens later, in OnConnectedToMaster.
	/// </summary>
	private string photonRoomID;
	public bool isHost;
	public static bool DONT_SEND_OVER_NETWORK = false;

	
	void Awake ()
	{
		isInitialized = false;
	}
	
	public void Initialize (Game game_)
	{
		game = game_;
		
		PhotonNetwork.autoJoinLobby = false;	// rooms are joined by ID, no need to join a lobby to get the list of rooms.
		
		udpBroadcast = new UDPBroadcast (this);
		
		isInitialized = true;
	}

	public void SetNetSync (NetSync netSync_)
	{
		netSync = netSync_;
	}

	/// <summary>
	/// UDPBroadcast's asynchronous receive callback writes ipReceived. Update reads it in the frame
	/// loop and clears it before connecting, so each announcement leads to exactly one StartClient.
	/// </summary>
	void Update ()
	{
		if (isInitialized && udpBroadcast.ipReceived != string.Empty) {
			string ip = udpBroadcast.ipReceived;
			udpBroadcast.ipReceived = string.Empty;
			StartClient (ip);
		}
	}

	public void CreatePhotonRoom (string roomID)
	{
		photonRoomID = roomID;
		isHost = true;
		PhotonNetwork.ConnectUsingSettings ("v0.1.58a");
	}

	public void JoinPhotonRoom (string roomID)
	{
		photonRoomID = roomID;
		isHost = false;
		PhotonNetwork.ConnectUsingSettings ("v0.1.58a");
	}
	
	/// <summary>
	/// Runs after ConnectUsingSettings reaches the master server. JoinOrCreateRoom lets the first
	/// player create the room and the second join it, with at most two players.
	/// </summary>
	public override void OnConnectedToMaster ()
	{
		RoomOptions roomOptions = new RoomOptions ();
		roomOptions.maxPlayers = 2;
		roomOptions.isVisible = false;	//NO! do not list this room, people will join with roomID (webservice match id) from our end hardcoded
		roomOptions.isOpen = true;
		if (isHost) {
			PhotonNetwork.JoinOrCreateRoom (photonRoomID, roomOptions, null);
		} else {
			PhotonNetwork.JoinOrCreateRoom (photonRoomID, roomOptions, null);
		}
	}
	
	public override void OnCreatedRoom ()
	{
	}

	public override void OnJoinedRoom ()
	{
		game.vM.Log ("Joined room, waiting for other player to connect ...");
	}

	/// <summary>
	/// Raised for the player already in the room when the other joins. The scene object is
	/// instantiated for everyone in the room, and its OnPhotonInstantiate starts the match
	/// handshake.
	/// </summary>
	public override void OnPhotonPlayerConnected (PhotonPlayer player)
	{
		game.vM.Log ("Other player connected, setting up scenario ...");
		//set up scenario
		PhotonNetwork.InstantiateSceneObject ("PhotonNetSync", Vector3.zero, Quaternion.identity, 0, new object[1]);
	}
		
	/// <summary>
	/// Host side of the LAN path: opens the broadcast socket, then sends the address once a second,
	/// starting after one second.
	/// </summary>
	public void StartBroadcastingIP ()
	{
		isHost = true;
		udpBroadcast.StartBroadcastingIP ();
		InvokeRepeating ("BroadcastIP", 1, 1);
	}
	
	private void BroadcastIP ()
	{
		game.vM.Log ("Waiting for other player to join ...");
		udpBroadcast.BroadcastIP ();
	}
		
	public void StartReceivingIP (string password_)
	{
		password = password_;
		udpBroadcast.StartReceivingIP ();
		isConnected = false;
		game.vM.Log ("Waiting for master to start game...");
	}

	/// <summary>
	/// Allows one incoming connection on GAME_PORT with NAT punchthrough off. Returns false and
	/// logs the error if the server fails to start.
	/// </summary>
	public bool StartServer (string password)
	{
		bool success = true;
		Network.sendRate = SEND_RATE;
		Network.incomingPassword = password;
		NetworkConnectionError error = Network.InitializeServer (1, GAME_PORT, false);
		if (error == NetworkConnectionError.NoError) {
			game.vM.Log ("Master started");
		} else {
			success = false;
			game.vM.Log ("Error starting Master: " + error);
		}
		return success;
	}
	
	/// <summary>
	/// Tears down whichever transport is active and destroys the NetSync object, so the next
	/// session builds a fresh one. It then closes the UDP sockets.
	/// </summary>
	public void StopNetwork ()
	{
		if (Network.connections.Length > 0 || Network.isServer) {
			Network.Disconnect ();
		}
		
		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect ();
			
			if (netSync != null) {
				GameObject netsyncGO = ((Photon.PunBehaviour)netSync).gameObject;
				if (netsyncGO != null)
					Destroy (netsyncGO);
			}
		} else {
			if (netSync != null) {
				GameObject netsyncGO = ((MonoBehaviour)netSync).gameObject;
				if (netsyncGO != null)
					Destroy (netsyncGO);
			}
		}
		udpBroadcast.StopUDPClient ();
		// Only the host scheduled BroadcastIP.
		if (isHost) {
			CancelInvoke ("BroadcastIP");
		}
		game.vM.Log ("Network stopped");
	}
	
	/// <summary>
	/// Only immediate errors show here; a later failure arrives in OnFailedToConnect and success in
	/// OnConnectedToServer.
	/// </summary>
	public void StartClient (string ip)
	{
		NetworkConnectionError error = Network.Connect (ip, GAME_PORT, password);
		if (error == NetworkConnectionError.NoError) {
			game.vM.Log ("Connecting to Master...");
		} else {
			game.vM.Log ("Error connecting to Master: " + error);
		}
		
	}
	
	#region Server Functions
	
	private void OnServerInitialized ()
	{
		game.vM.Log ("Master initialized");
	}
	
	/// <summary>
	/// The client has joined, so broadcasting stops and unityNetSyncPrefab is instantiated on both
	/// sides to start the handshake.
	/// </summary>
	private void OnPlayerConnected (NetworkPlayer player)
	{
		CancelInvoke ("BroadcastIP");
		udpBroadcast.StopUDPClient ();
		game.vM.Log ("Other player connected, setting up scenario ...");
		Network.Instantiate (unityNetSyncPrefab, Vector3.zero, Quaternion.identity, 0);
	}
	
	private void OnConnectedToServer ()
	{
		udpBroadcast.StopUDPClient ();
		game.vM.Log ("Connected to Master");
	}
	
	private void OnFailedToConnect ()
	{
		game.vM.Log ("Failed to connect to Master");
	}
	
	/// <summary>
	/// Refreshing the phase lets it react to isConnected being false. RemoveRPCs and
	/// DestroyPlayerObjects then clear the departed player's buffered calls and objects.
	/// </summary>
	private void OnPlayerDisconnected (NetworkPlayer player)
	{
		game.vM.Log ("Client with IP " + player.ipAddress + " disconnected");
		isConnected = false;
		Phase currentPhase = game.ww2t.scenarioPlayer.GetCurrentPhase ();
		if (currentPhase != null) {
			currentPhase.Refresh ();
		}
		
		Network.RemoveRPCs (player);
		Network.DestroyPlayerObjects (player);
	}
	
	private void OnDisconnectedFromServer (NetworkDisconnection nD)
	{
		game.vM.Log ("Disconnected from Master");
		isConnected = false;
		Phase currentPhase = game.ww2t.scenarioPlayer.GetCurrentPhase ();
		if (currentPhase != null) {
			currentPhase.Refresh ();
		}
	}
	
	public override void OnPhotonPlayerDisconnected (PhotonPlayer player)
	{
		game.vM.Log ("Lost network connection to other player, please restart and reconnect");
		isConnected = false;
		
		Phase currentPhase = game.ww2t.scenarioPlayer.GetCurrentPhase ();
		if (currentPhase != null) {
			currentPhase.Refresh ();
		}
	}
	#endregion
	
}
