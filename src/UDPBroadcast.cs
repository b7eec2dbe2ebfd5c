using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using UnityEngine;

/// <summary>
/// LAN discovery: the host sends its IP as ASCII text on the broadcast port, and the client stores
/// the last address it received.
/// </summary>
public class UDPBroadcast
{
	public string ipReceived;					//store received ip
	
	UdpClient sender;
	UdpClient receiver;
	
	public UDPBroadcast (Net net_)
	{
		ipReceived = string.Empty;
		StopUDPClient ();
	}
	
	public void StartBroadcastingIP ()
	{
		// Sender and receiver both bind the broadcast port, so one process cannot run both at
		// once.
		sender = new UdpClient (Net.BROADCAST_PORT, AddressFamily.InterNetwork);
		// The address is the settings file's (IPAddress.Broadcast without one); a subnet's
		// broadcast address is sent to only with EnableBroadcast.
		string broadcast;
		sender.EnableBroadcast = true;
		IPEndPoint ep = new IPEndPoint (Game.CONFIG.TryGetValue (Game.CONFIG_LAN_BROADCAST, out broadcast) ? IPAddress.Parse (broadcast) : IPAddress.Broadcast, Net.BROADCAST_PORT);
		sender.Connect (ep);
	}
	
	/// <summary>
	/// Call repeatedly to broadcast IP
	/// </summary>
	public void BroadcastIP ()
	{
		string ip = Network.player.ipAddress.ToString ();
		if (ip != string.Empty) {
			// The byte count equals the character count because ASCII uses one byte per character.
			sender.Send (Encoding.ASCII.GetBytes (ip), ip.Length);
		}
			
	}
	
	public void StopUDPClient ()
	{
		if (sender != null) {
			try {
				sender.Close ();
			} catch (Exception e) {
				Debug.Log ("Could not close udp client: " + e.ToString ());
			}
			sender = null;
		}
		
		if (receiver != null) {
			// Cleared before Close, as Close ends the pending receive, whose callback must see null.
			UdpClient closing = receiver;
			receiver = null;
			try {
				closing.Close ();
			} catch (Exception e) {
				Debug.Log ("Could not close udp client: " + e.ToString ());
			}
		}
	}
	
	public void StartReceivingIP ()
	{
		ipReceived = string.Empty;

		try {
			// A receiver that already exists is kept, so calling this again does not bind the port
			// twice.
			if (receiver == null) {
				 receiver = new UdpClient (Net.BROADCAST_PORT);
				receiver.BeginReceive (new AsyncCallback (ReceiveData), null);
			}
			
		} catch (SocketException e) {
			Debug.Log (e.Message);
		}
	}
	
	/// <summary>
	/// Receive broadcasted message containing Master IP
	/// </summary>
	/// <param name="result"></param>
	private void ReceiveData (IAsyncResult result)
	{
		IPEndPoint RemoteIpEndPoint = new IPEndPoint (IPAddress.Any, Net.BROADCAST_PORT);
		
		Byte[] bytes;	//data received
		// After StopUDPClient the receiver is null or closed, so a late callback ends here.
		UdpClient client = receiver;
		if (client == null) {
			return;
		}
		try {
			bytes = client.EndReceive (result, ref RemoteIpEndPoint);
			// Each receive has to be started again, or no more packets arrive after this one.
			client.BeginReceive (new AsyncCallback (ReceiveData), null);	// keep receiving!!! very important to receive callbacks!!! must call this all the time
		} catch (ObjectDisposedException) {
			return;
		}
		ipReceived = Encoding.ASCII.GetString (bytes);
	}
	
	void OnDisable ()
	{
		StopUDPClient ();	
	}
}
