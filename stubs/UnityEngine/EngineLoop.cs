// Stand-in for the Unity engine's own frame loop (stand-in only: EngineLoop.RunFrame, SendMessageToAll) and for UnityEngine.Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine {
    public static class Time {
        public static int frameCount { get; internal set; }

        /// <summary>Real seconds from the start of the first frame to the start of the current (or last) frame.</summary>
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Stand-in only: plays the engine's part. RunFrame runs one frame: input of the frame, due InvokeRepeating
    /// callbacks, what the network received, Start then Update on the behaviours live at the frame's start, then pending
    /// Destroy calls, then Time.frameCount advances.
    /// </summary>
    public static class EngineLoop {
        private sealed class InvokeEntry {
            public MonoBehaviour target;
            public string methodName;
            public float due;
            public float repeatRate;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();    // scene roots in order
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static readonly Stopwatch clock = new Stopwatch();
        private static long serialCounter;
        private static bool inFrame;

        public static void RunFrame() {
            if (inFrame) {
                throw new InvalidOperationException("EngineLoop.RunFrame called from inside a frame.");
            }
            inFrame = true;
            try {
                // Destroy calls made between frames take effect before this frame's scripts run.
                ProcessPendingDestroy();
                if (!clock.IsRunning) {
                    clock.Start();
                }
                // Read from a Stopwatch with no time scale, unlike Unity's Time.time, which
                // Time.timeScale slows or stops; invoke due times therefore follow real time as
                // well.
                Time.time = (float)clock.Elapsed.TotalSeconds;
                Input.BeginFrame();
                RunInvokes();
                Network.HandleReceived();

                var live = new List<MonoBehaviour>();
                foreach (GameObject root in roots.ToArray()) {
                    CollectBehaviours(root, live, true);
                }
                foreach (MonoBehaviour behaviour in live) {
                    if (!behaviour.started && IsRunning(behaviour)) {
                        behaviour.started = true;
                        Send(behaviour, "Start");
                    }
                }
                // Only Start and Update are sent here. Unity also sends FixedUpdate and LateUpdate
                // each frame and resumes coroutines, which this loop never does.
                foreach (MonoBehaviour behaviour in live) {
                    if (behaviour.started && IsRunning(behaviour)) {
                        Send(behaviour, "Update");
                    }
                }
                ProcessPendingDestroy();
                Time.frameCount++;
            } finally {
                inFrame = false;
            }
        }

        /// <summary>
        /// Stand-in only: ends the scene at once, so a host can build a new one in the same process:
        /// destroys every scene object and drops pending invokes, keys and a quit request.
        /// </summary>
        public static void Reset() {
            foreach (GameObject root in roots.ToArray()) {
                QueueDestroy(root);
            }
            ProcessPendingDestroy();
            invokes.Clear();
            Input.Reset();
            Application.isQuitRequested = false;
        }

        /// <summary>
        /// Calls methodName (any visibility, declared on the behaviour's class or a base class) on every
        /// MonoBehaviour of an active scene object that has it; a method taking args.Length parameters is
        /// preferred, else one taking none.
        /// </summary>
        public static void SendMessageToAll(string methodName, params object[] args) {
            if (args == null) {
                args = new object[0];
            }
            var all = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray()) {
                CollectBehaviours(root, all, false);
            }
            foreach (MonoBehaviour behaviour in all) {
                if (behaviour.isDestroyed || !behaviour.gameObject.inScene || !behaviour.gameObject.activeInHierarchy) {
                    continue;
                }
                MethodInfo method = FindMethod(behaviour.GetType(), methodName, args.Length);
                if (method != null) {
                    Call(behaviour, method, args);
                } else if (args.Length > 0 && (method = FindMethod(behaviour.GetType(), methodName, 0)) != null) {
                    Call(behaviour, method, new object[0]);
                }
            }
        }

        internal static long NextSerial() {
            return ++serialCounter;
        }

        internal static void AddSceneRoot(GameObject go) {
            roots.Add(go);
            SetInSceneDeep(go);
            Refresh(go);
        }

        private static void SetInSceneDeep(GameObject go) {
            go.inScene = true;
            foreach (Transform child in go.transform.children) {
                SetInSceneDeep(child.gameObject);
            }
        }

        // Sends Awake / OnEnable / OnDisable to the behaviours of go and its children whose state changed.
        internal static void Refresh(GameObject go) {
            foreach (Component component in go.components.ToArray()) {
                if (component is MonoBehaviour) {
                    UpdateState((MonoBehaviour)component);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) {
                Refresh(child.gameObject);
            }
        }

        internal static void UpdateState(MonoBehaviour behaviour) {
            GameObject go = behaviour.gameObject;
            if (!behaviour.awoken && !behaviour.isDestroyed && go.inScene && go.activeInHierarchy) {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            bool shouldBeEnabled = behaviour.awoken && !behaviour.isDestroyed && behaviour.enabled && go.inScene && go.activeInHierarchy;
            if (shouldBeEnabled && !behaviour.onEnableSent) {
                behaviour.onEnableSent = true;
                Send(behaviour, "OnEnable");
            } else if (!shouldBeEnabled && behaviour.onEnableSent) {
                behaviour.onEnableSent = false;
                Send(behaviour, "OnDisable");
            }
        }

        private static bool IsRunning(MonoBehaviour behaviour) {
            return !behaviour.isDestroyed && behaviour.awoken && behaviour.enabled && behaviour.gameObject.inScene
                && behaviour.gameObject.activeInHierarchy;
        }

        private static void CollectBehaviours(GameObject go, List<MonoBehaviour> into, bool runningOnly) {
            if (go.isDestroyed || !go.activeInHierarchy) {
                return;
            }
            foreach (Component component in go.components) {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && (!runningOnly || IsRunning(behaviour))) {
                    into.Add(behaviour);
                }
            }
            foreach (Transform child in go.transform.children) {
                CollectBehaviours(child.gameObject, into, runningOnly);
            }
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj) {
            if ((object)obj != null && !obj.isDestroyed && !pendingDestroy.Contains(obj)) {
                pendingDestroy.Add(obj);
            }
        }

        private static void ProcessPendingDestroy() {
            while (pendingDestroy.Count > 0) {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch) {
                    if (obj is GameObject) {
                        DestroyGameObject((GameObject)obj);
                    } else if (obj is Transform) {
                        Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                    } else if (obj is Component) {
                        Component component = (Component)obj;
                        DestroyComponent(component);
                        component.gameObject.components.Remove(component);
                    } else {
                        obj.isDestroyed = true;
                    }
                }
            }
        }

        private static void DestroyGameObject(GameObject go) {
            if (go.isDestroyed) {
                return;
            }
            foreach (Transform child in go.transform.children.ToArray()) {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component component in go.components.ToArray()) {
                DestroyComponent(component);
            }
            Transform parent = go.transform.parentTransform;
            if (parent != null) {
                parent.children.Remove(go.transform);
            } else {
                roots.Remove(go);
            }
            go.isDestroyed = true;
        }

        private static void DestroyComponent(Component component) {
            if (component.isDestroyed) {
                return;
            }
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null) {
                if (behaviour.onEnableSent) {
                    behaviour.onEnableSent = false;
                    Send(behaviour, "OnDisable");
                }
                if (behaviour.awoken) {
                    Send(behaviour, "OnDestroy");
                }
                CancelInvokes(behaviour, null);
            }
            component.isDestroyed = true;
        }

        // ---- Invoke / InvokeRepeating ----

        internal static void AddInvoke(MonoBehaviour target, string methodName, float time, float repeatRate) {
            invokes.Add(new InvokeEntry { target = target, methodName = methodName, due = Time.time + time, repeatRate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour target, string methodName) {
            invokes.RemoveAll(e => ReferenceEquals(e.target, target) && (methodName == null || e.methodName == methodName));
        }

        private static void RunInvokes() {
            foreach (InvokeEntry entry in invokes.ToArray()) {
                if (!invokes.Contains(entry) || Time.time < entry.due) {
                    continue;   // cancelled meanwhile, or not due yet
                }
                if (entry.repeatRate > 0f) {
                    entry.due += entry.repeatRate;
                } else {
                    invokes.Remove(entry);
                }
                MethodInfo method = FindMethod(entry.target.GetType(), entry.methodName, 0);
                if (method == null) {
                    Debug.LogError("Trying to Invoke method: " + entry.target.GetType().Name + "." + entry.methodName + " couldn't be called.");
                } else {
                    Call(entry.target, method, new object[0]);
                }
            }
        }

        // ---- Messages by name ----

        private static void Send(MonoBehaviour behaviour, string methodName) {
            MethodInfo method = FindMethod(behaviour.GetType(), methodName, 0);
            if (method != null) {
                Call(behaviour, method, new object[0]);
            }
        }

        // Like Unity, an exception thrown by a message is logged and the frame goes on.
        private static void Call(MonoBehaviour behaviour, MethodInfo method, object[] args) {
            try {
                method.Invoke(behaviour, args);
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException.ToString());
            }
        }

        private static MethodInfo FindMethod(Type type, string name, int parameterCount) {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + parameterCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo method in t.GetMethods(flags)) {
                    if (method.Name == name && method.GetParameters().Length == parameterCount && !method.ContainsGenericParameters) {
                        found = method;
                        break;
                    }
                }
            }
            methodCache[key] = found;
            return found;
        }
    }
}
