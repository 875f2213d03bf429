/*
 * Routes banner, rewarded-video and interstitial ad requests to one provider manager, picked by
 * release channel, behind a static API backed by a single component instance. Provider callbacks
 * are not run directly: they are queued through RunInMainThread, and Update drains that queue each
 * frame. A persisted "ad off" flag, loaded in Start and set by SetAdOff, blocks banners and
 * interstitials but is not checked for rewarded videos. Every static entry point does nothing
 * while no instance is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdManager : MonoBehaviour {

	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so the static calls below act only while the
	/// component is enabled.
	/// </summary>
	public static AdManager mInstance = null;

	/// <summary>
	/// After Init, all three slots point to the same provider object.
	/// </summary>
	IAdMgr mCurBannerAdMgr;
	IAdMgr mCurAwardedAdMgr;
	IAdMgr mCurInterstitialMgr;

	bool mAdIsOff = false;

	public static bool IsAdOff {
		get {
			// With no instance, ads count as on.
			return (mInstance != null) ? mInstance.mAdIsOff : false;
		}
	}

	// Included Actions that must run in main thread (may be added in Ads Callback from other threads)
	List<System.Action> mActionsWillRunInMainThread = new List<System.Action>();

	void OnEnable () {	
		mInstance = this;
	}

	void OnDisable () {
		mInstance = null;
	}

	void Start () {
		mAdIsOff = CryptoPrefs.GetBool ("AdIsOff", false);

		Init ();
	}

	void Update()
	{
		// Items are removed only after they have run, so an action queued during this loop still
		// runs this frame. The lock keeps ad callbacks on other threads from adding meanwhile.
		lock (mActionsWillRunInMainThread) {
			while (mActionsWillRunInMainThread.Count > 0) {
				System.Action action = mActionsWillRunInMainThread [0];
				if (action != null)
					action ();
				mActionsWillRunInMainThread.RemoveAt (0);
			}
		}
	}

	void RunInMainThread(System.Action action)
	{
		// Null actions are never queued, so callers can pass optional callbacks straight through.
		if (action != null)
			lock (mActionsWillRunInMainThread)
				mActionsWillRunInMainThread.Add (action);
	}

	void Init()
	{
		// If any slot is set, initialization has already run for this instance, so the provider is
		// never created twice.
		if (mCurBannerAdMgr != null || mCurAwardedAdMgr != null || mCurInterstitialMgr != null)
			return;

		if (VersionInfo.mCurChannel == GlobalDefine.EChannel.TapTap) {
			// Unity Ads for TapTap channel
			mCurBannerAdMgr = new UnityAdMgr ();
			mCurBannerAdMgr.InitAd ();
			mCurAwardedAdMgr = mCurBannerAdMgr;
			mCurInterstitialMgr = mCurBannerAdMgr;
		} else {
			// Admob
			mCurBannerAdMgr = new AdmobMgr ();
			mCurBannerAdMgr.InitAd(); 
			mCurAwardedAdMgr = mCurBannerAdMgr;
			mCurInterstitialMgr = mCurBannerAdMgr;
		}
	}

	public static void SetAdOff()
	{
		if (mInstance == null)
			return;

		// The flag is persisted before the open ads are closed and "AdOff" is fired.
		mInstance.mAdIsOff = true;
		CryptoPrefs.SetBool ("AdIsOff", mInstance.mAdIsOff);
		CryptoPrefs.Save ();

		// close exist ads
		CloseBanner ();
		CloseInterstitial ();

		EventMgr.FireEvent ("AdOff");
	}

	public static bool IsAwardedAdValid()
	{
		if (mInstance == null)
			return false;

		// In the editor this reports an ad as ready without asking the provider.
		if (Application.isEditor)
			return true;
		
		if (mInstance.mCurAwardedAdMgr == null)
			return false;
		
		// The ad-off flag is not checked, so rewarded videos stay available after SetAdOff.
		return mInstance.mCurAwardedAdMgr.IsAwardedAdValid ();
	}

	public static void ShowAwardedAd(System.Action finishAction, System.Action cancelAction, string situation = "")
	{
		if (mInstance == null)
			return;
		
		if (mInstance.mCurAwardedAdMgr == null)
			return;

		// Only an empty string is replaced; a null situation is passed on unchanged.
		if (situation == string.Empty) {
			situation = "defalt";
		}

		// On success the finish action is queued and the "ShowVideoAd" event is logged only when a
		// finish action was given. On cancel, "CancelVideoAd" is always logged, and a null cancel
		// action is dropped by RunInMainThread.
		mInstance.mCurAwardedAdMgr.ShowAwardedAd (
			delegate
			{	if (finishAction != null) {
					mInstance.RunInMainThread(finishAction );
					UmengMgr.OnEvent ("ShowVideoAd", situation);
				}
			},
			delegate
			{
				UmengMgr.OnEvent ("CancelVideoAd", situation);
				mInstance.RunInMainThread (cancelAction);
			}
		);
	}

	public static void ShowBanner() {
		if (mInstance == null || mInstance.mCurBannerAdMgr == null)
			return;

		if (mInstance.mAdIsOff)
			return;

		mInstance.mCurBannerAdMgr.ShowBanner ();
	}

	public static void CloseBanner() {
		if (mInstance == null || mInstance.mCurBannerAdMgr == null)
			return;

		mInstance.mCurBannerAdMgr.CloseBanner ();
	}

	public static void ShowInterstitial(System.Action onCloseAction, string situation) {
		if (mInstance == null || mInstance.mCurInterstitialMgr == null)
			return;

		// skip ad if ad is off
		if (mInstance.mAdIsOff) {
			// When ads are off, the close action runs at once on the calling thread instead of
			// going through the main-thread queue.
			if (onCloseAction != null)
				onCloseAction ();

			return;
		}

		if (situation == string.Empty) {
			situation = "defalt";
		}

		UmengMgr.OnEvent ("ShowInterstitial", situation);
		// The provider's close callback only queues the action; it runs in a later Update.
		mInstance.mCurInterstitialMgr.ShowInterstitial (delegate(){
			mInstance.RunInMainThread(onCloseAction);
		});
	}

	public static void CloseInterstitial() {
		if (mInstance == null || mInstance.mCurInterstitialMgr == null)
			return;

		mInstance.mCurInterstitialMgr.CloseInterstitial ();
	}

}
