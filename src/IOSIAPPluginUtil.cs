using UnityEngine;
using MiniJSON;

/// <summary>
/// Static entry points for iOS purchases.
/// </summary>
public class IOSIAPPluginUtil {

	public static void PLCreate(string[] productIdentifiers){
	}
	
	public static void PLBuy(string productIdentifier){
	}

	public static void PLRestoreIAP(){
	}
}
