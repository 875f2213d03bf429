/*
 * A state machine whose states are child objects carrying a LogicStateBase. Start registers them
 * by object name and deactivates them. ChangeState then exits the current state with the given
 * param, deactivates it, activates the named one and calls its OnStateEnter with that same param.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// States are child objects named after the state, each holding a LogicStateBase. Only the
/// current state's object is active.
/// </summary>
public class LogicStateMachine : MonoBehaviour
{
    private Dictionary<string, LogicStateBase> mStates = new Dictionary<string, LogicStateBase>();

    private LogicStateBase mCurState = null;

    protected virtual void Start()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            LogicStateBase state = transform.GetChild(i).GetComponent<LogicStateBase>();
            if (state != null)
            {
                // Children with the same name overwrite each other, so the last one wins.
                mStates[state.gameObject.name] = state;
                state.gameObject.SetActive(false);
            }
        }
    }

    public void ChangeState(string name, string param)
    {
        if (mCurState != null)
        {
            mCurState.OnStateExit(param);
            mCurState.gameObject.SetActive(false);
        }

        // An unknown name, or any name before Start has run, throws KeyNotFoundException; by then
        // the old state has already exited and been hidden.
        mCurState = mStates[name];
        mCurState.gameObject.SetActive(true);
        mCurState.OnStateEnter(param);
    }
}

public class LogicStateBase : MonoBehaviour
{
    public virtual void OnStateEnter(string param)
    {
    }

    public virtual void OnStateExit(string param)
    {
    }
}
