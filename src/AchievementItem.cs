/*
 * Shows one achievement as a list row in the achievement page. The row gets its icon, title and
 * description from the Achievement it is given. Its panel sprite and achieved sign depend on
 * whether the achievement is achieved. LoadAchievement can be called again on the same row to show
 * another achievement.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticData.Data;
using StaticData;

public class AchievementItem : MonoBehaviour
{
    public Image m_Icon = null;
    public Text m_Title = null;
    public Text m_Desc = null;

    public GameObject m_AchievedSign = null;

    private Achievement mAchievement = null;
	public Image m_ItemPanel = null;
	public Sprite m_AchievedPanelSprite = null;
	public Sprite m_NotAchievedPanelSprite = null;
	public GameObject m_RedDot = null;

	void Start()
	{
		
	}

	public void LoadAchievement(Achievement achievement)
	{
		mAchievement = achievement;
		m_Icon.sprite = achievement.GetIcon();
		m_Title.text = achievement.GetTitle();
		m_Desc.text = achievement.GetDesc();
		// The red dot can only show on achieved rows, because a locked achievement is never marked
		// unread.
		if(achievement.mAchieved)
		{
			m_ItemPanel.sprite = m_AchievedPanelSprite;
			m_AchievedSign.SetActive(true);
			m_RedDot.SetActive(achievement.mUnread);
		}
		else
		{
			m_ItemPanel.sprite = m_NotAchievedPanelSprite;
			m_AchievedSign.SetActive(false);
			m_RedDot.SetActive(false);
		}
	}
}
