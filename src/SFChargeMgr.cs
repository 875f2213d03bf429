/*
 * Shows and hides an animated panel for getting more super flowers; GardenMgr opens it through the
 * static Show when a cost can't be paid. Opening fades a black mask to 0.8 alpha and reveals the
 * items one by one, closing reverses this, and mAnimating keeps the two coroutines from
 * overlapping. While the panel is visible, Update checks once a second whether a rewarded ad is
 * available and shows a tip when it is not.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using StaticData;

public class SFChargeMgr : MonoBehaviour
{
    public GameObject m_ChargePanel;

    public GameObject m_AdNotAvailableTip;

    bool mAnimating = false;

    public Image m_BlackMask;
    public GameObject[] m_Items;
    public GameObject m_ReturnButton;

    static SFChargeMgr mInstance = null;
    
    // Use this for initialization
    void Awake()
    {
        mInstance = this;
    }

    void Start ()
    {
        m_ChargePanel.SetActive(false);

        mAnimating = false;
    }
    
    /// <summary>
    /// Seconds until the next ad check; it starts at 0, so the first visible frame checks at once.
    /// </summary>
    float mCheckAdInterval;

    // Update is called once per frame
    void Update()
    {
        if (m_ChargePanel.activeInHierarchy)
        {
            mCheckAdInterval -= Time.deltaTime;
            if (mCheckAdInterval <= 0)
            {
                m_AdNotAvailableTip.SetActive(!AdManager.IsAwardedAdValid());
                mCheckAdInterval = 1;
            }
        }
    }

    public static void Show()
    {
        if (mInstance == null)
        {
            return;
        }

        if (mInstance.m_ChargePanel.activeInHierarchy)
        {
            return;
        }

        if (mInstance.mAnimating)
        {
            return;
        }

        mInstance.StartCoroutine(mInstance._ShowWithAnimation());
    }

    IEnumerator _ShowWithAnimation()
    {
        if (mAnimating)
        {
            yield break;
        }

        mAnimating = true;

        //打开根节点
        m_ChargePanel.SetActive(true);

        //黑色遮罩淡入
        Color maskColor = m_BlackMask.color;
        maskColor.a = 0;
        m_BlackMask.color = maskColor;

        //刚开始隐藏掉
        for (int i = 0; i < m_Items.Length; ++i)
        {
            m_Items[i].SetActive(false);
        }
        m_ReturnButton.SetActive(false);

        while (maskColor.a < 0.8f)
        {
            maskColor.a += Time.deltaTime * 3;
            m_BlackMask.color = maskColor;
            yield return null;
        }

        //一个个交错出来
        for (int i = 0; i < m_Items.Length; ++i)
        {
            m_Items[i].SetActive(true);
            yield return new WaitForSeconds(0.03f);
        }
        yield return new WaitForSeconds(0.1f);
        m_ReturnButton.SetActive(true);

        mAnimating = false;
    }

    /// <summary>
    /// Hides the return button first, then the items from last to first at 0.03 s each, then fades
    /// the mask before hiding the panel.
    /// </summary>
    IEnumerator _CloseWithAnimation()
    {
        if (mAnimating)
        {
            yield break;
        }
        if (!m_ChargePanel.activeInHierarchy)
        {
            yield break;
        }

        mAnimating = true;

        m_ReturnButton.SetActive(false);
        yield return new WaitForSeconds(0.1f);

        //一个个隐藏掉
        for (int i = m_Items.Length - 1; i >= 0; --i)
        {
            m_Items[i].SetActive(false);
            yield return new WaitForSeconds(0.03f);
        }

        //黑色遮罩淡出
        Color maskColor = m_BlackMask.color;
        while (maskColor.a > 0)
        {
            maskColor.a -= Time.deltaTime * 3;
            m_BlackMask.color = maskColor;
            yield return null;
        }

        //隐藏界面
        m_ChargePanel.SetActive(false);

        mAnimating = false;
    }

    public void OnReturnButton()
    {
        // Has no guard of its own; _CloseWithAnimation exits by itself while animating or when the
        // panel is hidden.
        StartCoroutine(_CloseWithAnimation());
    }
}
