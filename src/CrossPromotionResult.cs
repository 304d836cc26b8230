using UnityEngine;

/// <summary>
/// The promoted app as the cross-promotion server describes it, with its icon once loaded.
/// </summary>
[System.Serializable]
public class CrossPromotionResult
{
    public string appName;
    public string appUrl;
    public string appBundleId;

    [System.NonSerialized]
    public Texture2D texture;
}
