// Stand-in for Unity's UnityEngine.GameObject: only the members the project calls, plus CreatePrefab and the prefabs by name (stand-in only).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal readonly long serial;    // creation order, used for "last created" (topmost) look-ups
        internal bool inScene;            // false for prefabs (assets) and everything parented under one
        private bool active = true;
        private Transform ownTransform;

        public GameObject(string name, params Type[] components) : this(name, true, components) {
        }

        private GameObject(string name, bool inScene, Type[] components) {
            this.name = name;
            serial = EngineLoop.NextSerial();
            this.inScene = inScene;
            ownTransform = new RectTransform();
            ownTransform.owner = this;
            this.components.Add(ownTransform);
            if (inScene) {
                EngineLoop.roots.Add(this);
            }
            foreach (Type type in components) {
                AddComponent(type);
            }
        }

        // Empty copy used by Instantiate; the transform and components are attached by CopyHierarchy.
        private GameObject(GameObject source) {
            name = source.name;
            serial = EngineLoop.NextSerial();
            layer = source.layer;
            active = source.active;
        }

        /// <summary>
        /// Stand-in only: the prefabs by name, the last made of a name; Network.Instantiate's other side finds them here.
        /// </summary>
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Stand-in only: makes a prefab, i.e. an asset outside the scene. It is not found by Find and gets
        /// no messages; Instantiate it to put a copy in the scene. Children parented under it leave the scene too.
        /// </summary>
        public static GameObject CreatePrefab(string name, params Type[] components) {
            return prefabs[name] = new GameObject(name, false, components);
        }

        public Transform transform {
            get { return ownTransform; }
        }

        public int layer { get; set; }

        public bool activeInHierarchy {
            get {
                Transform parent = ownTransform.parent;
                return active && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value) {
            if (active != value) {
                active = value;
                EngineLoop.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType) {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
                Debug.LogError("AddComponent: '" + componentType + "' is not a concrete Component type.");
                return null;
            }
            if (componentType.IsAssignableFrom(typeof(RectTransform))) {
                return ownTransform;    // every GameObject already has its (Rect)Transform
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            components.Add(component);
            if (component is MonoBehaviour) {
                EngineLoop.UpdateState((MonoBehaviour)component);
            }
            return component;
        }

        public T GetComponent<T>() {
            foreach (Component component in components) {
                if (component is T) {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        /// <summary>Self, then children depth-first; only GameObjects active in the hierarchy.</summary>
        public T GetComponentInChildren<T>() {
            return GetComponentInChildren<T>(false);
        }

        /// <summary>Self, then children depth-first; inactive GameObjects only when includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive) {
            var found = new List<T>();
            CollectInChildren(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        /// <summary>Self, then children depth-first; inactive GameObjects only when includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            var found = new List<T>();
            CollectInChildren(found, includeInactive, false);
            return found.ToArray();
        }

        // Returns true when it can stop (firstOnly and one was found).
        private bool CollectInChildren<T>(List<T> found, bool includeInactive, bool firstOnly) {
            if (!includeInactive && !activeInHierarchy) {
                return false;
            }
            foreach (Component component in components) {
                if (component is T) {
                    found.Add((T)(object)component);
                    if (firstOnly) {
                        return true;
                    }
                }
            }
            foreach (Transform child in ownTransform.children) {
                if (child.gameObject.CollectInChildren(found, includeInactive, firstOnly)) {
                    return true;
                }
            }
            return false;
        }

        public T[] GetComponents<T>() {
            var found = new List<T>();
            foreach (Component component in components) {
                if (component is T) {
                    found.Add((T)(object)component);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Active scene objects only. "/A/B": child B of root A; "A/B": any B whose parent is A; "B": any B.
        /// </summary>
        public static GameObject Find(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            bool rooted = name.StartsWith("/");
            string[] parts = (rooted ? name.Substring(1) : name).Split('/');
            foreach (GameObject root in EngineLoop.roots.ToArray()) {
                GameObject found = FindBelow(root, parts, rooted);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindBelow(GameObject go, string[] parts, bool rooted) {
            if (go.isDestroyed || !go.activeInHierarchy) {
                return null;
            }
            if (PathMatches(go, parts, rooted)) {
                return go;
            }
            foreach (Transform child in go.ownTransform.children) {
                GameObject found = FindBelow(child.gameObject, parts, rooted);
                if (found != null) {
                    return found;
                }
            }
            return null;
        }

        private static bool PathMatches(GameObject go, string[] parts, bool rooted) {
            Transform t = go.ownTransform;
            for (int i = parts.Length - 1; i >= 0; i--) {
                if (t == null || t.gameObject.name != parts[i]) {
                    return false;
                }
                t = t.parent;
            }
            return !rooted || t == null;
        }

        // Copies this object, its components and its children; not in the scene, no messages sent.
        // Every original object and component is mapped to its copy in 'map'.
        internal GameObject CopyHierarchy(Dictionary<Object, Object> map) {
            var copy = new GameObject(this);
            map[this] = copy;
            foreach (Component component in components) {
                Component cloned = (Component)component.ShallowCopy();
                cloned.ResetForCopy(copy);
                copy.components.Add(cloned);
                map[component] = cloned;
                if (component == ownTransform) {
                    copy.ownTransform = (Transform)cloned;
                }
            }
            foreach (Transform child in ownTransform.children) {
                GameObject childCopy = child.gameObject.CopyHierarchy(map);
                childCopy.ownTransform.parentTransform = copy.ownTransform;
                copy.ownTransform.children.Add(childCopy.ownTransform);
            }
            return copy;
        }
    }
}
