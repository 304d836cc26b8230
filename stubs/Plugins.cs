// Stand-ins for the analytics, share, popup and screenshot plug-ins (not the plug-ins themselves):
// analytics records each event, sharing and popups print what would be shown, and the screenshot is a
// blank texture of the screen's size, as there is no renderer here.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<string> events = new List<string>();

        public static void NewDesignEvent(string eventName) { Record(eventName); }

        public static void NewDesignEvent(string eventName, float eventValue) { Record(eventName + " " + eventValue); }

        static void Record(string designEvent)
        {
            events.Add(designEvent);
            Debug.Log("Analytics: " + designEvent);
        }
    }
}

namespace UM_ScreenShotSharerExample
{
    public class CaptureScreenshot : MonoBehaviour
    {
        public static CaptureScreenshot instance;
        public Texture2D ScreenshotWithLogoTexture;

        void Awake() { instance = this; }

        public IEnumerator TakeScreenshotWithLogoCoroutine()
        {
            yield return new WaitForEndOfFrame();
            ScreenshotWithLogoTexture = new Texture2D(Screen.width, Screen.height);
        }
    }
}

public static class UM_ShareUtility
{
    public static void FacebookShare(string text, Texture2D texture) { Share("Facebook", text, texture); }

    public static void TwitterShare(string text, Texture2D texture) { Share("Twitter", text, texture); }

    public static void ShareMedia(string caption, string text) { Debug.Log("Share (" + caption + "): " + text); }

    static void Share(string network, string text, Texture2D texture)
    {
        Debug.Log("Share on " + network + ": " + text + (texture == null ? "" : " [image " + texture.width + "x" + texture.height + "]"));
    }
}

public static class MNP
{
    public static void ShowPreloader(string title, string message) { Debug.Log("Popup: " + title + " " + message); }

    public static void HidePreloader() { Debug.Log("Popup hidden"); }
}
