/*
 * Runs the daily login reward dialog. On start it compares the stored last reward date with today.
 * If a reward was already given today, it goes straight to the Menu scene. Otherwise it moves the
 * streak on, marks the day icons, and saves today's date and day number at once, before anything
 * is claimed. The player claims either the plain amount or, after a rewarded ad, five times that
 * amount. Both paths go through AddItemProcess, which grants the flowers and loads Menu. While no
 * ad is ready, Update checks again every half second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class AwardMgr : MonoBehaviour
{
    public GameObject m_AwardDialog = null;
    public AwardDayIcon[] m_AwardDayIconList = null;
    public Button m_ClaimButton = null;
    public Button m_DoubleClaimButton = null;
	public GameObject m_AdFailedTip = null;

    private int mItemCount = 0;
    private int mCurDayNumber = 0;

	private bool mNeedCheckAdLoad = false;
	private float mCheckAdTime = 0;

    // Use this for initialization
    void Start()
    {  
        if (GameObject.Find("GlobalObjs") == null)
            return;
        
        m_AwardDialog.SetActive(false);

        int lastAwardYear = CryptoPrefs.GetInt("LastAward_Year", 2000);
        int lastAwardMonth = CryptoPrefs.GetInt("LastAward_Month", 1);
        int lastAwardDay = CryptoPrefs.GetInt("LastAward_Day", 1);
        int lastAwardDayNumber = CryptoPrefs.GetInt("LastAwardDayNumber", 0);
        // Once the streak has reached the last icon, it wraps to 0, so the cycle starts again at
        // day 1.
        if (lastAwardDayNumber >= m_AwardDayIconList.Length)
            lastAwardDayNumber = 0;

        System.DateTime lastDate = new System.DateTime(lastAwardYear, lastAwardMonth, lastAwardDay);
        System.DateTime curDate = System.DateTime.Now;
        if (lastDate.Year == curDate.Year && lastDate.Month == curDate.Month && lastDate.Day == curDate.Day)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
            return;
        }

        m_AwardDialog.SetActive(true);

        // The stored date is at midnight, so a reward yesterday gives a span of one day plus some
        // hours. The streak goes on only if span.Days is below 2. For example, stored day 3
        // claimed yesterday gives today day 4: icons 1 to 3 show Claimed, icon 4 shows
        // TodayCanClaim, and the amount comes from icon index 3.
        System.TimeSpan span = curDate - lastDate;
        if(span.Days >= 2)
        {
            lastAwardDayNumber = 0;
        }
        
        mCurDayNumber = lastAwardDayNumber + 1;
        LoadDayIcons(lastAwardDayNumber, mCurDayNumber);

        lastAwardDayNumber++;
        mItemCount =  m_AwardDayIconList[lastAwardDayNumber - 1].m_ItemCount;
        m_ClaimButton.interactable = true;
        m_DoubleClaimButton.interactable = AdManager.IsAwardedAdValid();
		m_AdFailedTip.SetActive(!AdManager.IsAwardedAdValid());
		if(m_DoubleClaimButton.interactable == false)
		{
			mNeedCheckAdLoad = true;
		}

		// Progress is saved as the dialog opens. Reopening the scene later today goes straight to
		// Menu, whether or not a claim button was pressed.
		CryptoPrefs.SetInt("LastAward_Year", curDate.Year);
        CryptoPrefs.SetInt("LastAward_Month", curDate.Month);
        CryptoPrefs.SetInt("LastAward_Day", curDate.Day);
        CryptoPrefs.SetInt("LastAwardDayNumber", lastAwardDayNumber);
        CryptoPrefs.Save();
    }

	/// <summary>
	/// Polls the ad state every 0.5 seconds. Polling stops once the double button becomes usable or
	/// either claim button is pressed.
	/// </summary>
	void Update()
	{
		if(mNeedCheckAdLoad == true)
		{
			mCheckAdTime += Time.deltaTime;
			if(mCheckAdTime > 0.5f)
			{
                m_DoubleClaimButton.interactable = AdManager.IsAwardedAdValid();
				m_AdFailedTip.SetActive(!AdManager.IsAwardedAdValid());
				if(m_DoubleClaimButton.interactable == false)
				{
					mNeedCheckAdLoad = true;
				}
				else
				{
					mNeedCheckAdLoad = false;
				}
				mCheckAdTime = 0;
			}
		}
	}

    public void OnClaimBtn()
    {
		mNeedCheckAdLoad = false;

        m_ClaimButton.interactable = false;
        m_DoubleClaimButton.interactable = false;
        StartCoroutine(AddItemProcess(mCurDayNumber, mItemCount));
    }

    /// <summary>
    /// The fivefold grant starts only from the ad's reward callback. If no ad is ready by now, the
    /// plain amount is granted instead.
    /// </summary>
    public void OnDoubleClaimBtn()
    {
		mNeedCheckAdLoad = false;

        m_ClaimButton.interactable = false;
        m_DoubleClaimButton.interactable = false;
        if (AdManager.IsAwardedAdValid())
        {
            AdManager.ShowAwardedAd(() =>
            {
                StartCoroutine(AddItemProcess(mCurDayNumber, mItemCount * 5));
            }, null, "DailyAwardsDoubleClaim");
        }   
        else
        {
            StartCoroutine(AddItemProcess(mCurDayNumber, mItemCount));
        }
    }

    private void LoadDayIcons(int lastDayNumber, int curDayNumber)
    {
        foreach (AwardDayIcon icon in m_AwardDayIconList)
        {
            if (icon.m_Day <= lastDayNumber)
            {
                icon.SetState(AwardDayIcon.EState.Claimed);
            }
            else if (icon.m_Day == lastDayNumber + 1)
            {
                icon.SetState(AwardDayIcon.EState.TodayCanClaim);
            }
            else if (icon.m_Day == lastDayNumber)
            {
                icon.SetState(AwardDayIcon.EState.TodayClaimed);
            }
            else
            {
                icon.SetState(AwardDayIcon.EState.Waiting);
            }
        }
    }

    /// <summary>
    /// The day number is 1-based. A number outside the icon list returns before any grant or scene
    /// change. Otherwise the icon swells briefly, the flowers are added, and Menu loads two seconds
    /// later.
    /// </summary>
    IEnumerator AddItemProcess(int dayNumber, int itemCount)
    {
        if (dayNumber < 1 || dayNumber > m_AwardDayIconList.Length)
            yield break;

        AwardDayIcon dayIcon = m_AwardDayIconList[dayNumber - 1];

        iTween.ScaleTo(dayIcon.gameObject, 1.1f * Vector3.one, 0.2f);
        yield return new WaitForSeconds(0.25f);
        GlobalData.AddSuperFlower(itemCount, true);
        iTween.ScaleTo(dayIcon.gameObject, Vector3.one, 0.2f);
        yield return new WaitForSeconds(2);
        
        SceneLoader.LoadScene("Menu", string.Empty);
    }
}
