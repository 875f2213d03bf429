/*
 * One level marker on the map: its number label, its bridge sprite and a lighthouse that lights
 * once the player is past this level.
 */
using UnityEngine;

public class LevelIcon : MonoBehaviour {

	[HideInInspector]
	public ushort mLevelID;

	public TextMesh m_LevelNumber;

	public SpriteRenderer m_LightTower;
	public SpriteRenderer m_Bridge;
	public Transform m_GirlStandPos;
	public Transform m_StairEndPos;
	public Sprite m_LightOnSprite;
	public Sprite m_LightOffSprite;

	public GameObject m_TowerEffect;


	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// The label is the next proverb number, capped at the maximum, then the level ID. For example,
	/// ProverbCount 2, max 5 and level 4 give "3-4".
	/// </summary>
	public void LoadLevel(ushort levelID){
		mLevelID = levelID;
		int proverbIndex = GlobalData.ProverbCount;
		int proverbNumber = Mathf.Min (proverbIndex + 1, GlobalData.MaxProverbCount);
		m_LevelNumber.text = proverbNumber.ToString () + "-" + mLevelID.ToString ();
		UpdateLevelInfo ();
		
		// Alternates bridges: an even proverb count uses Bridge1 and an odd one uses Bridge2.
		int bridgeIndex = proverbIndex % 2 + 1;
		m_Bridge.sprite = H.GetResourceSprite ("Bridge" + bridgeIndex,"Bridge");

	}

	void OnEnable(){
		EventMgr.AddEventHandler("LevelInfoChanged",UpdateLevelInfo);
	}

	void OnDisable(){
		EventMgr.RemoveEventHandler("LevelInfoChanged",UpdateLevelInfo);
	}

	public void UpdateLevelInfo(object param = null){

		// mLevelID stays 0 until LoadLevel sets it, so "LevelInfoChanged" events that arrive
		// earlier are ignored.
		if (mLevelID == 0)
			return;
		
		ushort curLevel = GlobalData.CurLevel;
		// The light turns on only for levels below the current one: with CurLevel 5, levels 1–4
		// are lit and level 5 is dark.
		if(curLevel <= mLevelID){
			TurnOff();
		}else{
			TurnOn();
		}
	}

	public void TurnOn(){
		m_LightTower.sprite = m_LightOnSprite;
		m_TowerEffect.SetActive (true);
	}

	public void TurnOff(){
		m_LightTower.sprite = m_LightOffSprite;
		m_TowerEffect.SetActive (false);

	}
}
