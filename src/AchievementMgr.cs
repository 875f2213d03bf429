/*
 * Tracks achievement progress for the player and stores it in CryptoPrefs. Each Achievement wraps
 * one static AchievementData row and keeps two stored flags: achieved and unread. AchievementMgr
 * is a scene singleton that builds one Achievement per row of the static data map, keyed by
 * mRefName. The rest of the game reaches it through static methods. ActiveAchievement unlocks an
 * achievement, fires the unread event, shows a tip and plays a sound. The page lists achievements
 * through GetSortedList. ReadAll clears every unread flag and fires the same event with false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StaticData.Data;
using StaticData;

public class Achievement
{
    public string mName = string.Empty;
    public AchievementData mData = null;
    public bool mAchieved = false;
	public bool mUnread = false;

    /// <summary>
    /// Loads the two stored flags under the keys "achv_" and "achv_unrd_" plus mRefName, so each
    /// achievement's progress depends on that name. With an empty name, both flags stay false and
    /// nothing is read.
    /// </summary>
    public Achievement(AchievementData data)
    {
        mData = data;
        mName = data.mRefName;
        if (mName == string.Empty || mData == null)
            return;

        mAchieved = CryptoPrefs.GetBool("achv_" + mName, false);
		mUnread = CryptoPrefs.GetBool("achv_unrd_"+mName, false);
    }

    /// <summary>
    /// Pass false to batch several saves and call CryptoPrefs.Save once afterwards, as ReadAll
    /// does.
    /// </summary>
    public void Save(bool saveToFile = true)
    {
        if (mName == string.Empty || mData == null)
            return;

        CryptoPrefs.SetBool("achv_" + mName, mAchieved);
		CryptoPrefs.SetBool("achv_unrd_" + mName, mUnread);
        if (saveToFile)
            CryptoPrefs.Save();
    }

    /// <summary>
    /// Unlocking also marks the achievement unread, so it gets a red dot and moves to the top of
    /// GetSortedList until ReadAll runs. Calling this again on an unlocked achievement does
    /// nothing.
    /// </summary>
    public void Active()
    {
        if (!mAchieved)
        {
            mAchieved = true;
			mUnread = true;
            Save(true);
        }
    }

    public Sprite GetIcon()
    {
        if (mData == null)
            return null;

        return H.GetResourceSprite(mData.mIconName, "AchievementIcons");
    }

    public string GetTitle()
    {
        if (mData == null)
            return string.Empty;

        return StringMgr.Get(mData.mTitle);
    }

    public string GetDesc()
    {
        if (mData == null)
            return string.Empty;

        return StringMgr.Get(mData.mDesc);
    }
}

public class AchievementMgr : MonoBehaviour
{
    public AchievementPage m_AchievementPage = null;
    private Dictionary<string, Achievement> mAchievementDic = new Dictionary<string, Achievement>();

    private static AchievementMgr mInstance = null;
    
    /// <summary>
    /// Load is invoked by name after 0.01 seconds instead of being called here. Until it runs, the
    /// dictionary is empty, so ActiveAchievement logs an error and GetAchievement returns null.
    /// </summary>
    void Start()
	{
        mInstance = this;

        m_AchievementPage.gameObject.SetActive(false);
        Invoke("Load", 0.01f);
    }

    void Update()
    {
    }
    
    /// <summary>
    /// Builds the lookup again from the static data map each time. Dictionary.Add throws if two
    /// rows share the same mRefName.
    /// </summary>
    private void Load()
    {
        mAchievementDic.Clear();
        Dictionary<ushort, AchievementData> masterDataMap = StaticDataMgr.mInstance.mAchievementDataMap;
        foreach (var v in masterDataMap)
        {
            AchievementData data = v.Value;
            Achievement achievement = new Achievement(data);
            mAchievementDic.Add(achievement.mName, achievement);
        }
    }

    public static void ActiveAchievement(string name)
    {
        if (mInstance == null)
            return;

        mInstance._ActiveAchievement(name);
    }
    /// <summary>
    /// Names missing from the dictionary only log an error. Achievements that are already unlocked
    /// return early, so the event, tip and sound happen once per achievement.
    /// </summary>
    private void _ActiveAchievement(string name)
    {
        if (!mAchievementDic.ContainsKey(name))
        {
            Debug.LogError("AchievementMgr.ActiveAchievement : No achievement named:" + name);
            return;
        }

        Achievement achievement = mAchievementDic[name];
        if (achievement.mAchieved)
            return;

        achievement.Active();
        EventMgr.FireEvent("AchievementUnreadStateChagned", true);

        string tipTitle = StringMgr.Get("GetAchievementTitle");
        string tipContent = achievement.GetTitle();
        Sprite tipIcon = achievement.GetIcon();
        GameTipMgr.AddTextIconTip(tipTitle, tipContent, tipIcon, null);
        SoundMgr.PlaySoundEffect("Achievement", 1.0f);
    }

    public static void ShowAchievementPage()
    {
        if (mInstance == null)
            return;
        mInstance.m_AchievementPage.gameObject.SetActive(true);
    }

    public static Achievement GetAchievement(string refName)
    {
        if (mInstance == null)
            return null;

        if (!mInstance.mAchievementDic.ContainsKey(refName))
            return null;
            
        return mInstance.mAchievementDic[refName];
    }

    /// <summary>
    /// Walks the static data map, not the dictionary, and pulls each entry from the manager. Unread
    /// items are inserted at index 0 and the rest are appended. For example, a map order of A
    /// (unread), B, C (unread) gives C, A, B: unread items come first in reverse order.
    /// </summary>
    public static List<Achievement> GetSortedList()
    {
        List<Achievement> list = new List<Achievement>();
        Dictionary<ushort, AchievementData> masterDataMap = StaticDataMgr.mInstance.mAchievementDataMap;
        foreach (var v in masterDataMap)
        {
            AchievementData data = v.Value;
            Achievement achievement = GetAchievement(data.mRefName);
            if (achievement == null)
            {
                Debug.LogError("AchievementPage.ShowProcess:No achievement named:" + data.mRefName);
                continue;
            }

			if(achievement.mUnread)
				list.Insert(0, achievement);
			else
				list.Add(achievement);
        }

		return list;
    }

	/// <summary>
	/// Each flag is saved with saveToFile false, then CryptoPrefs.Save is called once for the whole
	/// batch. The event with false lets listeners clear their unread markers.
	/// </summary>
	public static void ReadAll()
	{
		if (mInstance == null)
			return;

		foreach(KeyValuePair<string, Achievement> kv in mInstance.mAchievementDic)
		{
			Achievement achievement = kv.Value;
			if(achievement.mUnread)
			{
				achievement.mUnread = false;
				achievement.Save(false);
			}
		}
		CryptoPrefs.Save();
		
		EventMgr.FireEvent("AchievementUnreadStateChagned", false);
	}

	/// <summary>
	/// Scans every achievement and stops at the first unread one. It returns false while no manager
	/// exists.
	/// </summary>
	public static bool HasUnreadItems
	{
		get
		{
			if (mInstance == null)
				return false;

			foreach (KeyValuePair<string, Achievement> kv in mInstance.mAchievementDic)
			{
				Achievement achievement = kv.Value;
				if (achievement.mUnread)
					return true;
			}

			return false;
		}
	}
}
