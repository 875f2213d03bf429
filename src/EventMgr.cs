using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Events by name. Handlers are static, so they are kept across scenes; the instance on GlobalObjs
/// runs delayed actions and receives native messages.
/// </summary>
public class EventMgr : MonoBehaviour
{
    public static EventMgr mInstance = null;

    static Dictionary<string, List<System.Action<object>>> sHandlers = new Dictionary<string, List<System.Action<object>>>();

    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        // The handlers live as long as the EventMgr object, which is kept for the whole run.
        sHandlers.Clear();
    }

    public static void AddEventHandler(string name, System.Action<object> handler)
    {
        List<System.Action<object>> handlers;
        if (!sHandlers.TryGetValue(name, out handlers))
        {
            handlers = new List<System.Action<object>>();
            sHandlers[name] = handlers;
        }
        handlers.Add(handler);
    }

    public static void RemoveEventHandler(string name, System.Action<object> handler)
    {
        List<System.Action<object>> handlers;
        if (sHandlers.TryGetValue(name, out handlers))
        {
            handlers.Remove(handler);
        }
    }

    public static void FireEvent(string name, object param = null)
    {
        List<System.Action<object>> handlers;
        if (!sHandlers.TryGetValue(name, out handlers))
            return;

        // A copy, so handlers may add or remove themselves while the event runs.
        foreach (System.Action<object> handler in handlers.ToArray())
        {
            handler(param);
        }
    }

    /// <summary>
    /// Runs the action after that many seconds of game time.
    /// </summary>
    public static void DelayAction(System.Action action, float seconds)
    {
        mInstance.StartCoroutine(_DelayAction(action, seconds));
    }

    static IEnumerator _DelayAction(System.Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    /// <summary>
    /// Message from a native plugin: "EventName|param".
    /// </summary>
    public void OnNativeEvent(string msg)
    {
        int index = msg.IndexOf('|');
        if (index < 0)
        {
            FireEvent(msg);
        }
        else
        {
            FireEvent(msg.Substring(0, index), msg.Substring(index + 1));
        }
    }
}
