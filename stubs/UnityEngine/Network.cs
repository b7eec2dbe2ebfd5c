// Stand-in for Unity's legacy networking (UnityEngine.Network, NetworkView and friends): one server or client a
// process, over TCP. What arrives from the other side is queued and handled during the next frame (EngineLoop.RunFrame):
// network messages go to the scene's behaviours by name (EngineLoop.SendMessageToAll), RPCs to the same NetworkView's object.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
    public static class Network {
        private static TcpListener listener;
        private static volatile TcpClient peer;     // the other side, set on the frame loop's thread
        private static BinaryWriter writer;
        private static int lastViewID;
        private static readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
        private static readonly ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();

        public static float sendRate { get; set; }

        public static string incomingPassword { get; set; }

        public static NetworkPlayer[] connections {
            get { return peer == null ? new NetworkPlayer[0] : new NetworkPlayer[] { PlayerOf(peer) }; }
        }

        public static bool isServer {
            get { return listener != null; }
        }

        /// <summary>This machine: the IPv4 address of its first interface that is up, other than loopback.</summary>
        public static NetworkPlayer player {
            get {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) {
                        continue;
                    }
                    foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses) {
                        if (address.Address.AddressFamily == AddressFamily.InterNetwork) {
                            return new NetworkPlayer(address.Address.ToString());
                        }
                    }
                }
                return new NetworkPlayer();
            }
        }

        /// <summary>
        /// Listens on listenPort (a server of this process started before is stopped first); takes one client at a
        /// time, one that gives incomingPassword. Sends OnServerInitialized.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
            if (listener != null) {
                listener.Stop();
            }
            TcpListener server = new TcpListener(IPAddress.Any, listenPort);
            try {
                server.Start();
            } catch (SocketException) {
                listener = null;
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            listener = server;
            received.Enqueue(() => EngineLoop.SendMessageToAll("OnServerInitialized"));
            Start(() => {
                try {
                    while (true) {
                        Accept(server.AcceptTcpClient());
                    }
                } catch (Exception) {
                    // the server was stopped
                }
            });
            return NetworkConnectionError.NoError;
        }

        /// <summary>
        /// Connects in the background; OnConnectedToServer or OnFailedToConnect(error) follows.
        /// </summary>
        public static NetworkConnectionError Connect(string IP, int remotePort, string password) {
            if (peer != null) {
                return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            }
            Start(() => {
                TcpClient client = new TcpClient();
                BinaryReader reader;
                NetworkConnectionError answer;
                try {
                    client.Connect(IP, remotePort);
                    new BinaryWriter(client.GetStream()).Write(password ?? string.Empty);
                    reader = new BinaryReader(client.GetStream());
                    answer = (NetworkConnectionError)reader.ReadInt32();
                } catch (Exception) {
                    answer = NetworkConnectionError.ConnectionFailed;
                    reader = null;
                }
                if (answer != NetworkConnectionError.NoError) {
                    client.Close();
                    received.Enqueue(() => EngineLoop.SendMessageToAll("OnFailedToConnect", answer));
                    return;
                }
                received.Enqueue(() => {
                    Join(client);
                    EngineLoop.SendMessageToAll("OnConnectedToServer");
                });
                Read(client, reader);
            });
            return NetworkConnectionError.NoError;
        }

        /// <summary>Closes the connection and stops the server, without messages on this side.</summary>
        public static void Disconnect() {
            if (peer != null) {
                peer.Close();
                peer = null;
                writer = null;
            }
            if (listener != null) {
                listener.Stop();
                listener = null;
            }
        }

        /// <summary>
        /// Creates the prefab here and, by the prefab's name, on the other side; both copies share one NetworkView id
        /// and get OnNetworkInstantiate.
        /// </summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
            int id = ++lastViewID;
            Send('I', id, prefab.name, new object[0]);
            return Spawn((GameObject)prefab, id, true);
        }

        /// <summary>RPCs are not buffered here, so there are none to remove.</summary>
        public static void RemoveRPCs(NetworkPlayer playerToRemove) {
        }

        /// <summary>Destroys the objects the other side created with Network.Instantiate.</summary>
        public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy) {
            foreach (NetworkView view in views.Values) {
                if (view != null && !view.isMine) {
                    Object.Destroy(view.gameObject);
                }
            }
        }

        /// <summary>Called by EngineLoop.RunFrame: handles what has arrived.</summary>
        internal static void HandleReceived() {
            Action action;
            while (received.TryDequeue(out action)) {
                action();
            }
        }

        /// <summary>Writes a message to the other side (an RPC without a connection is dropped).</summary>
        internal static void Send(char kind, int viewID, string name, object[] args) {
            if (writer == null) {
                return;
            }
            try {
                writer.Write(kind);
                writer.Write(viewID);
                writer.Write(name);
                writer.Write(args.Length);
                foreach (object arg in args) {
                    if (arg is int) {
                        writer.Write('i');
                        writer.Write((int)arg);
                    } else if (arg is bool) {
                        writer.Write('b');
                        writer.Write((bool)arg);
                    } else {
                        writer.Write('s');
                        writer.Write((string)arg);
                    }
                }
                writer.Flush();
            } catch (IOException) {
                // the reading side reports the lost connection
            }
        }

        // The client first sends its password and gets an answer; a client taken is then read from until it leaves.
        private static void Accept(TcpClient client) {
            try {
                BinaryReader reader = new BinaryReader(client.GetStream());
                NetworkConnectionError answer = reader.ReadString() != (incomingPassword ?? string.Empty) ? NetworkConnectionError.InvalidPassword
                    : peer != null ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.NoError;
                new BinaryWriter(client.GetStream()).Write((int)answer);
                if (answer != NetworkConnectionError.NoError) {
                    client.Close();
                    return;
                }
                received.Enqueue(() => {
                    Join(client);
                    EngineLoop.SendMessageToAll("OnPlayerConnected", PlayerOf(client));
                });
                Start(() => Read(client, reader));
            } catch (IOException) {
                client.Close();
            }
        }

        private static void Start(ThreadStart work) {
            Thread thread = new Thread(work);
            thread.IsBackground = true;
            thread.Start();
        }

        private static void Join(TcpClient client) {
            peer = client;
            writer = new BinaryWriter(client.GetStream());
        }

        private static NetworkPlayer PlayerOf(TcpClient client) {
            return new NetworkPlayer(((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString());
        }

        // Reads the other side's messages until the connection ends; the end is a lost connection unless this side closed it.
        private static void Read(TcpClient client, BinaryReader reader) {
            try {
                while (true) {
                    char kind = reader.ReadChar();
                    int id = reader.ReadInt32();
                    string name = reader.ReadString();
                    object[] args = new object[reader.ReadInt32()];
                    for (int i = 0; i < args.Length; i++) {
                        char type = reader.ReadChar();
                        args[i] = type == 'i' ? (object)reader.ReadInt32() : type == 'b' ? (object)reader.ReadBoolean() : reader.ReadString();
                    }
                    received.Enqueue(() => {
                        if (kind == 'I') {
                            Spawn(GameObject.prefabs[name], id, false);
                        } else if (views[id] != null) {
                            Call(views[id].gameObject, name, args, true);
                        }
                    });
                }
            } catch (Exception) {
                received.Enqueue(() => {
                    if (peer != client) {
                        return;
                    }
                    NetworkPlayer other = PlayerOf(client);
                    peer = null;
                    writer = null;
                    if (isServer) {
                        EngineLoop.SendMessageToAll("OnPlayerDisconnected", other);
                    } else {
                        EngineLoop.SendMessageToAll("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
                    }
                });
            }
        }

        private static GameObject Spawn(GameObject prefab, int id, bool isMine) {
            GameObject go = (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            NetworkView view = go.GetComponent<NetworkView>();
            view.viewID = id;
            view.isMine = isMine;
            views[id] = view;
            Call(go, "OnNetworkInstantiate", new object[] { new NetworkMessageInfo() }, false);
            return go;
        }

        // Calls the method of that name on the object's behaviours (RPCs: only methods marked [RPC]); an exception
        // is logged, as Unity does.
        private static void Call(GameObject go, string name, object[] args, bool rpc) {
            foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>()) {
                MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null || (rpc && method.GetCustomAttribute<RPCAttribute>() == null)) {
                    continue;
                }
                try {
                    method.Invoke(behaviour, args);
                } catch (TargetInvocationException e) {
                    Debug.LogError(e.InnerException.ToString());
                }
            }
        }
    }

    public class NetworkView : Behaviour {
        internal int viewID;
        internal bool isMine;   // created by this side

        /// <summary>Calls the [RPC] method of that name with the arguments (int, bool, string) on the other side's copy.</summary>
        public void RPC(string name, RPCMode mode, params object[] args) {
            Network.Send('R', viewID, name, args);
        }
    }

    public enum RPCMode {
        Server,
        Others,
        OthersBuffered,
        All,
        AllBuffered
    }

    public struct NetworkPlayer {
        private readonly string address;

        internal NetworkPlayer(string ipAddress) {
            address = ipAddress;
        }

        public string ipAddress {
            get { return address ?? string.Empty; }
        }
    }

    public struct NetworkMessageInfo {
    }

    public enum NetworkDisconnection {
        LostConnection = 20,
        Disconnected = 19
    }

    public enum NetworkConnectionError {
        NoError = 0,
        ConnectionFailed = 15,
        TooManyConnectedPlayers = 18,
        InvalidPassword = 23,
        AlreadyConnectedToAnotherServer = -1,
        CreateSocketOrThreadFailure = -2
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RPCAttribute : Attribute {
    }
}
