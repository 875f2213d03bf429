/// <summary>
/// One ad SDK behind AdManager.
/// </summary>
public interface IAdMgr
{
    void InitAd();

    void ShowBanner();

    void CloseBanner();

    void ShowAwardedAd(System.Action succAction, System.Action failedAction);

    bool IsAwardedAdValid();

    void ShowInterstitial(System.Action onCloseAction);

    void CloseInterstitial();
}
