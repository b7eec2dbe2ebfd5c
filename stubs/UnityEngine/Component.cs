// Stand-in for Unity's UnityEngine.Component, Behaviour, MonoBehaviour, Coroutine and WaitForSeconds: only the members the project calls.
using System.Collections;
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

        public void Invoke(string methodName, float time) {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() {
            EngineLoop.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName) {
            EngineLoop.CancelInvokes(this, methodName);
        }

        /// <summary>
        /// Runs the routine now up to its first yield; it then resumes during EngineLoop.RunFrame: after a
        /// WaitForSeconds once that much Time.time has passed, after a Coroutine once that one has finished,
        /// after anything else on the next frame.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            if (routine == null) {
                Debug.LogError("StartCoroutine: routine is null.");
                return null;
            }
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }
}
