// Stand-in for Unity's UnityEngine.Physics2D, RaycastHit2D and 2D colliders: a point test against circle and box colliders only.
using System.Collections.Generic;

namespace UnityEngine {
    public class Collider2D : Behaviour {

        internal virtual bool ContainsPoint(Vector2 point) {
            return false;
        }
    }

    public class CircleCollider2D : Collider2D {
        public float radius { get; set; } = 0.5f;

        internal override bool ContainsPoint(Vector2 point) {
            Vector2 centre = transform.position;
            return (point - centre).magnitude <= radius;
        }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool ContainsPoint(Vector2 point) {
            Vector2 d = point - (Vector2)transform.position;
            return Mathf.Abs(d.x) <= size.x / 2f && Mathf.Abs(d.y) <= size.y / 2f;
        }
    }

    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }

        public Transform transform {
            get { return collider != null ? collider.transform : null; }
        }

        public static implicit operator bool(RaycastHit2D hit) {
            return hit.collider != null;
        }
    }

    public static class Physics2D {
        /// <summary>
        /// Only a point test at origin (the zero-direction case): direction and distance are not used. Hits the
        /// enabled collider of an active scene object in layerMask that contains origin; among several, the object
        /// created last (topmost).
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
            var hit = new RaycastHit2D();
            long best = -1;
            var stack = new Stack<GameObject>(EngineLoop.roots);
            while (stack.Count > 0) {
                GameObject go = stack.Pop();
                if (go.isDestroyed || !go.activeInHierarchy) {
                    continue;
                }
                foreach (Transform child in go.transform.children) {
                    stack.Push(child.gameObject);
                }
                if (go.serial <= best || (layerMask & (1 << go.layer)) == 0) {
                    continue;
                }
                foreach (Collider2D collider in go.GetComponents<Collider2D>()) {
                    if (collider.enabled && collider.ContainsPoint(origin)) {
                        best = go.serial;
                        hit.collider = collider;
                        break;
                    }
                }
            }
            return hit;
        }
    }
}
