using UnityEngine;

//GoogleAdmob
using System;
using GoogleMobileAds.Api;

/// <summary>
/// Admob implementation of IAdMgr. Ad requests wait for the consent answer, so no ad loads before
/// OnConsentInfo runs.
/// </summary>
public class AdmobMgr : IAdMgr {

	//广告ID
	private string mPublisherID = "YOUR_ADMOB_PUBLISHER_ID";//出版社 id
	private string mAppId = "YOUR_ADMOB_APP_ID";//AppID
	/// <summary>
	/// Left empty, so ShowBanner and RequestBannerAd return at once and no banner is ever created.
	/// </summary>
	private string mBannerId = string.Empty;//banner
	private string mInterstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";//插页式广告
	private string mRewardedId = "YOUR_ADMOB_REWARDED_ID";//奖励视频广告

	//--------广告相关
	private BannerView mBannerView;
	/// <summary>
	/// Set when a banner is asked for before one exists; OnBannerLoaded shows it once loading
	/// finishes and then clears the flag.
	/// </summary>
	private bool mNeedShowBanner;
	private InterstitialAd mInterstitialAd;
	private RewardBasedVideoAd mRewardedVideo;
	private System.Action mAwardedAdSuccess;
	private System.Action mAwardedAdFailed;
	private System.Action mInterstitialCloseAction;
	/// <summary>
	/// Static so ShowOnlyForEuropeUser can read it; it stays false until the "IsInEurope" event
	/// arrives.
	/// </summary>
	public static bool mIsInEurope = false;
	private bool mUseNonePersonalizedAd = false;//是否使用非定制化广告（欧洲用户需要使用非定制化广告）

	public AdmobMgr () {
	}

	public void InitAd() {
		//欧盟用户授权动态响应
		EventMgr.AddEventHandler("OnConsentInfo",OnConsentInfo);
		EventMgr.AddEventHandler("IsInEurope",OnIsInEuropeInfo);
		// Banner, rewarded and interstitial requests are all started from OnConsentInfo, not from
		// here.
		UpdateConsentStatus ();

		MobileAds.Initialize(mAppId);
	}

	#region 欧盟用户授权相关
	private void UpdateConsentStatus(){
		// Only the Android bridge is called, so on other platforms no consent reply comes back and
		// no ad is requested.
		AndroidJavaClass ajc = new AndroidJavaClass("com.dorriza.Admob.ConsentMgr");
		if (ajc != null){
			ajc.CallStatic("UpdateConsentInfo", new object[]{mPublisherID});
		}
	}

	/// <summary>
	/// Any reply containing "None" turns on non-personalized requests; anything else turns them
	/// off. A reply that is not a string makes msg null and Contains throws.
	/// </summary>
	public void OnConsentInfo(object param){
		string msg = param as string;
		//是否是正常广告
		if (msg.Contains("None")){
			mUseNonePersonalizedAd = true;
		}else {
			mUseNonePersonalizedAd = false;
		}

		Debug.Log("ConsentInfo = " + msg);

		// All three formats are requested after the consent flag is set, so every request carries
		// the right "npa" extra.
		RequestBannerAd();
		RequestRewardedVideo();
		RequestInterstitial();
	}

	/// <summary>
	/// 显示授权界面
	/// </summary>
	public static void ShowConsentForm(){
		AndroidJavaClass ajc = new AndroidJavaClass("com.dorriza.Admob.ConsentMgr");
		if (ajc != null){
			ajc.CallStatic("ShowConsentForm");
		}
	}

	public void OnIsInEuropeInfo(object param){
		string msg = param as string;
		Debug.Log("!!!!!AdmobMgr.OnIsInEuropeInfo:msg=" + msg);
		// Only "yes" or "true" count as Europe; any other value, null included, clears the flag.
		if (msg == "yes" || msg == "true"){
		  mIsInEurope = true;
		}else {
		  mIsInEurope = false;
		}
	}

	#endregion

	#region 广告横幅

	/// <summary>
	/// 显示banner广告
	/// </summary>
	public void ShowBanner()
	{
		if (mBannerId == string.Empty)
			return;
		
		// With no banner yet, one is requested and shown on load, since a new banner starts
		// hidden.
		if(mBannerView != null){
			mBannerView.Show();


		}
		else{
			mNeedShowBanner = true;
			RequestBannerAd();
		}	
	}

	/// <summary>
	/// 关闭banner广告
	/// </summary>
	public void CloseBanner()
	{
		if(mBannerView != null){

			mBannerView.Hide();

		}
		else{
			// With no banner, a request is still made; clearing mNeedShowBanner below keeps it
			// hidden when it loads.
			RequestBannerAd();
		}
		 
		mNeedShowBanner = false;

	}
	#endregion

	#region 奖励视频
	/// <summary>
	/// 显示奖励广告
	/// </summary>
	public void ShowAwardedAd(System.Action succAction,System.Action failedAction)
	{

		// Callbacks are stored before the ready check; the success one runs later from
		// HandleRewardBasedVideoRewarded.
		mAwardedAdSuccess = succAction;
		mAwardedAdFailed = failedAction;
		
		// A missing or unloaded video fails at once, so the caller is never left waiting.
		if(mRewardedVideo == null || !mRewardedVideo.IsLoaded()){
            if (failedAction != null) {
                failedAction();
            }
            return;
		}
			
		mRewardedVideo.Show ();	

	}


	public bool IsAwardedAdValid(){

		if(mRewardedVideo != null){
			return mRewardedVideo.IsLoaded();
		}else{
			return false;
		}
	}

	#endregion

	#region 插页式广告
	/// <summary>
	/// 显示一个插页式广告
	/// </summary>
	/// <param name="onCloseAction">当广告关闭时的回调，可为null</param>
	public void ShowInterstitial(System.Action onCloseAction)
	{
		// The close callback is stored first, since the load-failure and close handlers call it
		// later; once it has run it is cleared, so it runs once.
		mInterstitialCloseAction = onCloseAction;

        if (mInterstitialAd != null) {
            
            if (mInterstitialAd.IsLoaded())
            {
                mInterstitialAd.Show();
            }
            else if (mInterstitialCloseAction != null)
            {
                mInterstitialCloseAction();
                mInterstitialCloseAction = null;
            }

        }
        else {
            // No interstitial object: the caller goes on at once and a new load starts for next
            // time.
            if (mInterstitialCloseAction != null)
            {
                mInterstitialCloseAction();
                mInterstitialCloseAction = null;
            }
            RequestInterstitial();
        }

        Debug.Log("ShowInterstitial");
    }

	#endregion

	#region 国际版广告
	/// <summary>
	/// 广告请求
	/// </summary>
	private void RequestBannerAd (){
		if (mBannerId == string.Empty)
			return;
		// Each request destroys the old banner so only one BannerView exists at a time.
		if(mBannerView != null){
			mBannerView.Destroy();
			mBannerView = null;
		}
		mBannerView = new BannerView(mBannerId, AdSize.SmartBanner, AdPosition.Bottom);
		
		// Load a banner ad.
		AdRequest adRequest = new AdRequest.Builder().Build();
        if (mUseNonePersonalizedAd) {
            // "npa" = "1" asks the SDK for non-personalized ads.
            adRequest.Extras.Add("npa", "1");
        }
		mBannerView.LoadAd(adRequest);
		
		if (mBannerView != null){
			// Hidden right after load starts; it only appears through OnBannerLoaded or
			// ShowBanner.
			mBannerView.Hide();
		}       
		
		// Called when an ad request has successfully loaded.
		mBannerView.OnAdLoaded += OnBannerLoaded;
		mBannerView.OnAdFailedToLoad += OnBannerFailedToLoad;
	}

	private void RequestRewardedVideo (){
		// The rewarded ad is a shared singleton, so handlers are attached only once to avoid
		// duplicate callbacks.
		if(mRewardedVideo == null){
			
			// Get singleton reward based video ad reference.
			mRewardedVideo = RewardBasedVideoAd.Instance;
			
			// Called when an ad request has successfully loaded.
			mRewardedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
			// Called when an ad request failed to load.
			mRewardedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			// Called when an ad is shown.
			mRewardedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
			// Called when the ad starts to play.
			mRewardedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
			// Called when the user should be rewarded for watching a video.
			mRewardedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			// Called when the ad is closed.
			mRewardedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			// Called when the ad click caused the user to leave the application.
			mRewardedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
		}
		
		AdRequest adRequest = new AdRequest.Builder().Build();
        if (mUseNonePersonalizedAd) {
            adRequest.Extras.Add("npa", "1");
        }
        mRewardedVideo.LoadAd(adRequest, mRewardedId);
		
	}

	private void RequestInterstitial (){

        // The old interstitial is destroyed before a new one replaces it.
        if (mInterstitialAd != null) {
            CloseInterstitial();
        }

        mInterstitialAd = new InterstitialAd(mInterstitialId);
		// Called when the ad is closed.
		mInterstitialAd.OnAdClosed += HandleOnAdClosed;
        // Called when an ad request failed to load.
		mInterstitialAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;

		// Create an empty ad request.
		AdRequest adRequest = new AdRequest.Builder().Build();
		if(mUseNonePersonalizedAd)
			adRequest.Extras.Add("npa", "1");
		mInterstitialAd.LoadAd(adRequest);
	}

	public void CloseInterstitial(){

		if (mInterstitialAd != null){
			mInterstitialAd.Destroy ();
			mInterstitialAd = null;
		}
	}
	#endregion

	#region AdEvent----奖励视频相关
	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
        Debug.Log("AwardedVideoAdLoadFailed:" + args.Message);
        // Only a close requests a new video otherwise, and no video can show until one loads.
        RequestRewardedVideo ();
    }

	public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
	}

	/// <summary>
	/// A new video is requested after each close, so the next show has one loaded.
	/// </summary>
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		RequestRewardedVideo ();
		
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		 if (mAwardedAdSuccess != null) {
            mAwardedAdSuccess();
        }
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
	{
    }
    #endregion

    #region AdEvent----插页式广告
    public void HandleOnAdLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdLoaded event received");
	}

	public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		MonoBehaviour.print("HandleFailedToReceiveAd event received with message: "
			+ args.Message);
        
        // A load failure also runs the close callback, so a caller still waiting on a show can
        // continue. The failed ad is dropped, so the next ShowInterstitial requests a new one.
        if (mInterstitialCloseAction != null)
        {
            mInterstitialCloseAction();
        }
        CloseInterstitial();


    }

	public void HandleOnAdOpened(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdOpened event received");
	}

	/// <summary>
	/// The callback runs and is cleared before reloading, so a failed reload does not run it again.
	/// </summary>
	public void HandleOnAdClosed(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdClosed event received");
		
		if (mInterstitialCloseAction != null) {
			mInterstitialCloseAction();
		}
		mInterstitialCloseAction = null;
		
		//force reload a new interstital
		RequestInterstitial ();

	}

	public void HandleOnAdLeftApplication(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdLeftApplication event received");
		if (mInterstitialCloseAction != null) {
			mInterstitialCloseAction();
		}
	}
    #endregion

    #region 广告Banner相关事件
    private void OnBannerLoaded(object sender, EventArgs args)
	{
		Debug.Log("Banner Loaded");
		
		if(mNeedShowBanner){
			mBannerView.Show();
			mNeedShowBanner = false;
		}
	}
	
	/// <summary>
	/// Dropping the failed banner lets the next ShowBanner or CloseBanner build a fresh one.
	/// </summary>
	private void OnBannerFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log("Banner Failed To Load:" + args.Message);
		mBannerView.Destroy();
		mBannerView = null;
	}
	#endregion

}
