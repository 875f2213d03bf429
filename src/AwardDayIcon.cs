/*
 * Shows one day of the daily reward streak. Start writes the item count and the localized
 * "Daily_Day" label for m_Day. SetState changes the background sprite and status text.
 * TodayCanClaim and TodayClaimed share the "today" sprite and differ only in their text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AwardDayIcon : MonoBehaviour
{
    public enum EState
    {
        Claimed = 0,
        TodayCanClaim = 1,
        TodayClaimed =2,
        Waiting = 3,
    }
    public Image m_ItemBg = null;
    public Sprite m_BgSprClaimed = null;
    public Sprite m_BgSprToday = null;
    public Sprite m_BgSprWaiting = null;
    public Text m_DayText = null;
    public Text m_ItemCountText = null;
    /// <summary>
    /// A 1-based day number. AwardMgr compares it with the streak day and looks up icons at m_Day -
    /// 1.
    /// </summary>
    public int m_Day;
    public int m_ItemCount;
    public Text m_StateText = null;

    private EState mState = EState.Waiting;

    private void Start()
    {
        m_ItemCountText.text = m_ItemCount.ToString();
        m_DayText.text = StaticData.StringMgr.Get("Daily_Day" + m_Day);
    }

    public void SetState(EState state)
    {
        mState = state;
        switch(mState)
        {
            case EState.Claimed:
                m_ItemBg.sprite = m_BgSprClaimed;
                m_StateText.text = StaticData.StringMgr.Get("Daily_Claimed");
                break;
            case EState.TodayCanClaim:
                m_ItemBg.sprite = m_BgSprToday;
                m_StateText.text = StaticData.StringMgr.Get("Daily_CanClaim");
                break;
            case EState.TodayClaimed:
                m_ItemBg.sprite = m_BgSprToday;
                m_StateText.text = StaticData.StringMgr.Get("Daily_Claimed");
                break;
            case EState.Waiting:
                m_ItemBg.sprite = m_BgSprWaiting;
                m_StateText.text = StaticData.StringMgr.Get("Daily_Waiting");
                break;
        }
    }
}
