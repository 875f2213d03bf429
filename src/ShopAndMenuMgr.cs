using UnityEngine;

/// <summary>
/// The pause menu over the game screen; the game is paused while it shows.
/// </summary>
public class ShopAndMenuMgr : MonoBehaviour
{
    public GameObject m_MenuPanel;

    static ShopAndMenuMgr mInstance = null;

    void Awake()
    {
        mInstance = this;
        m_MenuPanel.SetActive(false);
    }

    public static void ShowAsMenu()
    {
        if (mInstance == null)
            return;

        mInstance.m_MenuPanel.SetActive(true);
        Time.timeScale = 0;
    }

    public void OnReturnBtn()
    {
        m_MenuPanel.SetActive(false);
        Time.timeScale = 1;
    }
}
