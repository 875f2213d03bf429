/*
 * Handles one entry in the charge panel. A free entry grants FREE_FLOWER_COUNT super flowers
 * through a rewarded ad, and Update re-checks ad availability for its Watch button once a second.
 * A paid entry reads its price and flower count from IAP data found by m_IAPRefName, and buys by
 * that data's IAP ID.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticData;


public class SFPackItem : MonoBehaviour
{
    //免费项目否
    public bool m_IsFree;

    public Button m_WatchBtn;

    public string m_IAPRefName;
    //花朵数量
    public Text m_SuperFlowerCountText;

    public Text m_PriceText;

    const  int              FREE_FLOWER_COUNT = 15;

    /// <summary>
    /// Stays null for free entries and when the lookup fails, and OnBuyButton then does nothing.
    /// </summary>
    StaticData.Data.IAPData mIapData;

    float mCheckAdInterval;

    // Use this for initialization
    void Start ()
    {
        if (m_IsFree)
        {
            m_SuperFlowerCountText.text = FREE_FLOWER_COUNT.ToString();
            m_WatchBtn.interactable = AdManager.IsAwardedAdValid();
        }
        else
        {
            mIapData = IAPManager.GetIAPData(m_IAPRefName);
            if (mIapData == null)
            {
                Debug.LogError("No IapData with ref name " + m_IAPRefName);
                return;
            }
            m_PriceText.text = mIapData.mPrice.ToString();
            m_SuperFlowerCountText.text = mIapData.mParamCount.ToString();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (m_IsFree)
        {
            mCheckAdInterval -= Time.deltaTime;
            if (mCheckAdInterval <= 0)
            {
                m_WatchBtn.interactable = AdManager.IsAwardedAdValid();
                mCheckAdInterval = 1;
            }
        }
    }

    public void OnBuyButton()
    {
        if (mIapData == null)
        {
            return;
        }

        // Entries whose ref name is empty are not bought.
        if (mIapData.mRefName == string.Empty)
        {
            return;
        }

        //购买
        IAPManager.BuyIAP(mIapData.mIAPID);
    }

    public void OnWatchButton()
    {
        if (!m_IsFree)
        {
            return;
        }

        if (!AdManager.IsAwardedAdValid())
        {
            return;
        }
        
        AdManager.ShowAwardedAd(
        delegate
        {
            // The flowers are added inside the callback given to ShowAwardedAd, not when the
            // button is pressed.
            GlobalData.AddSuperFlower(FREE_FLOWER_COUNT, true);
        },
        null, "FreeSuperFlower");
    }
}
