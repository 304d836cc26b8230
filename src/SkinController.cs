using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One skin of the skins screen. Its index under GameManager.skinsParent is the skin id, which is also
/// the Spine skin name and the index into skinColors; its object's name keys its saved state.
/// </summary>
public class SkinController : MonoBehaviour
{
    public bool isLocked;

    // The unlock rule: a skin uses one of these, or none.
    public int killProgressCount, oneGameKillCount, scoreCount, surviveTime;
    public bool isLikeFacebookSkin, isFollowTwitterSkin;

    public Sprite bodySprite, spearSprite;
    public Text skinName;

    /// <summary>
    /// The skins screen's button: an unlocked skin, or the free skin 0, is equipped, saved and shown on
    /// the preview. A locked skin is refused.
    /// </summary>
    public void equipSkin()
    {
        int skinId = transform.GetSiblingIndex();
        if (isLocked && skinId != 0)
        {
            return;
        }

        PlayerPrefs.SetInt("EquippedSkinId", skinId);
        GameManager.Instance.changeSkinBody(skinId);
    }

    public void unlockSkin()
    {
        isLocked = false;
        PlayerPrefs.SetInt("SkinStatus" + transform.name, 1);
    }
}
