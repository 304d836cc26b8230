/*
 * Fetches the promoted app when the handler starts. Start copies the scene's serverURL into a
 * static address, then a coroutine requests the app description as JSON and, if that works, the
 * icon bytes. Only when both succeed are Result, the loaded flag and the success event set. The
 * static SendClickToServer uses the same address, so it needs Start to have run first. It posts
 * the bundle id and opens the store page even if the post fails.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loads the promoted app from the cross-promotion server when its scene object starts, and posts the
/// clicks on it.
/// </summary>
public class CrossPromotionHandler : MonoBehaviour
{
    public string serverURL = "http://127.0.0.1:8090/";

    public delegate void CrossPromotionAction(CrossPromotionResult result);
    public static event CrossPromotionAction OnCrossPromotionSuccess;

    public static bool CrosspromoLoaded;
    public static CrossPromotionResult Result;

    /// <summary>
    /// Static so the static click method can reach it; it holds nothing until Start runs.
    /// </summary>
    static string server;

    void Start()
    {
        server = serverURL;
        StartCoroutine(loadPromotion());
    }

    IEnumerator loadPromotion()
    {
        UnityWebRequest appRequest = UnityWebRequest.Get(server + "app");
        yield return appRequest.SendWebRequest();
        if (appRequest.error != null)
        {
            Debug.Log("Cross promotion not loaded: " + appRequest.error);
            yield break;
        }

        // Fills appName, appUrl and appBundleId from the JSON's matching keys; the texture is not
        // serialized and is set below.
        CrossPromotionResult result = JsonUtility.FromJson<CrossPromotionResult>(appRequest.downloadHandler.text);

        UnityWebRequest iconRequest = UnityWebRequest.Get(server + "icon");
        yield return iconRequest.SendWebRequest();
        if (iconRequest.error != null)
        {
            Debug.Log("Cross promotion icon not loaded: " + iconRequest.error);
            yield break;
        }

        // 2 by 2 is only a starting size, which LoadImage replaces with the image's own size.
        result.texture = new Texture2D(2, 2);
        result.texture.LoadImage(iconRequest.downloadHandler.data);

        // Set only after both requests succeed, so a reader never sees a result without its icon.
        Result = result;
        CrosspromoLoaded = true;

        if (OnCrossPromotionSuccess != null)
        {
            OnCrossPromotionSuccess(result);
        }
    }

    /// <summary>
    /// Posts the click to the server, waiting at most timeout seconds, then opens the app's store page.
    /// </summary>
    public static IEnumerator SendClickToServer(string appUrl, string appBundleId, float timeout)
    {
        // The bundle id is escaped because it is sent as a form-encoded body.
        UnityWebRequest clickRequest = UnityWebRequest.Post(server + "click", "bundleId=" + System.Uri.EscapeDataString(appBundleId));
        // The timeout is truncated to whole seconds and is at least 1: 0.4 gives 1 and 2.9 gives
        // 2.
        clickRequest.timeout = (int)Mathf.Max(1f, timeout);
        yield return clickRequest.SendWebRequest();
        if (clickRequest.error != null)
        {
            Debug.Log("Cross promotion click not sent: " + clickRequest.error);
        }

        // Runs whether or not the click was recorded.
        Application.OpenURL(appUrl);
    }
}
