/*
 * A modal that offers a rewarded ad, either for a bonus or to continue. Show opens the panel for
 * the chosen type and stores the callbacks. The watch button asks AdManager for a rewarded ad, and
 * a reward closes the dialog and runs the finish action. The close button hides it and runs the
 * cancel action.
 */
using UnityEngine;

public class WatchAdDialog : MonoBehaviour {

	public enum EType{
		Bonus = 0,			// 获得奖励
		Continue,			// 继续
	}

	/// <summary>
	/// Set in Start; calls to Show before then return without doing anything.
	/// </summary>
	private static WatchAdDialog mInstance = null;

	public GameObject m_CanvasUI;

	public GameObject m_WatchAdBonusUI;
	public GameObject m_WatchAdContinueUI;

	private System.Action mWatchAdFinishAction;
	private System.Action mWatchAdCancelAction;
	private EType mType;

	// Use this for initialization
	void Start () {
		m_CanvasUI.SetActive (false);
		mInstance = this;
	}

	public static void Show(EType type, System.Action finishAction = null, System.Action cancelAction = null){
		if (mInstance == null)
			return;

		mInstance.mType = type;
		mInstance.mWatchAdFinishAction = finishAction;
		mInstance.mWatchAdCancelAction = cancelAction;

		mInstance.m_CanvasUI.SetActive (true);
		// Exactly one of the two sub-panels is active for each type.
		if (mInstance.mType == EType.Bonus) {
			mInstance.m_WatchAdBonusUI.SetActive (true);
			mInstance.m_WatchAdContinueUI.SetActive (false);
		} else if (mInstance.mType == EType.Continue) {
			mInstance.m_WatchAdBonusUI.SetActive (false);
			mInstance.m_WatchAdContinueUI.SetActive (true);
		}
	}

	public void OnWatchAdBtn(){

		SoundMgr.PlaySoundEffect ("ButtonClick");
		// No failure callback is passed, so an ad that is not ready or is skipped leaves the
		// dialog open for another try or for Close.
		AdManager.ShowAwardedAd (OnWatchAdAward,null);

	}

	public void OnCloseBtn(){

		m_CanvasUI.SetActive (false);

		SoundMgr.PlaySoundEffect ("ButtonClick");
		if (mWatchAdCancelAction != null) {
			// Stored callbacks are not cleared, so they stay in place until the next Show replaces
			// them.
			mWatchAdCancelAction ();
		}
	}

	public void OnWatchAdAward(){

		m_CanvasUI.SetActive (false);

		if (mWatchAdFinishAction != null) {
			mWatchAdFinishAction ();
		}
	}
}
