// Stand-in for the Photon room server that stubs/Photon connects to: TCP on the address the settings
// file names (key photonserver), one tab-separated line a message. A client says "connect VERSION"
// (answered "master") and "join ROOM MAXPLAYERS" (answered "created", "joined" or "full"; the players
// already in the room are told "playerconnected"); rooms are by game version and name. Every other
// line is passed to the other players of the room, and a player who leaves is reported to them as
// "playerdisconnected".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class PhotonServer {
	private readonly TcpListener listener;
	private readonly Dictionary<string, List<StreamWriter>> rooms = new Dictionary<string, List<StreamWriter>>();
	private readonly List<TcpClient> clients = new List<TcpClient>();

	/// <summary>
	/// Serves on the address of the settings file given (default data/settings.cfg) until killed.
	/// </summary>
	public static void Main(string[] args) {
		string address = null;
		foreach (string line in File.ReadAllLines(args.Length > 0 ? args[0] : "data/settings.cfg")) {
			string[] pair = line.Split('=', 2);
			address = pair.Length == 2 && pair[0].Trim() == "photonserver" ? pair[1].Trim() : address;
		}
		PhotonServer server = new PhotonServer(address);
		Console.WriteLine("Photon room server on " + address);
		server.Run();
	}

	public PhotonServer(string address) {
		listener = new TcpListener(IPEndPoint.Parse(address));
		listener.Start();
	}

	/// <summary>
	/// Takes players, each on a thread of its own, until Stop.
	/// </summary>
	public void Run() {
		try {
			while (true) {
				TcpClient client = listener.AcceptTcpClient();
				lock (rooms) {
					clients.Add(client);
				}
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}
		catch (SocketException) {
		}
	}

	public void Stop() {
		listener.Stop();
		lock (rooms) {
			foreach (TcpClient client in clients) {
				client.Close();
			}
		}
	}

	private void Serve(TcpClient client) {
		StreamReader reader = new StreamReader(client.GetStream());
		StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
		string version = null, room = null, line;
		try {
			while ((line = reader.ReadLine()) != null) {
				string[] words = line.Split('\t');
				lock (rooms) {
					if (words[0] == "connect") {
						version = words[1];
						writer.WriteLine("master");
					}
					else if (words[0] == "join") {
						room = Join(version + "\t" + words[1], int.Parse(words[2]), writer);
					}
					else if (room != null) {
						foreach (StreamWriter other in rooms[room]) {
							if (other != writer) {
								other.WriteLine(line);
							}
						}
					}
				}
			}
		}
		catch (IOException) {
		}
		catch (ObjectDisposedException) {
		}
		lock (rooms) {
			clients.Remove(client);
			if (room != null) {
				rooms[room].Remove(writer);
				foreach (StreamWriter other in rooms[room]) {
					other.WriteLine("playerdisconnected");
				}
				if (rooms[room].Count == 0) {
					rooms.Remove(room);
				}
			}
		}
		client.Close();
	}

	/// <summary>
	/// Puts the player in the room, made when new; null when the room is full.
	/// </summary>
	private string Join(string room, int maxPlayers, StreamWriter writer) {
		List<StreamWriter> players;
		if (!rooms.TryGetValue(room, out players)) {
			rooms[room] = new List<StreamWriter> { writer };
			writer.WriteLine("created");
			Console.WriteLine("Room " + room.Replace('\t', ' ') + " created");
			return room;
		}
		if (players.Count >= maxPlayers) {
			writer.WriteLine("full");
			return null;
		}
		writer.WriteLine("joined");
		foreach (StreamWriter other in players) {
			other.WriteLine("playerconnected");
		}
		players.Add(writer);
		Console.WriteLine("Room " + room.Replace('\t', ' ') + " joined");
		return room;
	}
}
