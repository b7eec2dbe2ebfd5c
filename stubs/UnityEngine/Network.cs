// Stand-in for Unity's legacy networking (UnityEngine.Network, NetworkView and friends): declarations only so far; transport members throw NotImplementedException.
using System;

namespace UnityEngine {
    public static class Network {
        public static float sendRate { get; set; }

        public static string incomingPassword { get; set; }

        /// <summary>No connections yet: always empty.</summary>
        public static NetworkPlayer[] connections {
            get { return new NetworkPlayer[0]; }
        }

        public static bool isServer {
            get { return false; }
        }

        /// <summary>A default NetworkPlayer, whose ipAddress is "".</summary>
        public static NetworkPlayer player {
            get { return new NetworkPlayer(); }
        }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) {
            throw new NotImplementedException();
        }

        public static NetworkConnectionError Connect(string IP, int remotePort, string password) {
            throw new NotImplementedException();
        }

        public static void Disconnect() {
            throw new NotImplementedException();
        }

        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
            throw new NotImplementedException();
        }

        public static void RemoveRPCs(NetworkPlayer playerToRemove) {
            throw new NotImplementedException();
        }

        public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy) {
            throw new NotImplementedException();
        }
    }

    public class NetworkView : Behaviour {
        public void RPC(string name, RPCMode mode, params object[] args) {
            throw new NotImplementedException();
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
