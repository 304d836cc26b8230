using UnityEngine;

/// <summary>
/// The game's store and social pages, and its session counter.
/// </summary>
public class Utils : MonoBehaviour
{
    public static Utils instance;

    // The store link that posts share, and the store page opened to rate.
    public static string StorePageURL = "https://store.example.com/app/arena-knights";
    public static string StorePageURLRate = "https://store.example.com/app/arena-knights/reviews";

    public string facebookPageURL = "https://social.example.com/arena-knights";
    public string twitterPageURL = "https://microblog.example.com/arena-knights";

    public static event System.Action OnSessionCountChanged;

    void Awake()
    {
        instance = this;
    }

    public void OpenFacebookPage()
    {
        Application.OpenURL(facebookPageURL);
    }

    public void OpenTwitterPage()
    {
        Application.OpenURL(twitterPageURL);
    }

    /// <summary>
    /// The app coming back from the background counts as a new session.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            PlayerPrefs.SetInt("SessionCount", PlayerPrefs.GetInt("SessionCount") + 1);

            if (OnSessionCountChanged != null)
            {
                OnSessionCountChanged();
            }
        }
    }
}
