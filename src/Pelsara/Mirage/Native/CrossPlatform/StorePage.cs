/*
 * Opens the app's store listing or review page on iOS and Android, and does nothing on any other
 * platform. On iOS it builds a store URL from the app id, choosing between an older review or
 * listing form and the newer app page form by the value GetIOSMajorVersion returns. On Android it
 * starts a view intent through the Java bridge, first with the market scheme and, if that call
 * throws, with the web store address. Both Android forms pass the bundle identifier as the id
 * query parameter.
 */
using System;
using UnityEngine;

namespace Pelsara.Mirage.Native.CrossPlatform
{
    public static class StorePage
    {
        private const string iosAppAppleId = "YOUR_IOS_APP_ID";

        public static void OpenReviewPage()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    OpenIOSReviewPage();
                    break;
                // On Android the review request opens the ordinary game page.
                case RuntimePlatform.Android:
                    OpenAndroidGamePage();
                    break;
            }
        }

        public static void OpenGamePage()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    OpenIOSGamePage();
                    break;
                case RuntimePlatform.Android:
                    OpenAndroidGamePage();
                    break;
            }
        }

        private static void OpenIOSReviewPage()
        {
            string url = string.Empty;
            if (GetIOSMajorVersion() < 11)
            {
                // The older form is the reviews URL from GetIOSGamePage with the write-review
                // action added.
                url = string.Format("itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id={0}&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software&action=write-review"
                                                    , iosAppAppleId);
            }
            else
            {
                url = GetIOS11GamePage();
            }
            Application.OpenURL(url);
        }

        private static void OpenIOSGamePage()
        {
            string url = string.Empty;
            if (GetIOSMajorVersion() < 11)
            {
                url = GetIOSGamePage();
            }
            else
            {
                url = GetIOS11GamePage();
            }

            Application.OpenURL(url);
        }

        private static string GetIOSGamePage()
        {
            return string.Format("itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id={0}&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software"
                                                    , iosAppAppleId);
        }

        private static string GetIOS11GamePage()
        {
            return string.Format("itms-apps://itunes.apple.com/app/id{0}"
                                    , iosAppAppleId);
        }

        private static void OpenAndroidGamePage()
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            // If starting the market intent throws, the web store address is tried. An exception
            // from that second call is not caught here.
            try
            {
                activity.Call("startActivity", IntentForStoreUrl("market://details"));
            }
            catch
            {
                activity.Call("startActivity", IntentForStoreUrl("https://play.google.com/store/apps/details"));
            }
            
        }

        private static AndroidJavaObject IntentForStoreUrl(string url)
        {
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            // The id query is appended to the base URL, giving the base followed by ?id= and the
            // bundle identifier.
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", url + string.Format("?id={0}"
                                                                                , Application.bundleIdentifier));

            AndroidJavaClass intentObject = new AndroidJavaClass ("android.content.Intent");
            AndroidJavaObject intent = new AndroidJavaObject ("android.content.Intent", intentObject.GetStatic<string> ("ACTION_VIEW"), uriObject);

            int flags = intentObject.GetStatic<int>("FLAG_ACTIVITY_NO_HISTORY") | intentObject.GetStatic<int>("FLAG_ACTIVITY_MULTIPLE_TASK");
            // The last flag depends on the device API level read from Build.VERSION.SDK_INT: level
            // 21 and up adds the new-document flag, lower levels add the clear-when-task-reset
            // flag.
            if (GetAndroidSDKVersion() >= 21)
            {
                flags |= intentObject.GetStatic<int>("FLAG_ACTIVITY_NEW_DOCUMENT");
            }
            else
            {
                flags |= intentObject.GetStatic<int>("FLAG_ACTIVITY_CLEAR_WHEN_TASK_RESET");
            }
            // addFlags returns the same intent, so its return value can be discarded.
            intent.Call<AndroidJavaObject>("addFlags", flags);

            return intent;
        }

        private static int GetAndroidSDKVersion()
        {
            // The using block disposes the Java class handle once the level has been read.
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                return version.GetStatic<int>("SDK_INT");
            }
        }

        private static int GetIOSMajorVersion()
        {
            return -1;
        }
    }
}
