/*
 * Level-pass reward page: Show sets the super flower count (at least 1) and a finish callback. The
 * player then claims that count, or five times it after watching a rewarded ad. Either way Close
 * plays the closing animation and, 0.8 seconds later, runs the callback and hides the page.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPassPage : MonoBehaviour
{
    public Text m_CountText;

    public Button m_DoubleClaimButton;
    public GameObject m_AdFailedTip;

    public Animation m_Animation;

    int mSuperFlowerCount;
    System.Action mFinishAction;

    float mCheckAdTime = 0;

    // Use this for initialization
    void Start()
    {

    }

    public void Show(int superFlowerCount, System.Action finishAction)
    {
        mSuperFlowerCount = Mathf.Max(1, superFlowerCount);
        mFinishAction = finishAction;

        m_CountText.text = mSuperFlowerCount.ToString();
    }

    void Update()
    {
        // Time builds up between ad checks; while no rewarded ad is valid, the boosted claim
        // button is disabled and the failure tip is shown.
        mCheckAdTime += Time.deltaTime;

        //每0.5秒检查一次广告的有效性
        if(mCheckAdTime >= 0.5f)
        {
            mCheckAdTime = 0;
            if (AdManager.IsAwardedAdValid() == true)
            {
                m_AdFailedTip.SetActive(false);
                m_DoubleClaimButton.interactable = true;
            }
            else
            {
                m_AdFailedTip.SetActive(true);
                m_DoubleClaimButton.interactable = false;
            }
        }
    }

    public void OnClaimBtn()
    {
        GlobalData.AddSuperFlower(mSuperFlowerCount, true);
        Close();
    }
    public void OnDoubleClaimBtn()
    {
        // Guards against a click that lands between checks after the ad stopped being valid.
        if(AdManager.IsAwardedAdValid() == false)
        {
            return;
        }
        AdManager.ShowAwardedAd(delegate {
            GlobalData.AddSuperFlower(mSuperFlowerCount * 5, true);
            Close();
        }, null, "LevelPassDoubleClaim");
    }

    void Close()
    {
        m_Animation.Play("LevelPassPageClose");
        Invoke("_Close", 0.8f);
    }

    void _Close()
    {
        if (mFinishAction != null)
        {
            mFinishAction();
        }

        gameObject.SetActive(false);
    }
}
