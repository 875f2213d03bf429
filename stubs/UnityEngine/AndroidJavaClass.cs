// Stand-in for Unity's AndroidJavaClass (a Java class called through JNI). The one class the game
// names, its Android bridge to the ad consent service (ConsentMgr), answers UpdateConsentInfo by
// Unity's message path as the bridge does; every other call is only logged.
using System;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        private string mClassName;

        public AndroidJavaClass(string className)
        {
            mClassName = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaClass " + mClassName + "." + methodName);
            if (!mClassName.EndsWith(".ConsentMgr") || methodName != "UpdateConsentInfo")
                return;

            // Without a consent form answered, users in Europe get non-personalized ads.
            string inEurope = Environment.GetEnvironmentVariable("CONSENT_IN_EUROPE") ?? "no";
            GameObject eventMgr = GameObject.Find("EventMgr");
            if (eventMgr == null)
            {
                Debug.LogWarning("AndroidJavaClass: no EventMgr object for the consent answer");
                return;
            }
            eventMgr.SendMessage("OnNativeEvent", "OnConsentInfo|" + (inEurope == "yes" ? "NonePersonalized" : "Personalized"));
            eventMgr.SendMessage("OnNativeEvent", "IsInEurope|" + inEurope);
        }
    }
}
