/*
 * Fills the achievement scroll list each time the page is enabled and clears it on close.
 * ShowProcess reuses the sample row as row 0 and clones more rows as needed, stacking each one
 * below the last. It loads the rows in the order of AchievementMgr.GetSortedList, then sizes the
 * scroll content and shows an "achieved / total" count. ClosePage hides the rows, fades the page
 * out and marks every achievement as read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPage : MonoBehaviour
{
    public ScrollRect m_ScrollView = null;
    public Transform m_ContentRoot = null;
    public Text m_Count = null;
    public AchievementItem m_AchievementItemSample = null;

    /// <summary>
    /// Rows are kept across openings and reused. The list only grows, and its first entry is always
    /// the sample row.
    /// </summary>
    private List<AchievementItem> mItemList = new List<AchievementItem>();

    void Start()
    {
    }

    void OnEnable()
    {
        StartCoroutine(ShowProcess());
    }

    /// <summary>
    /// All rows are hidden, and vertical scrolling stays off until the layout and count are done.
    /// </summary>
    IEnumerator ShowProcess()
    {
        if (mItemList.Count == 0)
            mItemList.Add(m_AchievementItemSample);
        foreach (AchievementItem item in mItemList)
        {
            item.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.4f);
        m_Count.text = string.Empty;
        m_ScrollView.verticalNormalizedPosition = 1.0f;
        m_ScrollView.vertical = false;

        RectTransform sampleRectTrans = m_AchievementItemSample.transform as RectTransform;
        float itemHeight = sampleRectTrans.rect.height;
        // The margin is the distance from the top of the content to the top edge of the sample
        // row. For example, a row 100 high at anchored y -70 gives a margin of |-70 + 50| = 20 and
        // a gap of 10. The second row is then placed at -180.
        float margin = Mathf.Abs(sampleRectTrans.anchoredPosition.y + itemHeight / 2);
        float itemSpace = 0.1f * itemHeight;
        Vector2 lastItemPos = sampleRectTrans.anchoredPosition;
        int totalCount = 0;
        int achievedCount = 0;
        List<Achievement> list = AchievementMgr.GetSortedList();
        foreach (Achievement achievement in list)
        {
            if (mItemList.Count <= totalCount)
            {
                AchievementItem newItem = Object.Instantiate(m_AchievementItemSample);
                mItemList.Add(newItem);
                newItem.name = "achievement" + totalCount;
                RectTransform newItemRectTrans = newItem.transform as RectTransform;
                newItemRectTrans.SetParent(m_ContentRoot);
                newItemRectTrans.localScale = sampleRectTrans.localScale;
                newItemRectTrans.offsetMax = sampleRectTrans.offsetMax;
                newItemRectTrans.offsetMin = sampleRectTrans.offsetMin;
                lastItemPos.y -= (itemHeight + itemSpace);
                newItemRectTrans.anchoredPosition = lastItemPos;
            }

            AchievementItem item = mItemList[totalCount];
            item.gameObject.SetActive(true);
            item.LoadAchievement(achievement);
            ++totalCount;

            if (achievement.mAchieved)
                achievedCount++;

            // Yields after every fifth row so that building a long list is spread over several
            // frames.
            if (totalCount % 5 == 0)
                yield return null;
        }

        // The height counts every row in mItemList, not only those filled this time. For example,
        // 3 rows of 100 with a 10 gap and a 20 margin give 40 + 300 + 20 = 360.
        float contentHeight = margin*2 + mItemList.Count * itemHeight + (mItemList.Count - 1) * itemSpace;
        m_ScrollView.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
        m_ScrollView.verticalNormalizedPosition = 1.0f;
        m_Count.text = achievedCount.ToString() + " / " + totalCount.ToString();
        m_ScrollView.vertical = true;
    }

    public void ClosePage()
    {
        StartCoroutine(_CloseProcess());
    }

    /// <summary>
    /// Only the first ten rows wait 0.01 seconds each, so the staggered hide lasts about 0.1
    /// seconds however long the list is. ReadAll runs as soon as the fade starts, not when it
    /// finishes.
    /// </summary>
    IEnumerator _CloseProcess()
    {
        for (int i = 0; i < mItemList.Count; ++i)
        {
            AchievementItem item = mItemList[i];
            item.gameObject.SetActive(false);
            if (i < 10)
                yield return new WaitForSeconds(0.01f);
        }

        GetComponent<FadeOut>().StartFadeOut(() => 
        {
            this.gameObject.SetActive(false);
        });

        AchievementMgr.ReadAll();
    }
}
