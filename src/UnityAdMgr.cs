/*
 * Serves ads through Unity Monetization, using the placements "video" and "rewardedVideo", behind
 * the same IAdMgr calls as the AdMob manager. Both show methods check IsReady first and, when no
 * ad is ready, run the caller's fallback at once. Otherwise they store the callbacks and route the
 * placement's finish callback to a handler that picks the callback to run from the ShowResult.
 * Banner calls and CloseInterstitial only log a warning.
 */
using System;
using UnityEngine;
using UnityEngine.Monetization;

public class UnityAdMgr : IAdMgr
{
    /// <summary>
    /// Passed to Monetization.Initialize; it is never assigned here, so it keeps the default false.
    /// </summary>
    bool testMode;

    // game id
    private string mGameID = "YOUR_UNITY_ADS_GAME_ID";
    private string mInterstitialID = "video";
    private string mRewardedVideoID = "rewardedVideo";

    private Action mRewardedFinishAction;
    private Action mRewardedCancelAction;
    private Action mInterstitialCloseAction;

    public UnityAdMgr()
    {

    }

    public void InitAd()
    {

        Monetization.Initialize(mGameID, testMode);

 
    }

    #region Interstitial

    /// <summary>
    /// 显示一个插页式广告
    /// </summary>
    /// <param name="onCloseAction">当广告关闭时的回调，可为null</param>
    public void ShowInterstitial(Action onCloseAction)
    {

        // When the ad is not ready, the callback runs at once and the stored close action is left
        // as it was.
        if(Monetization.IsReady(mInterstitialID) == false)
        {
            Debug.Log("UnityAdMgr:Intersitial is not ready");
            if (onCloseAction != null)
                onCloseAction();
            return;
        }

        // Stored only once an ad is about to show, for HandleInterstitialResult to call when it
        // ends.
        mInterstitialCloseAction = onCloseAction;

		// The as cast yields null when the placement content is not a show-ad type; the else
		// branch then runs the callback directly.
		ShowAdPlacementContent ad = Monetization.GetPlacementContent(mInterstitialID) as ShowAdPlacementContent;

        // Define optional show parameters. For regular interstitial and banner ads, except for useDefaultEndScreen property,
        // we recommend defining options for per-show callbacks only when customizing behavior is needed.
        ShowAdCallbacks showOptions = new ShowAdCallbacks();
        showOptions.finishCallback = HandleInterstitialResult;

        // show regular ad (if loaded)
        if (ad != null)
        {
            ad.Show(showOptions);
        }
        else if(onCloseAction != null)
        {
            onCloseAction();
        }
    }

    /// <summary>
    /// 关闭插页式广告
    /// </summary>
    public void CloseInterstitial()
    {
        // always auto close
        Debug.LogWarning("UnityAdMgr.CloseInterstitial not available");
    }

    /// <summary>
    /// Runs the close callback for any result (finished, skipped or failed), and does not clear it.
    /// </summary>
    private void HandleInterstitialResult(ShowResult result)
    {
        if(mInterstitialCloseAction != null)
        {
            mInterstitialCloseAction();
        }
    }

    #endregion

    #region Awarded Ad

    public void ShowAwardedAd(Action succAction, Action failedAction)
    {
        // If the ads are not ready, the user should be informed and no further actions taken until the ad
        // is ready such that the user get a good experience
        if (Monetization.IsReady(mRewardedVideoID) == false)
        {
            Debug.Log("UnityAd:Rewarded Video is not ready");
            if (failedAction != null)
                failedAction();
            return;
        }

        // Stored before Show, because the finish callback reads them once the ad ends.
        mRewardedFinishAction = succAction;
        mRewardedCancelAction = failedAction;

        ShowAdCallbacks showOptions = new ShowAdCallbacks();
        showOptions.finishCallback = HandleRewardedVideoResult;

        ShowAdPlacementContent placementContent = Monetization.GetPlacementContent(mRewardedVideoID) as ShowAdPlacementContent;

        if (placementContent != null)
        {
            placementContent.Show(showOptions);
        }
        else
        {
            Debug.LogError("UnityAdMgr.ShowRewardedAD: GetPlacementContent Failed");
        }
    }

    /// <summary>
    /// Finished pays the reward. Skipped and Failed both run the cancel callback, and Failed also
    /// logs.
    /// </summary>
    private void HandleRewardedVideoResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            if (mRewardedFinishAction != null)
            {
                mRewardedFinishAction();
            }
        }
        else if (result == ShowResult.Skipped)
        {
            if (mRewardedCancelAction != null)
            {
                mRewardedCancelAction();
            }
        }
        else if (result == ShowResult.Failed)
        {
            if (mRewardedCancelAction != null)
            {
                mRewardedCancelAction();
            }
            Debug.Log("UnityAdMgr: Show Rewarded Ad Failed");
        }
    }

    public bool IsAwardedAdValid()
    {
        // Reports only whether the placement is ready, the same test ShowAwardedAd makes.
        return Monetization.IsReady(mRewardedVideoID);
    }

    #endregion

    #region Banner Ad

    public void ShowBanner()
    {
        Debug.LogWarning("UnityAdMgr.ShowBanner not available");
    }

    public void CloseBanner()
    {
        Debug.LogWarning("UnityAdMgr.CloseBanner not available");
    }

    #endregion


}
