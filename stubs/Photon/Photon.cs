// Stand-in for the Photon Unity Networking types (PhotonNetwork, PhotonView, Photon.PunBehaviour ...):
// only the members the project calls, as a client of the room server stubs/PhotonServer at
// PhotonServerSettings' address. A thread reads the server's lines; the PhotonMono object hands them
// out on the frame loop's thread: the callbacks to every behaviour that has them, scene objects
// instantiated from PrefabCache on both sides, and [PunRPC] methods called on the other side.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Photon {
    public class PunBehaviour : UnityEngine.MonoBehaviour {
        public virtual void OnConnectedToMaster() {
        }

        public virtual void OnCreatedRoom() {
        }

        public virtual void OnJoinedRoom() {
        }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer player) {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer player) {
        }

        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) {
        }
    }
}

public static class PhotonNetwork {
    public static bool autoJoinLobby = true;

    /// <summary>The server's address (set in the Unity editor; here by the scene from the settings file).</summary>
    public static ServerSettings PhotonServerSettings = new ServerSettings();

    /// <summary>The prefabs InstantiateSceneObject makes, by name (Resources in Unity).</summary>
    public static Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

    private static PhotonMono connection;
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    public static bool connected {
        get { return connection != null; }
    }

    public static bool ConnectUsingSettings(string gameVersion) {
        connection = new GameObject("PhotonMono").AddComponent<PhotonMono>();
        connection.Connect(PhotonServerSettings.ServerAddress, PhotonServerSettings.ServerPort);
        connection.Send("connect", gameVersion);
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
        connection.Send("join", roomName, roomOptions.maxPlayers.ToString());
        return true;
    }

    /// <summary>Makes the prefab here and on the other side, with the same view id.</summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) {
        int viewID = views.Count + 1;
        connection.Send("instantiate", prefabName, viewID.ToString());
        return Instantiate(prefabName, viewID);
    }

    public static void Disconnect() {
        connection.Close();
        UnityEngine.Object.Destroy(connection.gameObject);
        connection = null;
        views.Clear();
    }

    internal static GameObject Instantiate(string prefabName, int viewID) {
        GameObject go = UnityEngine.Object.Instantiate(PrefabCache[prefabName]);
        PhotonView view = go.GetComponent<PhotonView>();
        view.viewID = viewID;
        views[viewID] = view;
        foreach (Photon.PunBehaviour behaviour in go.GetComponents<Photon.PunBehaviour>()) {
            behaviour.OnPhotonInstantiate(new PhotonMessageInfo());
        }
        return go;
    }

    /// <summary>As in Photon, an RPC while not connected is not sent and logged as an error.</summary>
    internal static void Send(params string[] words) {
        if (connection == null) {
            Debug.LogError("RPC " + words[2] + " not sent: not connected");
            return;
        }
        connection.Send(words);
    }

    internal static PhotonView View(int viewID) {
        return views[viewID];
    }
}

/// <summary>
/// Stand-in only: the connection to the room server, handing out in its Update what arrived.
/// </summary>
public class PhotonMono : MonoBehaviour {
    private TcpClient client;
    private StreamWriter writer;
    private readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();

    internal void Connect(string address, int port) {
        client = new TcpClient(address, port);
        writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
        StreamReader reader = new StreamReader(client.GetStream());
        new Thread(() => {
            try {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    received.Enqueue(line);
                }
            }
            catch (IOException) {
            }
            catch (ObjectDisposedException) {
            }
        }) { IsBackground = true }.Start();
    }

    internal void Send(params string[] words) {
        writer.WriteLine(string.Join("\t", words));
    }

    internal void Close() {
        client.Close();
    }

    void Update() {
        string line;
        while (client.Connected && received.TryDequeue(out line)) {
            string[] words = line.Split('\t');
            switch (words[0]) {
                case "master":
                    EngineLoop.SendMessageToAll("OnConnectedToMaster");
                    break;
                case "created":
                    EngineLoop.SendMessageToAll("OnCreatedRoom");
                    EngineLoop.SendMessageToAll("OnJoinedRoom");
                    break;
                case "joined":
                    EngineLoop.SendMessageToAll("OnJoinedRoom");
                    break;
                case "full":
                    Debug.LogError("The room is full");
                    break;
                case "playerconnected":
                    EngineLoop.SendMessageToAll("OnPhotonPlayerConnected", new PhotonPlayer());
                    break;
                case "playerdisconnected":
                    EngineLoop.SendMessageToAll("OnPhotonPlayerDisconnected", new PhotonPlayer());
                    break;
                case "instantiate":
                    PhotonNetwork.Instantiate(words[1], int.Parse(words[2]));
                    break;
                case "rpc":
                    PhotonNetwork.View(int.Parse(words[1])).Receive(words[2], JArray.Parse(words[3]));
                    break;
            }
        }
    }
}

public class PhotonView : MonoBehaviour {
    public int viewID;

    /// <summary>Calls the [PunRPC] method of that name on this view's object on the other side.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
        PhotonNetwork.Send("rpc", viewID.ToString(), methodName, JsonConvert.SerializeObject(parameters));
    }

    internal void Receive(string methodName, JArray parameters) {
        foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>()) {
            MethodInfo method = behaviour.GetType().GetMethod(methodName);
            if (method != null && method.IsDefined(typeof(PunRPC))) {
                ParameterInfo[] infos = method.GetParameters();
                object[] arguments = new object[infos.Length];
                for (int i = 0; i < infos.Length; i++) {
                    arguments[i] = parameters[i].ToObject(infos[i].ParameterType);
                }
                method.Invoke(behaviour, arguments);
            }
        }
    }
}

public enum PhotonTargets {
    All,
    Others,
    MasterClient
}

public class PhotonPlayer {
}

public class PhotonMessageInfo {
}

public class RoomOptions {
    public int maxPlayers;
    public bool isVisible = true;
    public bool isOpen = true;
}

public class TypedLobby {
}

public class ServerSettings {
    public string ServerAddress;
    public int ServerPort;
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute {
}
