/*
 * Keeps the in-app purchase catalogue for the current channel and drives purchases through the App
 * Store plugin. Start publishes the static instance and, 0.1 s later, builds a table keyed by ref
 * name and registers its product IDs with the plugin. A purchase raises a blocking mask until the
 * store reports back through OnIAPSucceeded or OnIAPFailed, which apply the item's effect and fire
 * "IapSuccess" or "IapFailed". Price events overwrite cached prices and fire "ItemPriceUpdated"
 * for the buttons.
 */
using UnityEngine;
using StaticData;
using StaticData.Data;
using System.Collections.Generic;

public class IAPManager : MonoBehaviour {

	public static IAPManager mInstance = null;

	public GameObject m_BlackMask;

    /// <summary>
    /// Holds only entries whose channel matches VersionInfo.mCurChannel; ref names must be unique
    /// within that channel, because Add throws on a duplicate key.
    /// </summary>
    private Dictionary<string, IAPData> mIapDic = new Dictionary<string, IAPData>();		// key is ref name, not iap id

    // Use this for initialization
    void Start () {
        mInstance = this;

        m_BlackMask.SetActive(false);

        EventMgr.AddEventHandler("UpdateProductPrice", UpdateProductPrice);


        // Invoke finds the method by name, so renaming InitIAP breaks this call silently.
        Invoke("InitIAP", 0.1f);

    }

    private void InitIAP()
    {
        foreach (KeyValuePair<ushort, IAPData> item in StaticDataMgr.mInstance.mIAPDataMap)
        {
            IAPData data = item.Value;
            if (data.mChanel == VersionInfo.mCurChannel)
            {
                mIapDic.Add(data.mRefName, data);
            }
        }
        // Products are registered in the order the dictionary yields its values.
        IOSIAPPluginUtil.PLCreate(new List<IAPData>(mIapDic.Values).ConvertAll(d => d.mIAPID).ToArray());
    }

	public static string GetIAPID(string refName){
        if (mInstance == null)
            return string.Empty;

		if(mInstance.mIapDic.ContainsKey(refName))
			return mInstance.mIapDic[refName].mIAPID;

		return string.Empty;
	}
	
	public static IAPData GetIAPData(string refName){
        if (mInstance == null)
            return null;

        if (mInstance.mIapDic.ContainsKey(refName))
            return mInstance.mIapDic[refName];

        return null;
	}

	/// <summary>
	/// Linear scan returning the first entry whose store ID matches, or null.
	/// </summary>
	private IAPData GetIAPDataByID(string iapID){
		foreach(KeyValuePair<string,IAPData> item in mIapDic){
			if(item.Value.mIAPID == iapID){
				return item.Value;
			}
		}
		
		return null;
	}
		
		
	public static void BuyIAP(string iapID){
        // Before Start runs there is no instance, so the buy request fails at once through the
        // same "IapFailed" event.
        if (mInstance == null) {
            EventMgr.FireEvent("IapFailed");
            return;
        }

        mInstance._BuyIAP(iapID);
    }

	// The mask stays up until the store answers (OnIAPSucceeded / OnIAPFailed).
	private void _BuyIAP(string iapID){
        m_BlackMask.SetActive(true);
        IOSIAPPluginUtil.PLBuy(iapID);
	}

	public void Restore(){
		IOSIAPPluginUtil.PLRestoreIAP();
	}
	
	/// <summary>
	/// 购买成功
	/// </summary>
	public void OnIAPSucceeded(string iapID){

		m_BlackMask.SetActive(false);
		
		// An ID that is missing from the current channel's table is reported as a failure, even
		// though the store charged it.
		IAPData data = GetIAPDataByID(iapID);
		if (data == null){
			EventMgr.FireEvent("IapFailed",iapID);
			return;
		}
		
		switch (data.mIAPFunction)
		{
		case GlobalDefine.EIAPFunction.RemoveAd:
			AdManager.SetAdOff();
			AchievementMgr.ActiveAchievement("AdRemoved");


			break;
		case GlobalDefine.EIAPFunction.Revival:
			EventMgr.FireEvent("IAPRevivalSucc");		// 复活
			break;
		case GlobalDefine.EIAPFunction.UpgradeBottle:
			GlobalData.SetBottleLevel(data.mParamID);
			break;
        case GlobalDefine.EIAPFunction.SuperFlower:
            GlobalData.AddSuperFlower(data.mParamCount, true);
            break;
        }

		// Fires for every known ID, including functions the switch does not handle.
		EventMgr.FireEvent("IapSuccess", iapID);
	}
	
	//购买失败
	public void OnIAPFailed(string iapID){
		m_BlackMask.SetActive(false);
        EventMgr.FireEvent("IapFailed",iapID);
	}
	
	public void UpdateProductPrice(object param)
	{
		
		try {
			// Expects "id|price"; for example "coins|0.99" gives ID "coins" and price 0.99. A
			// missing part or a bad number throws, and the catch below logs it.
			string[] paramArray = ((string)param).Split("|".ToCharArray());
			string iapID = paramArray[0];
			float price = float.Parse(paramArray[1]);
			
			IAPData data = GetIAPDataByID(iapID);
			
			if(data != null){
				data.mPrice = price;
				EventMgr.FireEvent("ItemPriceUpdated", null);
			}
			else{
				Debug.LogError("UpdateProductPrice: iap id not found:" + iapID);
			}
		}
		
		catch (System.Exception e) {
			Debug.LogError(e);
		}
	}
}
