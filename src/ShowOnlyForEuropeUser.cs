/*
 * Shows its listed objects only to European users. Start applies the flag AdmobMgr last received.
 * After that, each "IsInEurope" event fired while this component is enabled sets them again from
 * the event text, using the same "yes"/"true" test as AdmobMgr.
 */
using UnityEngine;

/// <summary>
/// 脚本挂载的物体只会对欧洲用户显示
/// </summary>
public class ShowOnlyForEuropeUser : MonoBehaviour {

	public GameObject[] m_GameObjects;

	// Use this for initialization
	void Start () {

		Debug.Log("!!!!!!ShowOnlyForEuropeUser.Start   AdmobMgr.mIsInEurope=" + AdmobMgr.mIsInEurope);

		for(int i = 0; i < m_GameObjects.Length;++i){
			// OnEnable subscribes before Start, but this still covers the case where the event
			// fired before this object existed.
			m_GameObjects[i].SetActive(AdmobMgr.mIsInEurope);
		}
	}
	
	void OnEnable(){
		EventMgr.AddEventHandler("IsInEurope",OnIsInEuropeInfo);
	}
	
	void OnDisable(){
		EventMgr.RemoveEventHandler("IsInEurope",OnIsInEuropeInfo);
	}

	public void OnIsInEuropeInfo(object param){
		Debug.Log("!!!!!!ShowOnlyForEuropeUser.OnIsInEuropeInfo   AdmobMgr.mIsInEurope=" + param);
		string msg = param as string;
		if (msg == "yes" || msg == "true"){
			for(int i = 0; i < m_GameObjects.Length;++i){
				m_GameObjects[i].SetActive(true);
			}
		}else {
			for(int i = 0; i < m_GameObjects.Length;++i){
				m_GameObjects[i].SetActive(false);
			}
		}
		
	}

}
