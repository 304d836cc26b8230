// Stand-ins for the ad service and the leaderboard sign-in service (not the services themselves): a
// rewarded ad is always ready and reports the result held in rewardedResult; interstitials print that
// one was shown; the leaderboards keep the best value sent to each.
using System.Collections.Generic;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public enum AdStatus
    {
        READY,
        NOT_READY
    }

    public enum RewardedVideoResult
    {
        CLOSE_FINISHED,
        CLOSE_NOT_FINISHED
    }

    public delegate void RewardedAdResult(string placementId, AdStatus status, RewardedVideoResult result);
    public delegate void RewardedAdRemoved();

    public static event RewardedAdResult OnRewardedAdResult;
    public static event RewardedAdRemoved OnRewardedAdRemoved;

    public static AdManager Instance;
    public float InterstitialMinPlayTime = 30f;
    public RewardedVideoResult rewardedResult = RewardedVideoResult.CLOSE_FINISHED;

    void Awake() { Instance = this; }

    public bool CanShowRewardedAd() { return true; }

    public void ShowRewardedAd()
    {
        Debug.Log("Ad: rewarded video, " + rewardedResult);
        if (OnRewardedAdResult != null)
        {
            OnRewardedAdResult("rewardedVideo", AdStatus.READY, rewardedResult);
        }
    }

    public bool CanShowInterstitialAd(float playTime) { return true; }

    public void ShowInterstitialAd() { Debug.Log("Ad: interstitial shown"); }
}

public class SocialPlatformsManager : MonoBehaviour
{
    public static SocialPlatformsManager instance;
    public readonly Dictionary<string, int> boards = new Dictionary<string, int>();

    void Awake() { instance = this; }

    public void SendKillCount(int kills, System.Action<bool> callback) { Submit("kills", kills, callback); }

    public void SendHighscore(int score, System.Action<bool> callback) { Submit("highscore", score, callback); }

    void Submit(string board, int value, System.Action<bool> callback)
    {
        Debug.Log("Leaderboard " + board + ": sent " + value);
        boards[board] = boards.TryGetValue(board, out int best) ? System.Math.Max(best, value) : value;
        if (callback != null)
        {
            callback(true);
        }
    }

    public void ShowLeaderboard()
    {
        foreach (KeyValuePair<string, int> board in boards)
        {
            Debug.Log("Leaderboard " + board.Key + ": best " + board.Value);
        }
    }
}
