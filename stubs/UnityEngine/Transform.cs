// Stand-in for Unity's UnityEngine.Transform and RectTransform: hierarchy and positions; local rotation and scale are kept as plain values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component, IEnumerable {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();   // in insertion (sibling) order

        public Vector3 localPosition { get; set; }

        public Vector3 localEulerAngles { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// Both accessors only add or subtract the parent's world position, so parent rotation and
        /// scale are ignored, whereas Unity applies them.
        /// </summary>
        public Vector3 position {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount {
            get { return children.Count; }
        }

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform parent, bool worldPositionStays) {
            if (parent == parentTransform) {
                return;
            }
            for (Transform t = parent; t != null; t = t.parentTransform) {
                if (t == this) {
                    Debug.LogError("SetParent: '" + name + "' cannot be parented under itself or its own child.");
                    return;
                }
            }
            Vector3 world = position;
            GameObject go = gameObject;
            if (parentTransform != null) {
                parentTransform.children.Remove(this);
            } else {
                EngineLoop.roots.Remove(go);
            }
            parentTransform = parent;
            bool inScene = go.inScene;
            if (parent != null) {
                parent.children.Add(this);
                inScene = parent.gameObject.inScene;
            } else if (inScene) {
                EngineLoop.roots.Add(go);
            }
            SetInScene(this, inScene);
            // Only the world position is restored, and localEulerAngles and localScale keep their
            // values, whereas Unity also adjusts them to keep the world rotation and scale.
            if (worldPositionStays) {
                position = world;
            }
            EngineLoop.Refresh(go);
        }

        private static void SetInScene(Transform t, bool inScene) {
            t.gameObject.inScene = inScene;
            foreach (Transform child in t.children) {
                SetInScene(child, inScene);
            }
        }

        /// <summary>Direct child by name, or a relative path "a/b"; inactive children are found too.</summary>
        public Transform Find(string n) {
            Transform current = this;
            foreach (string part in n.Split('/')) {
                Transform next = null;
                foreach (Transform child in current.children) {
                    if (child.name == part) {
                        next = child;
                        break;
                    }
                }
                if (next == null) {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetAsLastSibling() {
            List<Transform> siblings = parentTransform != null ? parentTransform.children : null;
            if (siblings != null) {
                siblings.Remove(this);
                siblings.Add(this);
            } else if (EngineLoop.roots.Remove(gameObject)) {
                EngineLoop.roots.Add(gameObject);
            }
        }

        /// <summary>Enumerates a snapshot of the direct children.</summary>
        public IEnumerator GetEnumerator() {
            return children.ToArray().GetEnumerator();
        }

        internal override void ResetForCopy(GameObject newOwner) {
            base.ResetForCopy(newOwner);
            parentTransform = null;
            children = new List<Transform>();
        }
    }

    public sealed class RectTransform : Transform {
        public Vector2 sizeDelta { get; set; }

        /// <summary>Bottom-left, top-left, top-right, bottom-right of a sizeDelta rectangle centred on position.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray) {
            if (fourCornersArray == null || fourCornersArray.Length < 4) {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            // The rectangle is always centred on position with sizeDelta as its full size,
            // ignoring rotation, scale, pivot and anchors, which Unity's corners take into
            // account.
            Vector3 p = position;
            float hx = sizeDelta.x / 2f;
            float hy = sizeDelta.y / 2f;
            fourCornersArray[0] = new Vector3(p.x - hx, p.y - hy, p.z);
            fourCornersArray[1] = new Vector3(p.x - hx, p.y + hy, p.z);
            fourCornersArray[2] = new Vector3(p.x + hx, p.y + hy, p.z);
            fourCornersArray[3] = new Vector3(p.x + hx, p.y - hy, p.z);
        }
    }
}
