// Stand-in for the native iOS App Store purchase plugin behind IOSIAPPluginUtil. Every purchase is
// answered unpaid ("OnIAPFailed" with the product id to the IAPManager object, by Unity's message
// path). Only a test's own call to SetAnswerPaidForTest makes it answer paid ("OnIAPSucceeded").
using System.Collections.Generic;
using UnityEngine;

public static class AppStorePlugin
{
    private static HashSet<string> sProductIds = new HashSet<string>();
    private static bool sAnswerPaid;

    public static void CreateProducts(string[] productIds)
    {
        sProductIds = new HashSet<string>(productIds);
    }

    public static void Buy(string productId)
    {
        bool paid = sAnswerPaid && sProductIds.Contains(productId);
        Debug.Log("AppStore: purchase of " + productId + (paid ? " paid" : " not paid"));
        GameObject.Find("IAPManager").SendMessage(paid ? "OnIAPSucceeded" : "OnIAPFailed", productId);
    }

    public static void RestorePurchases()
    {
        Debug.Log("AppStore: restore found no purchases");
    }

    // For tests only: nothing in the game or the example calls this.
    public static void SetAnswerPaidForTest(bool paid)
    {
        sAnswerPaid = paid;
    }
}
