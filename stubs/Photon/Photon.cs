// Stand-in for the Photon Unity Networking types (PhotonNetwork, PhotonView, Photon.PunBehaviour ...):
// only the members the project calls.
using System;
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

    public static bool connected {
        get { return false; }
    }

    public static bool ConnectUsingSettings(string gameVersion) {
        throw new NotImplementedException();
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
        throw new NotImplementedException();
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) {
        throw new NotImplementedException();
    }

    public static void Disconnect() {
        throw new NotImplementedException();
    }
}

public class PhotonView : MonoBehaviour {
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
        throw new NotImplementedException();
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

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute {
}
