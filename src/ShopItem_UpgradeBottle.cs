using UnityEngine;

/// <summary>
/// Offer of the purchase of the next magic bottle level.
/// </summary>
public class ShopItem_UpgradeBottle : MonoBehaviour
{
    public void OnBuyBtn()
    {
        IAPManager.BuyIAP(IAPManager.GetIAPID("BottleLv" + (GlobalData.MagicBottleLevel + 1)));
    }
}
