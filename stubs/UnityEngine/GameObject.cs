// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Transform and RectTransform.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mKeep;
        internal bool mAsset;

        public GameObject(string name)
        {
            mName = name;
            mTransform = new Transform { mGameObject = this };
            mComponents.Add(mTransform);
            Engine.sObjects.Add(this);
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy { get { return mActiveSelf && !mAsset && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            if (activeInHierarchy != was)
                Engine.ActiveChanged(this);
        }

        public T AddComponent<T>() where T : Component
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T)))
                return (T)(Component)mTransform.Replace();
            T c = (T)Activator.CreateInstance(typeof(T), true);
            c.mGameObject = this;
            mComponents.Add(c);
            Engine.Added(c as MonoBehaviour);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
                if (c is T)
                    return (T)(object)c;
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(mTransform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            foreach (Component c in t.gameObject.mComponents)
                if (c is T)
                    list.Add((T)(object)c);
            foreach (Transform child in t.mChildren)
                Collect(child, includeInactive, list);
        }

        // Finds an active object by name or by a path like "A/B/C" (a leading '/' means from a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in Engine.sObjects)
            {
                if (!go.activeInHierarchy)
                    continue;
                Transform t = go.mTransform;
                int i = parts.Length - 1;
                for (; i >= 0 && t != null && t.name == parts[i]; i--)
                    t = t.mParent;
                if (i < 0 && (t == null || !name.StartsWith("/")))
                    return go;
            }
            return null;
        }

        // Calls the method on every script of this object, as Unity's messages (and native plugins) do.
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in mComponents.ToArray())
            {
                MethodInfo m = c is MonoBehaviour ? Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0) : null;
                if (m == null)
                    continue;
                received = true;
                Engine.Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.mTransform; } }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    // position = parent position + localPosition (no rotation or scale in the mapping).
    public class Transform : Component
    {
        internal Transform mParent;
        internal List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Vector3 mLocalScale = Vector3.one;

        public Transform parent { get { return mParent; } set { SetParent(value); } }
        public int childCount { get { return mChildren.Count; } }
        /// <summary>
        /// An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException in
        /// this stub, whereas Unity throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return mChildren[index]; }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.position + mLocalPosition; }
            set { mLocalPosition = mParent == null ? value : value - mParent.position; }
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position;
            bool was = gameObject.activeInHierarchy;
            if (mParent != null)
                mParent.mChildren.Remove(this);
            mParent = parent;
            if (parent != null)
                parent.mChildren.Add(this);
            if (worldPositionStays)
                position = pos;
            if (parent != null && parent.gameObject.mAsset)
                Engine.MakeAsset(gameObject);
            else if (gameObject.activeInHierarchy != was)
                Engine.ActiveChanged(gameObject);
        }

        // AddComponent<RectTransform>() turns the object's Transform into a RectTransform, as in Unity.
        internal RectTransform Replace()
        {
            RectTransform rt = this as RectTransform;
            if (rt != null)
                return rt;
            rt = new RectTransform { mGameObject = mGameObject, mParent = mParent, mChildren = mChildren, mLocalPosition = mLocalPosition, mLocalScale = mLocalScale };
            foreach (Transform child in mChildren)
                child.mParent = rt;
            if (mParent != null)
                mParent.mChildren[mParent.mChildren.IndexOf(this)] = rt;
            mGameObject.mComponents[0] = mGameObject.mTransform = rt;
            mDestroyed = true;
            return rt;
        }
    }

    // anchoredPosition is the local x/y (pivot at the centre; the anchors are kept, not laid out).
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        internal Vector2 mSizeDelta = new Vector2(100, 100);

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }
        public Rect rect { get { return new Rect(-mSizeDelta.x / 2, -mSizeDelta.y / 2, mSizeDelta.x, mSizeDelta.y); } }

        /// <summary>
        /// Both offsets are measured around the anchored position. That matches Unity, which
        /// measures them from the anchors, only while anchorMin equals anchorMax and the pivot is
        /// centred. Setting either offset rebuilds sizeDelta and the position from the two corners:
        /// offsetMin (-50,-50) with offsetMax (50,50) gives size (100,100) at (0,0).
        /// </summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - mSizeDelta / 2; }
            set { SetOffsets(value, offsetMax); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + mSizeDelta / 2; }
            set { SetOffsets(offsetMin, value); }
        }

        void SetOffsets(Vector2 min, Vector2 max)
        {
            mSizeDelta = max - min;
            anchoredPosition = (min + max) / 2;
        }

        /// <summary>
        /// The size goes straight into sizeDelta. Unity instead takes off the span between the
        /// anchors on the parent, so the two agree only while the anchors coincide.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                mSizeDelta.x = size;
            else
                mSizeDelta.y = size;
        }
    }
}
