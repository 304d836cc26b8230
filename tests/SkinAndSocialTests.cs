/*
 * Checks skins and social features: equipping only unlocked skins, unlocks earned by playing or by
 * following pages, sharing, the leaderboard and cross promotion. Unlocks are seeded in PlayerPrefs
 * before a launch that keeps progress, or set during play just before Die, since the rules are
 * checked at death. Cross promotion uses a local CrossPromotionServer, or the unreachable default
 * address.
 */
using UnityEngine;
using Xunit;

/// <summary>Skins, their unlocks, the social buttons and the cross promotion.</summary>
public class SkinAndSocialTests
{
    [Fact]
    public void AnUnlockedSkinIsWornSavedAndShownWhileALockedOneIsRefused()
    {
        PlayerPrefs.DeleteAll();
        // Only skin 3 is unlocked, so equipping skin 2 leaves EquippedSkinId at 0, while skin 3 is
        // equipped, previewed with its skeleton skin and spear sprite, and worn with its colour
        // next game.
        PlayerPrefs.SetInt("SkinStatusSkin3", 1);
        PlayerPrefs.SetInt("IsFirstPlay", 1);
        Game game = new Game(keepProgress: true).Run("call GameManager getSkinsScene", "call SkinController#2 equipSkin");
        Assert.Equal("skinsScene", game.Screens());
        Assert.Equal(0, PlayerPrefs.GetInt("EquippedSkinId"));
        game.Run("call SkinController#3 equipSkin");
        Assert.Equal(3, PlayerPrefs.GetInt("EquippedSkinId"));
        Assert.Equal("3", game.gm.skinBodyHeadAnim.Skeleton.Skin.Name);
        Assert.Same(game.gm.skinsList[3].spearSprite, game.gm.skinBodySpearSprite.sprite);
        game.Run("call GameManager closeSkinsScene").Play();
        Assert.Equal("3", game.player.headAnim.Skeleton.Skin.Name);
        Assert.Equal(game.gm.skinColors[3], game.player.knightColor);
        game.Run("call SkinController#0 equipSkin");
        Assert.Equal(0, PlayerPrefs.GetInt("EquippedSkinId"));
    }

    [Fact]
    public void ASkinUnlockedByAGameShowsOnTheUnlockScreenAndStaysUnlocked()
    {
        PlayerPrefs.DeleteAll();
        // The player's one kill takes saved kill progress from 4 to 5, so death shows Ember;
        // sharing closes the screen, and a relaunch keeps skin 1 unlocked.
        PlayerPrefs.SetInt("KillProgressCount", 4);
        Game game = new Game(keepProgress: true).Play();
        game.Pierce(game.knight(0), game.player);
        game.Die();
        Assert.True(game.gm.skinUnlockedScreen.activeSelf);
        Assert.Equal("Ember", game.gm.unlockedSkinName.text);
        game.Run("call GameManager shareSkinOnFacebook");
        Assert.True(game.Printed("Share on Facebook: Hey! Check out"));
        Assert.False(game.gm.skinUnlockedScreen.activeSelf);

        game = new Game(keepProgress: true).Run("call SkinController#1 equipSkin");
        Assert.False(game.gm.skinsList[1].isLocked);
        Assert.Equal(1, PlayerPrefs.GetInt("EquippedSkinId"));
    }

    [Fact]
    public void EachUnlockRuleIsCheckedAtDeathAndNewSkinsShowInTurn()
    {
        Game game = new Game().Play();
        // The first game stays just under each rule (kill progress 4, 1 kill, 60 seconds, a
        // size-10 gain) and unlocks nothing; the second goes just over, and four skins show one
        // per close.
        PlayerPrefs.SetInt("KillProgressCount", 4);
        game.gm.playerKillCount = 1;
        game.gm.playerDieTime = 60f;
        game.player.gainScore(10f, true);
        game.Die();
        Assert.False(game.gm.skinUnlockedScreen.activeSelf);

        game.Play();
        PlayerPrefs.SetInt("KillProgressCount", 5);
        game.gm.playerKillCount = 2;
        game.gm.playerDieTime = 61f;
        game.player.gainScore(10.02f, true);
        game.Die();
        foreach (string skin in new[] { "Ember", "Frost", "Moss", "Dune" })
        {
            Assert.True(game.gm.skinUnlockedScreen.activeSelf);
            Assert.Equal(skin, game.gm.unlockedSkinName.text);
            game.Run("call GameManager closeSkinUnlockedScreen");
        }
        Assert.False(game.gm.skinUnlockedScreen.activeSelf);
    }

    [Fact]
    public void SocialButtonsOpenThePagesSwapAndUnlockTheirSkinsAndTheGameIsShared()
    {
        // Liking opens the page, swaps to the Twitter button and a second later unlocks skin 5;
        // following swaps back and unlocks Bluebird.
        Game game = new Game().Run("call GameManager likeFacebook");
        Assert.True(game.Printed("Opened " + Utils.instance.facebookPageURL));
        Assert.False(game.gm.facebookLikeButton.activeSelf);
        Assert.True(game.gm.twitterLikeButton.activeSelf);
        Assert.False(game.gm.skinUnlockedScreen.activeSelf);
        game.Run("wait 1.1");
        Assert.Equal("Thumbs Up", game.gm.unlockedSkinName.text);
        Assert.False(game.gm.skinsList[5].isLocked);

        game.Run("call GameManager closeSkinUnlockedScreen", "call GameManager followTwitter", "wait 1.1");
        Assert.True(game.Printed("Opened " + Utils.instance.twitterPageURL));
        Assert.True(game.gm.facebookLikeButton.activeSelf);
        Assert.Equal("Bluebird", game.gm.unlockedSkinName.text);

        game.Play().player.gainBoostScore();
        // The leaderboard prints the best of 3, and the share output ends with the store URL.
        game.Die().Run("call GameManager getLeaderboard", "call GameManager shareGame");
        Assert.True(game.Printed("Leaderboard highscore: best 3"));
        Assert.True(game.Printed("Share (Share...): "));
        Assert.EndsWith(Utils.StorePageURL, game.output.ToString().TrimEnd());
    }

    [Fact]
    public void ThePromotedAppSlidesInAClickIsCountedAndANewSessionParksTheButton()
    {
        using (CrossPromotionServer server = new CrossPromotionServer())
        {
            // The served app slides in to x 25 with its name and 64-pixel icon; a click is counted
            // under the app id and opens its page, and pause and resume count the second session
            // and park the button at -220.
            Game game = new Game(server.url).Run("wait 1");
            CrossPromotionButton button = game.gm.mainScene.GetComponentsInChildren<CrossPromotionButton>()[0];
            Assert.Equal("Blank Quest", button.appName.text);
            Assert.Equal(64, button.appIcon.sprite.texture.width);
            Assert.Equal(25f, button.buttonRect.anchoredPosition.x);
            game.Run("click crossPromotionButton", "wait 0.1");
            Assert.Equal(1, server.clicks["com.example.blankquest"]);
            Assert.True(game.Printed("Opened https://store.example.com/app/blank-quest"));
            game.Run("pause", "resume");
            Assert.Equal(-220f, button.buttonRect.anchoredPosition.x);
            Assert.Equal(2, PlayerPrefs.GetInt("SessionCount"));
        }
    }

    [Fact]
    public void AServerThatDoesNotAnswerLeavesTheButtonHidden()
    {
        // With no answer the name stays empty, the button parked and the promotion unloaded.
        Game game = new Game().Run("wait 1");
        CrossPromotionButton button = game.gm.mainScene.GetComponentsInChildren<CrossPromotionButton>()[0];
        Assert.Equal("", button.appName.text);
        Assert.Equal(-220f, button.buttonRect.anchoredPosition.x);
        Assert.False(CrossPromotionHandler.CrosspromoLoaded);
        Assert.True(game.Printed("Cross promotion not loaded"));
    }
}
