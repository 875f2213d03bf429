using UnityEngine;

/// <summary>
/// Thin static forwarders from the IAP manager to AppStorePlugin calls, one for each operation.
/// </summary>
public class IOSIAPPluginUtil {

	public static void PLCreate(string[] productIdentifiers){
		AppStorePlugin.CreateProducts(productIdentifiers);
	}
	
	public static void PLBuy(string productIdentifier){
		AppStorePlugin.Buy(productIdentifier);
	}

	public static void PLRestoreIAP(){
		AppStorePlugin.RestorePurchases();
	}
}
