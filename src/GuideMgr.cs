using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using StaticData;

/// <summary>
/// Shows guide texts one at a time; a guide asked for while another is open waits its turn.
/// </summary>
public class GuideMgr : MonoBehaviour
{
    public GameObject m_GuidePanel;
    public Text m_GuideText;

    static GuideMgr mInstance = null;

    Queue<KeyValuePair<string, Action>> mGuideQueue = new Queue<KeyValuePair<string, Action>>();
    Action mFinishAction = null;

    void Awake()
    {
        mInstance = this;
        m_GuidePanel.SetActive(false);
        SceneManager.activeSceneChanged += OnSceneChanged;
    }

    // A guide belongs to its scene: an open one, its finish action and the queue go when the scene changes.
    void OnSceneChanged(Scene from, Scene to)
    {
        mGuideQueue.Clear();
        mFinishAction = null;
        m_GuidePanel.SetActive(false);
    }

    public static void ShowGuide(string name, Action onFinish = null)
    {
        if (mInstance == null)
            return;

        mInstance.mGuideQueue.Enqueue(new KeyValuePair<string, Action>(name, onFinish));
        if (!mInstance.m_GuidePanel.activeSelf)
            mInstance.ShowNext();
    }

    public static bool CanShowGuide(string name)
    {
        return !CryptoPrefs.GetBool("guide_" + name, false);
    }

    void ShowNext()
    {
        if (mGuideQueue.Count == 0)
        {
            m_GuidePanel.SetActive(false);
            return;
        }

        var guide = mGuideQueue.Dequeue();
        mFinishAction = guide.Value;
        m_GuideText.text = StringMgr.Get(guide.Key);
        m_GuidePanel.SetActive(true);

        CryptoPrefs.SetBool("guide_" + guide.Key, true);
        CryptoPrefs.Save();
    }

    public void OnCloseBtn()
    {
        Action finishAction = mFinishAction;
        mFinishAction = null;
        ShowNext();
        finishAction?.Invoke();
    }
}
