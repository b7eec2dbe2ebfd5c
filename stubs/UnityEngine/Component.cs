// Stand-in for Unity's UnityEngine.Component, Behaviour, MonoBehaviour and WaitForSeconds: only the members the project calls.
using System.Collections.Generic;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject owner;

        public GameObject gameObject {
            get { return owner; }
        }

        public Transform transform {
            get { return owner.transform; }
        }

        public T GetComponent<T>() {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive) {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        internal override string GetObjectName() {
            return owner.name;
        }

        internal override void SetObjectName(string value) {
            owner.name = value;
        }

        // Called on a MemberwiseClone made by Instantiate: attach to the copy and forget engine state.
        internal virtual void ResetForCopy(GameObject newOwner) {
            owner = newOwner;
            isDestroyed = false;
        }
    }

    public class Behaviour : Component {
        private bool isEnabled = true;

        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled != value) {
                    isEnabled = value;
                    if (this is MonoBehaviour) {
                        EngineLoop.UpdateState((MonoBehaviour)this);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;           // Awake sent
        internal bool onEnableSent;     // OnEnable sent and OnDisable not yet
        internal bool started;          // Start sent

        internal override void ResetForCopy(GameObject newOwner) {
            base.ResetForCopy(newOwner);
            awoken = false;
            onEnableSent = false;
            started = false;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName) {
            EngineLoop.CancelInvokes(this, methodName);
        }
    }

    /// <summary>
    /// What a coroutine yields to wait; the project starts no coroutine, so it only holds the time.
    /// </summary>
    public sealed class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }
}
