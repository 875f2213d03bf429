/*
 * Game-play logic state: entering it sets the shared board's operate mode to Normal, and the
 * component listens for "LevelChanged" only while it is enabled.
 */
using UnityEngine;

public class GS_Game : LogicStateBase 
{
	// Use this for initialization
	void Start () 
    {
	}

    void OnEnable()
    {
        EventMgr.AddEventHandler("LevelChanged", OnLevelChanged);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("LevelChanged", OnLevelChanged);
    }

    public override void OnStateEnter(string param)
    {
        GameLogic.mInstance.m_Board.OperateMode = Board.EOperateMode.Normal;
    }

    public override void OnStateExit(string param)
    {

    }

    void OnLevelChanged(object param)
    {
    }
}
