// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase {
        // For Instantiate: a copy with its own listener list; a listener whose target maps to another object
        // (a component of the copied hierarchy) is re-bound to that object.
        internal abstract UnityEventBase CopyWithTargets(Func<object, object> mapTarget);

        internal static List<T> CopyListeners<T>(List<T> listeners, Func<object, object> mapTarget) where T : Delegate {
            var copy = new List<T>();
            foreach (T listener in listeners) {
                object target = listener.Target;
                object mapped = target == null || listener.GetInvocationList().Length != 1 ? null : mapTarget(target);
                copy.Add(mapped == null || ReferenceEquals(mapped, target)
                    ? listener
                    : (T)Delegate.CreateDelegate(typeof(T), mapped, listener.Method));
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) {
            listeners.Add(call);
        }

        public void Invoke() {
            foreach (UnityAction listener in listeners.ToArray()) {
                listener();
            }
        }

        /// <summary>
        /// Unlike Unity, whose Instantiate gives the copy no listeners added by AddListener, this
        /// stub copies them, re-binding each single-target listener to whatever object mapTarget
        /// returns for its target.
        /// </summary>
        internal override UnityEventBase CopyWithTargets(Func<object, object> mapTarget) {
            var copy = (UnityEvent)MemberwiseClone();
            copy.listeners = CopyListeners(listeners, mapTarget);
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0) {
            foreach (UnityAction<T0> listener in listeners.ToArray()) {
                listener(arg0);
            }
        }

        internal override UnityEventBase CopyWithTargets(Func<object, object> mapTarget) {
            var copy = (UnityEvent<T0>)MemberwiseClone();
            copy.listeners = CopyListeners(listeners, mapTarget);
            return copy;
        }
    }
}
