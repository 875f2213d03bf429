/*
 * A shop button for one in-app purchase, picked by its ref name. Start fills in its price and
 * count text. It refreshes again on each "ItemPriceUpdated" event fired while the button is
 * enabled. A click starts a purchase of the item's store ID. SetEnable greys out and locks the
 * whole child tree.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticData;
using StaticData.Data;

/// <summary>
/// The ref name is looked up through IAPManager, whose table fills in a delayed call after its own
/// Start, so early lookups may return null.
/// </summary>
public class IAPItemButton : MonoBehaviour {

    [Tooltip("Iap引用名称，查询Iap.xml表")]
    public string m_IapRefName;
    public Text m_ItemCountText;
    public Text m_ItemPriceText;

	// Use this for initialization
	void Start () {
        RefreshInfo();
    }

    void OnEnable() {
        // The handler is registered only while enabled, so a hidden button misses price updates
        // until Start or another update refreshes it.
        EventMgr.AddEventHandler("ItemPriceUpdated", OnItemPriceUpdated);
	}

	void OnDisable() {

        EventMgr.RemoveEventHandler("ItemPriceUpdated", OnItemPriceUpdated);

    }

	/// <summary>
	/// Click this instance.
	/// </summary>
	public void OnClick(){

		// An unknown ref name, or an IAPManager that has not started, makes the click do nothing.
		IAPData iapData = IAPManager.GetIAPData (m_IapRefName);
		if (iapData != null) {
			IAPManager.BuyIAP (iapData.mIAPID);
		}
	}

	public void OnItemPriceUpdated(object param){
		RefreshInfo ();
	}

	/// <summary>
	/// Returns with the text untouched when the data is not found yet.
	/// </summary>
	private void RefreshInfo(){
		IAPData iapData = IAPManager.GetIAPData (m_IapRefName);
		if (iapData == null)
			return;
        if (m_ItemPriceText != null){
			m_ItemPriceText.text = iapData.mPrice.ToString();
		}
		if (m_ItemCountText != null){
			m_ItemCountText.text = iapData.mParamCount.ToString();
		}

	}

	public void SetEnable(bool enable){

		//按钮设置
		SetEnable (gameObject, enable);
        Debug.Log("SetEnable:" + enable);
    }

	/// <summary>
	/// Recurses over every descendant so that nested icons and labels are tinted along with the
	/// root button.
	/// </summary>
	private void SetEnable(GameObject obj,bool enable){
		
		// Disabled gives Color.white * 0.8 = (0.8, 0.8, 0.8, 0.8), which dims alpha as well as
		// RGB.
		Color color = Color.white * (enable ? 1 : 0.8f);
		
		Button button = obj.GetComponent<Button> ();
		if (button != null){
			button.interactable = enable;
		}
		//图标
		Image image = obj.GetComponent<Image>();
		if(image != null){
			image.color = color;
		}
		//文本
		Text text = obj.GetComponent<Text>();
		if (text){
			text.color = color;
		}
		
		for(int i = 0; i < obj.transform.childCount; ++i){
			Transform child = obj.transform.GetChild(i);
			SetEnable(child.gameObject,enable);
		}
	}
}
