// Stand-in for the Unity engine (UnityEngine): the player loop (Engine, host-only), scenes, Time, Input, Screen, Camera.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Stand-in only: the host runs frames and resets the engine through this class.
    public static class Engine
    {
        internal class Invocation { internal MonoBehaviour mOwner; internal string mMethod; internal double mTime; internal float mRepeat; }

        internal static List<GameObject> sObjects = new List<GameObject>();
        internal static List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static List<Invocation> sInvokes = new List<Invocation>();
        static List<KeyValuePair<Object, double>> sDestroys = new List<KeyValuePair<Object, double>>();
        static Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
        internal static int sFrame, sBuilding, sDepth;
        internal static double sTime;
        internal static string sPendingScene;
        static bool sRemoteSettingsDone;

        // One frame: Start for new scripts, Update, Invoke, coroutines, then due Destroy calls.
        public static void RunFrame(float dt)
        {
            sDepth++;
            sFrame++;
            Input.NextFrame();
            Time.deltaTime = dt * Time.timeScale;
            sTime += Time.deltaTime;
            FlushDestroys();
            sBehaviours.RemoveAll(b => b.mDestroyed);
            foreach (MonoBehaviour b in sBehaviours.ToArray())
                if (b.mEnabled && !b.mStarted && !b.mDestroyed)
                {
                    b.mStarted = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in sBehaviours.ToArray())
                if (b.mEnabled && b.mStarted && !b.mDestroyed)
                    Send(b, "Update");
            foreach (Invocation i in sInvokes.ToArray())
            {
                if (!Due(i.mTime) || !sInvokes.Contains(i))
                    continue;
                if (i.mRepeat < 0)
                    sInvokes.Remove(i);
                else
                    i.mTime += i.mRepeat;
                MethodInfo m = FindMethod(i.mOwner.GetType(), i.mMethod, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + i.mOwner.GetType().Name + "." + i.mMethod + " couldn't be called.");
                else
                    Call(i.mOwner, m, null);
            }
            sCoroutines.RemoveAll(c => c.mDone);
            foreach (Coroutine c in sCoroutines.ToArray())
                if (c.Ready && c.mOwner)
                    c.Step();
            FlushDestroys();
            if (!sRemoteSettingsDone)
            {
                sRemoteSettingsDone = true;
                RemoteSettings.RaiseCompleted();
            }
            sDepth--;
            LoadPendingScene();
        }

        // Stand-in only: destroys every object (kept ones too), drops coroutines and invokes, resets time and input.
        public static void Reset()
        {
            foreach (GameObject go in sObjects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            sObjects.Clear();
            sBehaviours.Clear();
            sCoroutines.Clear();
            sInvokes.Clear();
            sDestroys.Clear();
            sBuilding = sDepth = 0;
            sPendingScene = null;
            sRemoteSettingsDone = false;
            Time.timeScale = 1;
            Time.deltaTime = 0;
            sTime = 0;
            Input.SetMouse(Vector3.zero, false);
            Input.NextFrame();
            SceneManager.Reset();
            RemoteSettings.Reset();
            PlayerPrefs.Reset();
        }

        // Stand-in only: ends the run as Unity quits an app: focus lost and OnApplicationQuit for every script, then every
        // object destroyed (OnDisable, OnDestroy) and PlayerPrefs written.
        public static void Quit()
        {
            foreach (MonoBehaviour b in sBehaviours.ToArray())
                if (b.mEnabled && !b.mDestroyed)
                {
                    MethodInfo focus = FindMethod(b.GetType(), "OnApplicationFocus", 1);
                    if (focus != null)
                        Call(b, focus, new object[] { false });
                    Send(b, "OnApplicationQuit");
                }
            foreach (GameObject go in sObjects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            PlayerPrefs.Save();
        }

        internal static void LoadPendingScene()
        {
            while (sDepth == 0 && sPendingScene != null)
            {
                string name = sPendingScene;
                sPendingScene = null;
                SceneManager.LoadNow(name);
            }
        }

        internal static void Added(MonoBehaviour b)
        {
            if (b == null || b.gameObject.mAsset)
                return;
            sBehaviours.Add(b);
            if (b.gameObject.activeInHierarchy)
                Activate(b.gameObject);
        }

        internal static void ActiveChanged(GameObject go)
        {
            if (go.activeInHierarchy)
                Activate(go);
            else
                Deactivate(go);
        }

        // Awake (once) and OnEnable for the scripts of an object that is now active, and of its active children.
        internal static void Activate(GameObject go)
        {
            if (sBuilding > 0)
                return;
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.mDestroyed)
                    continue;
                if (!b.mAwoken)
                {
                    b.mAwoken = true;
                    Send(b, "Awake");
                }
                if (!b.mEnabled && !b.mDestroyed && go.activeInHierarchy)
                {
                    b.mEnabled = true;
                    Send(b, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
                if (child.gameObject.activeInHierarchy)
                    Activate(child.gameObject);
        }

        // OnDisable for the enabled scripts of an object that is now inactive, and of its children; their coroutines stop.
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
                Disable(c as MonoBehaviour);
            foreach (Transform child in go.transform.mChildren.ToArray())
                Deactivate(child.gameObject);
        }

        static void Disable(MonoBehaviour b)
        {
            if (b == null || !b.mEnabled)
                return;
            b.mEnabled = false;
            StopCoroutines(b);
            Send(b, "OnDisable");
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in sCoroutines)
                if (c.mOwner == (object)b)
                    c.mDone = true;
        }

        // Scaled time is summed in double; a wait is due once reached, give or take rounding.
        internal static bool Due(double time) { return time <= sTime + 1e-6; }

        internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
        {
            sInvokes.Add(new Invocation { mOwner = b, mMethod = method, mTime = sTime + time, mRepeat = repeat });
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj)
                sDestroys.Add(new KeyValuePair<Object, double>(obj, sTime + t));
        }

        static void FlushDestroys()
        {
            foreach (var d in sDestroys.ToArray())
                if (Due(d.Value))
                {
                    sDestroys.Remove(d);
                    DestroyNow(d.Key);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                Deactivate(go);
                DestroyTree(go);
                if (go.transform.mParent != null)
                    go.transform.mParent.mChildren.Remove(go.transform);
            }
            else if (c is Transform)
                Debug.LogError("Destroying the transform component is not permitted");
            else if (c != null)
            {
                DestroyComponent(c);
                c.gameObject.mComponents.Remove(c);
            }
            else
                obj.mDestroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
                DestroyComponent(c);
            foreach (Transform child in go.transform.mChildren.ToArray())
                DestroyTree(child.gameObject);
            go.mDestroyed = true;
            sObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                Disable(b);
                sInvokes.RemoveAll(i => i.mOwner == (object)b);
                if (b.mAwoken)
                    Send(b, "OnDestroy");
            }
            c.mDestroyed = true;
        }

        // Takes the tree out of the scene: it is an asset now (a prefab, or a part of one), with no messages.
        internal static void MakeAsset(GameObject go)
        {
            foreach (GameObject g in AllOf(go))
            {
                g.mAsset = true;
                sObjects.Remove(g);
                sBehaviours.RemoveAll(b => b.gameObject == (object)g);
            }
        }

        static List<GameObject> AllOf(GameObject go)
        {
            var list = new List<GameObject> { go };
            foreach (Transform child in go.transform.mChildren)
                list.AddRange(AllOf(child.gameObject));
            return list;
        }

        internal static void Send(MonoBehaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message, 0);
            if (m == null)
                return;
            IEnumerator routine = Call(b, m, null) as IEnumerator;
            if (routine != null)
                b.StartCoroutine(routine);
        }

        // Unity reports an exception thrown by a script in the log and goes on.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        // A method of the script class or its bases, private ones too, with the given parameter count.
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + ":" + name + ":" + paramCount;
            MethodInfo found;
            if (sMethods.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
                        found = m;
            sMethods[key] = found;
            return found;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)Engine.sTime; } }
        public static float timeScale { get; set; } = 1;
    }

    public static class Input
    {
        static Vector3 sPosition;
        static bool sPressed, sWasPressed, sDown, sUp;

        // Stand-in only: the host sets the pointer before a frame.
        public static void SetMouse(Vector3 screenPosition, bool pressed)
        {
            sPosition = screenPosition;
            sPressed = pressed;
        }

        internal static void NextFrame()
        {
            sDown = sPressed && !sWasPressed;
            sUp = !sPressed && sWasPressed;
            sWasPressed = sPressed;
        }

        public static Vector3 mousePosition { get { return sPosition; } }
        /// <summary>
        /// Only the left button (0) is tracked; other buttons always give false here, while Unity
        /// reports presses of any button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && sDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && sUp; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 in this stub, whereas Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    // A fixed orthographic camera at z = -10: 100 screen pixels per world unit, screen centre = world origin.
    public sealed class Camera : Component
    {
        /// <summary>
        /// A single fixed camera here; Unity returns the first enabled camera tagged MainCamera, or
        /// null when there is none.
        /// </summary>
        public static Camera main { get; } = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3((position.x - Screen.width / 2f) / 100f, (position.y - Screen.height / 2f) / 100f, position.z - 10);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * 100f + Screen.width / 2f, position.y * 100f + Screen.height / 2f, position.z + 10);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string mName;

        public string name { get { return mName; } }
    }

    public static class SceneManager
    {
        static Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
        static Scene sActive;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        // Stand-in only: the host registers what builds each scene's objects.
        public static void RegisterScene(string name, Action builder) { sBuilders[name] = builder; }

        // Inside a frame the load happens when the frame ends (Unity loads on the next frame).
        public static void LoadScene(string sceneName)
        {
            Engine.sPendingScene = sceneName;
            // Outside a frame, the scene is built before this call returns.
            Engine.LoadPendingScene();
        }

        internal static void LoadNow(string sceneName)
        {
            Action builder;
            if (!sBuilders.TryGetValue(sceneName, out builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.sDepth++;
            try
            {
                foreach (GameObject go in Engine.sObjects.ToArray())
                    if (go.transform.parent == null && !go.mKeep)
                        Engine.DestroyNow(go);
                Engine.sBuilding++;
                try
                {
                    builder();
                }
                finally
                {
                    Engine.sBuilding--;
                }
                Scene previous = sActive;
                sActive = new Scene { mName = sceneName };
                foreach (GameObject go in Engine.sObjects.ToArray())
                    if (go.transform.parent == null && go.activeInHierarchy)
                        Engine.Activate(go);
                if (activeSceneChanged != null)
                    activeSceneChanged(previous, sActive);
            }
            finally
            {
                Engine.sDepth--;
            }
        }

        internal static void Reset()
        {
            activeSceneChanged = null;
            sActive = new Scene();
        }
    }
}
