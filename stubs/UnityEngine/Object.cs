// Stand-in for Unity's UnityEngine.Object: only the members the project calls (name, Instantiate, Destroy, null semantics).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {
    public class Object {
        private string objectName = string.Empty;
        internal bool isDestroyed;

        public string name {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        internal virtual string GetObjectName() {
            return objectName;
        }

        internal virtual void SetObjectName(string value) {
            objectName = value;
        }

        internal Object ShallowCopy() {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)CloneObject(original, null);
        }

        /// <summary>The rotation is ignored: this stand-in has no rotations.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return CloneObject(original, position);
        }

        /// <summary>Takes effect at the end of the current frame (see EngineLoop).</summary>
        public static void Destroy(Object obj) {
            EngineLoop.QueueDestroy(obj);
        }

        public static bool operator ==(Object x, Object y) {
            if ((object)x == null) {
                return IsNull(y);
            }
            if ((object)y == null) {
                return IsNull(x);
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) {
            return !(x == y);
        }

        private static bool IsNull(Object o) {
            return (object)o == null || o.isDestroyed;
        }

        // Instantiate: deep copy of a GameObject hierarchy (or of the hierarchy owning a component).
        private static Object CloneObject(Object original, Vector3? position) {
            if (IsNull(original)) {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component) {
                source = ((Component)original).gameObject;
            }
            if (source == null) {
                // Objects that are neither GameObjects nor Components are copied member by member,
                // so their reference-type fields, such as lists or arrays, stay shared with the
                // original, whereas Unity's Instantiate copies their serialized data.
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = source.CopyHierarchy(map);
            foreach (Object copied in map.Values) {
                if (copied is Component && !(copied is Transform)) {
                    RemapFields(copied, map);
                }
            }
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = position.HasValue ? position.Value : source.transform.position;
            EngineLoop.AddSceneRoot(clone);
            return original is GameObject ? clone : map[original];
        }

        // Fields declared by the engine's own base types hold engine state and are set by CopyHierarchy.
        private static bool IsEngineBase(Type t) {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform);
        }

        /// <summary>
        /// Every instance field declared below the engine base types is remapped, whether private
        /// or not, whereas Unity only copies and remaps serialized fields.
        /// </summary>
        private static void RemapFields(Object copy, Dictionary<Object, Object> map) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = copy.GetType(); t != null && !IsEngineBase(t); t = t.BaseType) {
                foreach (FieldInfo field in t.GetFields(flags)) {
                    object value = field.GetValue(copy);
                    object remapped = RemapValue(value, map);
                    if (!ReferenceEquals(value, remapped)) {
                        field.SetValue(copy, remapped);
                    }
                }
            }
        }

        private static object RemapValue(object value, Dictionary<Object, Object> map) {
            if (value is Object) {
                Object mapped;
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            if (value is UnityEventBase) {
                return ((UnityEventBase)value).CopyWithTargets(target => RemapValue(target, map));
            }
            Type type = value == null ? null : value.GetType();
            if (value is Array && typeof(Object).IsAssignableFrom(type.GetElementType())) {
                Array array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++) {
                    array.SetValue(RemapValue(array.GetValue(i), map), i);
                }
                return array;
            }
            if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0])) {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) {
                    list.Add(RemapValue(item, map));
                }
                return list;
            }
            return value;
        }
    }
}
