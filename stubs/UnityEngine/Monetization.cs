// Stand-in for Unity Ads (UnityEngine.Monetization), only what UnityAdMgr uses: every placement is
// ready once Initialize has run, and a shown ad is watched to the end.
using System;

namespace UnityEngine.Monetization
{
    public enum ShowResult { Finished, Skipped, Failed }

    public class ShowAdCallbacks
    {
        public Action<ShowResult> finishCallback;
    }

    public class ShowAdPlacementContent
    {
        private string mPlacementId;

        public ShowAdPlacementContent(string placementId)
        {
            mPlacementId = placementId;
        }

        public void Show(ShowAdCallbacks callbacks)
        {
            Debug.Log("Monetization: ad shown " + mPlacementId);
            callbacks.finishCallback?.Invoke(ShowResult.Finished);
        }
    }

    public static class Monetization
    {
        private static bool sInitialized;

        public static void Initialize(string gameId, bool testMode)
        {
            sInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return sInitialized;
        }

        public static ShowAdPlacementContent GetPlacementContent(string placementId)
        {
            return sInitialized ? new ShowAdPlacementContent(placementId) : null;
        }
    }
}
