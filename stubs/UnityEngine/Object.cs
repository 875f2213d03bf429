// Stand-in for the Unity engine (UnityEngine.Object): names, fake null after Destroy, Instantiate, Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal string mName = "";
        internal bool mDestroyed;

        public string name
        {
            get { Component c = this as Component; return c != null && c.mGameObject != null ? c.mGameObject.mName : mName; }
            set { Component c = this as Component; if (c != null && c.mGameObject != null) c.mGameObject.mName = value; else mName = value; }
        }

        // Unity's fake null: a destroyed object compares equal to null.
        public static implicit operator bool(Object o) { return (object)o != null && !o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null) return (object)b == null || b.mDestroyed;
            if ((object)b == null) return a.mDestroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Equals is plain reference equality in this stub, so a destroyed object is not Equal to
        /// null. In Unity, Equals follows the same fake-null rule as ==.
        /// </summary>
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0) { Engine.Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            if (go.transform.parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else
                go.mKeep = true;
        }

        // The scripts of the active scene objects.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.sObjects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.mComponents)
                        if (c is T)
                            list.Add((T)(Object)c);
            return list.ToArray();
        }

        // Clones the whole GameObject tree (at the original's position, as a root object), then points the
        // clones' references into the original tree at their counterparts.
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.sBuilding++;
            GameObject copy;
            try
            {
                copy = CloneTree(src, map);
                foreach (Object c in map.Values)
                    if (c is Component)
                        Remap(c, map);
                copy.name = src.name + "(Clone)";
                copy.transform.mLocalPosition = src.transform.position;
            }
            finally
            {
                Engine.sBuilding--;
            }
            if (copy.activeInHierarchy)
                Engine.Activate(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.mActiveSelf = src.mActiveSelf;
            map[src] = go;
            foreach (Component c in src.mComponents)
            {
                // MemberwiseClone copies every field, private and non-serialized ones too, and
                // leaves reference-type values such as dictionaries shared with the original.
                // Unity's Instantiate copies only serialized fields and gives non-serialized
                // fields their initial values.
                Component copy = (Component)c.MemberwiseClone();
                copy.mGameObject = go;
                copy.mDestroyed = false;
                Transform t = copy as Transform;
                if (t != null)
                {
                    t.mParent = null;
                    t.mChildren = new List<Transform>();
                    go.mComponents[0] = go.mTransform = t;
                }
                else
                {
                    go.mComponents.Add(copy);
                    MonoBehaviour mb = copy as MonoBehaviour;
                    if (mb != null)
                    {
                        mb.mAwoken = mb.mEnabled = mb.mStarted = false;
                        Engine.sBehaviours.Add(mb);
                    }
                }
                map[c] = copy;
            }
            foreach (Transform child in src.transform.mChildren)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.mParent = go.transform;
                go.transform.mChildren.Add(childCopy.transform);
            }
            return go;
        }

        static void Remap(Object obj, Dictionary<Object, Object> map)
        {
            for (Type t = obj.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!(f.IsAssembly && t.Assembly == typeof(Object).Assembly))
                        f.SetValue(obj, RemapValue(f.GetValue(obj), map));
        }

        static object RemapValue(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            Object mapped;
            if (o != null)
                return map.TryGetValue(o, out mapped) ? mapped : v;
            Array a = v as Array;
            if (a != null)
            {
                Array b = (Array)a.Clone();
                if (a.Rank == 1)
                    for (int i = 0; i < a.Length; i++)
                        b.SetValue(RemapValue(a.GetValue(i), map), i);
                return b;
            }
            if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in (IList)v)
                    list.Add(RemapValue(e, map));
                return list;
            }
            UnityEvent ev = v as UnityEvent;
            if (ev != null)
            {
                // Listeners on objects of the original tree move to their clones, as serialized listeners do.
                UnityEvent copy = (UnityEvent)Activator.CreateInstance(v.GetType());
                // Listeners added at runtime with AddListener are copied here too, where Unity's
                // Instantiate carries over only persistent listeners.
                foreach (UnityAction call in ev.mCalls)
                    copy.mCalls.Add(call.Target is Object && map.TryGetValue((Object)call.Target, out mapped)
                        ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method) : call);
                return copy;
            }
            return v;
        }
    }
}
