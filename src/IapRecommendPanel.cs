/*
 * Popup that offers one in-app purchase item at a time: the remove-ads item while ads are still
 * on, or the next bottle upgrade once ads are off. TryShow decides whether to open and which item
 * to show. The panel closes itself with a fade when the "AdOff" or "BottleLevelChanged" event
 * fires, or when Close is called.
 */
using UnityEngine;

/// <summary>
/// 推荐在游戏中降低广告烦扰
/// </summary>
public class IapRecommendPanel : MonoBehaviour
{
    public GameObject m_Panel;

    public ShopItem_RemoveAd m_RemoveAdItem;
    public ShopItem_UpgradeBottle m_UpgradeBottleItem;


    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        EventMgr.AddEventHandler("AdOff", ClosePage);
        EventMgr.AddEventHandler("BottleLevelChanged", ClosePage);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("AdOff", ClosePage);
        EventMgr.RemoveEventHandler("BottleLevelChanged", ClosePage);
    }


    private void ClosePage(object param)
    {
        Close();
    }

    public void TryShow()
    {
        if (this.gameObject.activeInHierarchy == true)
        {
            return;
        }

        // With ads on, iPhone always shows the remove-ads offer; other platforms show it only when
        // a rewarded ad is currently valid.
        if (AdManager.IsAdOff == false)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                this.gameObject.SetActive(true);
                m_RemoveAdItem.gameObject.SetActive(true);
                m_UpgradeBottleItem.gameObject.SetActive(false);
            }
            else if (AdManager.IsAwardedAdValid() == true)
            {
                this.gameObject.SetActive(true);
                m_RemoveAdItem.gameObject.SetActive(true);
                m_UpgradeBottleItem.gameObject.SetActive(false);   
            }
        }
        else if (AdManager.IsAwardedAdValid() == true)
        {
            int curBottleLevel = GlobalData.MagicBottleLevel;
            // The next level's ref name, for example level 2 gives "BottleLv3".
            string refName = "BottleLv" + (curBottleLevel + 1).ToString();
            var iapData = IAPManager.GetIAPData(refName);

            // Without an IAP entry for the next level's ref name, the panel stays closed.
            if(iapData != null)
            {
                this.gameObject.SetActive(true);
                m_RemoveAdItem.gameObject.SetActive(false);
                m_UpgradeBottleItem.gameObject.SetActive(true);
            }
        }
    }

    public void Close()
    {
        // The items are hidden at once, while the panel object is deactivated only after the fade
        // finishes.
        m_RemoveAdItem.gameObject.SetActive(false);
        m_UpgradeBottleItem.gameObject.SetActive(false);
        m_Panel.GetComponent<FadeOut>().StartFadeOut(delegate {
            gameObject.SetActive(false);
        });
    }
}
