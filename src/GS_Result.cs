/*
 * Result logic state: entering it sets the board's operate mode to None and, for a "lose"
 * parameter, shows the lose UI; disabling the state hides that UI again, and the replay button
 * reloads the Game scene.
 */
using UnityEngine;

public class GS_Result : LogicStateBase 
{
    public GameObject m_GameLoseUI;

	// Use this for initialization
	void Start () 
    {
        
	}

    void OnDisable()
    {
        if (m_GameLoseUI != null)
        {
            m_GameLoseUI.SetActive(false);
        }
    }
	
	// Update is called once per frame
	void Update () 
    {

    }

    public override void OnStateEnter(string param)
    {
        GameLogic.mInstance.m_Board.OperateMode = Board.EOperateMode.None;
        if (param == "lose")
        {
            m_GameLoseUI.SetActive(true);
        }
        else if (param == "win")
        {

        }



    }

    public override void OnStateExit(string param)
    {
        
    }

    public void OnReplayBtn()
    {
        SceneLoader.LoadScene("Game", string.Empty);
    }
}
