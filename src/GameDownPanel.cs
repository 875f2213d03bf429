/*
 * Keeps a level label and an undo button in step with game state by listening for "LevelChanged"
 * and "HistoryChanged" only while enabled. Undo goes through a watch-ad panel, which runs
 * GameLogic's Undo from its callback, and the pause button opens the menu.
 */
using UnityEngine;
using UnityEngine.UI;
public class GameDownPanel : MonoBehaviour
{
    public Text m_LevelText;
    public Button m_UndoButton;
    public WatchAdToDoPanel m_UndoPanel;
    void Start()
    {

    }
    void OnEnable()
    {
        // Hides any undo prompt left open from before the panel was disabled.
        m_UndoPanel.gameObject.SetActive(false);
        EventMgr.AddEventHandler("LevelChanged", UpdateLevelText);
        EventMgr.AddEventHandler("HistoryChanged", OnHistoryChanged);
    }
    void OnDisable()
    {
        // Mirrors OnEnable, so a disabled panel no longer handles these events.
        EventMgr.RemoveEventHandler("LevelChanged", UpdateLevelText);
        EventMgr.RemoveEventHandler("HistoryChanged", OnHistoryChanged);
    }
    void UpdateLevelText(object param)
    {
        int proverbIdx = GlobalData.ProverbCount;
        // Shows the count plus one, capped at the maximum: with count 4 and max 5, level 3 gives
        // "5-3", and count 5 also gives "5-3".
        int proverbNO = Mathf.Min(proverbIdx + 1, GlobalData.MaxProverbCount);
        int levelNO = GameLogic.mInstance.mCurLevel;
        m_LevelText.text = proverbNO.ToString() + "-" + levelNO.ToString();
    }
    void OnHistoryChanged(object param)
    {
        History history = (History)param;
        // A null history disables undo whatever CanUndo reports.
        if (history == null)
        {
            m_UndoButton.interactable = false;
            return;
        }

        if (GameLogic.mInstance.CanUndo == true)
        {
            m_UndoButton.interactable = true;
        }
        else
        {
            m_UndoButton.interactable = false;
        }
    }
    public void OnUndoButton()
    {
        if (GameLogic.mInstance.CanUndo)
        {
            // Undo runs only through this callback, not directly on the click.
            m_UndoPanel.Show(() =>
            {
                GameLogic.mInstance.Undo();
            }, null, "Undo");
        }
    }
    public void OnPauseBtn()
    {
        ShopAndMenuMgr.ShowAsMenu();
    }
}
