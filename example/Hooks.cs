// Where the start meets the stand-ins' own host hooks (not Unity's API): the Android activity object
// that AndroidJavaClass("com.unity3d.player.UnityPlayer").currentActivity returns (UnityEngine.AndroidHost),
// and the AR device's session and detected planes (GoogleARCore.Session.Host*).
using GoogleARCore;
using UnityEngine;

namespace WeldadexExample
{
    static class Hooks
    {
        /// <summary>A fresh phone: no activity, no AR planes.</summary>
        public static void Reset()
        {
            AndroidHost.Reset();
            Session.HostReset();
        }

        /// <summary>The object the app's AndroidJavaObject calls reach by method name.</summary>
        public static void SetActivity(Activity activity) { AndroidHost.Activity = activity; }

        /// <summary>The AR device finds a horizontal plane centred there (the `plane` command).</summary>
        public static void AddPlane(Vector3 center) { Session.HostAddPlane(center); }
    }
}
