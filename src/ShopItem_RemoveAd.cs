using UnityEngine;

/// <summary>
/// Offer of the ad removal purchase.
/// </summary>
public class ShopItem_RemoveAd : MonoBehaviour
{
    public void OnBuyBtn()
    {
        IAPManager.BuyIAP(IAPManager.GetIAPID("RemoveAd"));
    }
}
