/*
 * Shows queued tips one at a time on a single panel through a static instance set in Awake. The
 * static Add methods enqueue a tip and start it at once only when nothing is showing. Update
 * counts the current tip down, and OnCloseBtn moves on, whether the countdown or a button calls
 * it. ShowNext either fills the panel from the next tip or, with the queue empty, clears the
 * current tip and hides the panel, which stops the countdown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Queued tips with title, text and icon, shown one after another for a few seconds each.
/// </summary>
public class GameTipMgr : MonoBehaviour
{
    public GameObject m_TipPanel;
    public Text m_TitleText;
    public Text m_ContentText;
    public Image m_Icon;
    public float m_ShowTime = 3f;

    class Tip
    {
        public string mTitle;
        public string mContent;
        public Sprite mIcon;
        public Action mOnClose;
    }

    static GameTipMgr mInstance = null;

    Queue<Tip> mTipQueue = new Queue<Tip>();
    Tip mCurTip = null;
    float mTimeLeft = 0;

    void Awake()
    {
        mInstance = this;
        m_TipPanel.SetActive(false);
    }

    void Update()
    {
        if (mCurTip == null)
            return;

        mTimeLeft -= Time.deltaTime;
        if (mTimeLeft <= 0)
            OnCloseBtn();
    }

    public static void AddTextIconTip(string title, string content, string iconName, Action onClose = null)
    {
        AddTextIconTip(title, content, H.GetResourceSprite(iconName, "TipIcons"), onClose);
    }

    public static void AddTextIconTip(string title, string content, Sprite icon, Action onClose = null)
    {
        // With no instance awake yet the tip is dropped, not kept for later.
        if (mInstance == null)
            return;

        mInstance.mTipQueue.Enqueue(new Tip { mTitle = title, mContent = content, mIcon = icon, mOnClose = onClose });
        if (mInstance.mCurTip == null)
            mInstance.ShowNext();
    }

    public static void AddTextTip(string title, string text)
    {
        AddTextIconTip(title, text, (Sprite)null);
    }

    void ShowNext()
    {
        if (mTipQueue.Count == 0)
        {
            mCurTip = null;
            m_TipPanel.SetActive(false);
            return;
        }

        mCurTip = mTipQueue.Dequeue();
        mTimeLeft = m_ShowTime;
        m_TitleText.text = mCurTip.mTitle;
        m_ContentText.text = mCurTip.mContent;
        m_Icon.sprite = mCurTip.mIcon;
        m_Icon.gameObject.SetActive(mCurTip.mIcon != null);
        m_TipPanel.SetActive(true);
        Debug.Log("Tip: " + mCurTip.mTitle + " - " + mCurTip.mContent);
    }

    public void OnCloseBtn()
    {
        if (mCurTip == null)
            return;

        // The callback is read before ShowNext replaces mCurTip and is run after it, so a callback
        // that adds a tip when the queue is empty finds no current tip and shows the new one at
        // once.
        Action onClose = mCurTip.mOnClose;
        ShowNext();
        onClose?.Invoke();
    }
}
