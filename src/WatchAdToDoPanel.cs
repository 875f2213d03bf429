using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 广告面板逻辑
/// </summary>
public class WatchAdToDoPanel : MonoBehaviour {
    public Button m_WatchAdBtn;           // 观看视频广告按钮
    public GameObject m_AdLoadFailedText; // 视频广告加载失败提示文本
    public Animation m_AdBtnGlowAnim;     // 广告按钮发光动画

    private Action mRewardAction;        // 奖励视频广告 Action
    private Action mCancelAction;        // 取消（广告存在但未播放完成）Action
    private string mSituation;           // 统计用的广告场景

    void Start() {
    }

    // OnEnable 每次激活时会调用
    void OnEnable() {
        // 初始化为默认状态
        m_WatchAdBtn.interactable = true;
        m_AdLoadFailedText.SetActive(false);
        // Polling starts only 0.8 s after each enable and then repeats every 0.5 s, so the button
        // stays clickable and the failure text stays hidden until the first check. The poller of an
        // earlier enable is cancelled first, so repeated enables keep one.
        CancelInvoke("UpdateAdButtonState");
        InvokeRepeating("UpdateAdButtonState", 0.8f, 0.5f);
    }

    /**
     * 在游戏中显示面板
     */
    public void Show(Action rewardAction, Action cancelAction, string situation) {
        // Activating first triggers OnEnable, which resets the button state before the callbacks
        // are stored.
        gameObject.SetActive(true);
        this.mRewardAction = rewardAction;
        this.mCancelAction = cancelAction;
        this.mSituation = situation;
    }

    /// <summary>
    /// 更新广告按钮状态（可用 / 加载失败）
    /// </summary>
    private void UpdateAdButtonState() {
        if (AdManager.IsAwardedAdValid()) {
            m_WatchAdBtn.interactable = true;
            m_AdLoadFailedText.SetActive(false);
            m_AdBtnGlowAnim.Play("AdBtnGlow");
        } else {
            m_WatchAdBtn.interactable = false;
            m_AdLoadFailedText.SetActive(true);
            m_AdBtnGlowAnim.Stop();
        }
    }

    /// <summary>
    /// 看视频广告获得奖励按钮
    /// </summary>
    public void OnWatchAdBtn() {
        // Checks again on click, because the ad may have gone invalid since the last poll.
        if (!AdManager.IsAwardedAdValid()) {
            return;
        }
        // 禁用按钮防止重复点击
        m_WatchAdBtn.interactable = false;
        AdManager.ShowAwardedAd(
            () => {
                // 回调：观看完成（奖励）
                mRewardAction?.Invoke();
                ClosePanel();
            },
            () => {
                // 回调：广告未播放完成
                mCancelAction?.Invoke();
                ClosePanel();
            },
            mSituation
        );
    }

    /// <summary>
    /// 关闭按钮点击
    /// </summary>
    public void OnCloseBtn() {
        mCancelAction?.Invoke();
        ClosePanel();
    }

    public void ClosePanel() {
        m_AdBtnGlowAnim.Stop();
        FadeOut fadeOut = GetComponent<FadeOut>();
        // Without a FadeOut component the panel never deactivates, and the polling keeps running.
        if (fadeOut != null) {
            fadeOut.StartFadeOut(() => {
                gameObject.SetActive(false);
            });
        }
    }
}
