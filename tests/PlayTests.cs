/*
 * Covers in-arena play: steering and boost, pickups, the live leaderboard and crown, colour
 * choice, the screenshot, the rewarded start-bigger offer, the pool and analytics events. Each
 * test launches a fresh game, feeds stick, boost, mouse and click lines with short waits, and
 * reads player, GameManager and pool state. Expected speeds and camera sizes are written as
 * formulas of spear size above 1.
 */
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Steering, boost, pickups, the in-game leaderboard, colours, the screenshot, start bigger, the pool and analytics.</summary>
public class PlayTests
{
    [Fact]
    public void TheKnightTurnsTowardTheStickAndBoostSpeedsItUpAndDrainsTheBar()
    {
        // After 3 seconds of stick toward +x the spear, which points along local -x, faces +x at
        // the base speed of 5.
        Game game = new Game().Play().Run("stick 1 0", "wait 3");
        Vector2 heading = game.player.body.rotation * Vector2.left;
        Assert.InRange(heading.x, 0.99f, 1f);
        Assert.InRange(game.player.GetComponent<Rigidbody2D>().velocity.x, 4.9f, 5.1f);

        game.Run("boost down", "wait 1");
        // A second of boost gives speed 9 and drains the bar from 10 to about 6, a 0.6 fill;
        // releasing returns to 5.
        Assert.Equal(9f, game.player.moveSpeed, 3);
        Assert.InRange(game.player.boostPoint, 5.9f, 6.1f);
        Assert.InRange(game.gm.playerController.boostBarCursorImage.fillAmount, 0.59f, 0.61f);
        Assert.True(game.player.boostTrail.enabled);
        game.Run("boost up", "wait 0.1");
        Assert.Equal(5f, game.player.moveSpeed);

        // A gain of 4 takes the spear from 1 to 1.85, widening the camera by 0.85/1.35 and slowing
        // the knight by 0.85/3.
        game.player.gainScore(4f, true);
        game.Run("wait 0.1");
        Assert.Equal(10f + 0.85f / 1.35f, game.gm.playerController.gameCamera.orthographicSize, 3);
        Assert.Equal(5f - 0.85f / 3f, game.player.moveSpeed, 3);

        // Boost pressed again after a short release still lights the trail.
        game.Run("boost down", "wait 0.1", "boost up", "wait 0.3", "boost down", "wait 0.5");
        Assert.True(game.player.boostTrail.enabled);
    }

    [Fact]
    public void TheFingerControllerShowsTheArrowWhileTheFingerIsDown()
    {
        Game game = new Game().Play().Run("call GameManager changeController 1", "mouse down 900 500", "wait 0.1");
        Assert.True(game.gm.playerController.controllerArrow.gameObject.activeSelf);
        game.Run("mouse move 1150 500", "wait 0.1");
        // A 250-pixel drag right puts the arrow at -(1.88 + 1) on local x, and releasing hides it.
        Assert.Equal(-(1.88f + 1f), game.gm.playerController.controllerArrow.localPosition.x, 3);
        game.Run("mouse up", "wait 0.1");
        Assert.False(game.gm.playerController.controllerArrow.gameObject.activeSelf);
    }

    [Fact]
    public void APieceGivesABoostPointUpToTenAndThreePointsAndIsReplaced()
    {
        Game game = new Game().Play();
        // From 9.5, a piece at the player's spot caps the bar at 10, adds 3 points and lights the
        // glow; the piece is moved away, so the active count is unchanged.
        game.player.boostPoint = 9.5f;
        Vector3 at = game.player.transform.position;
        GameObject piece = PoolManager.Instance.Spawn("BoostPiece", at, Quaternion.identity);
        int pieces = PoolManager.Instance.activeList.Count;
        game.Run("wait 0.02");
        Assert.Equal(10f, game.player.boostPoint);
        Assert.Equal(3, game.gm.playerScore);
        Assert.True(Vector2.Distance(at, piece.transform.position) > 1f);
        Assert.Equal(pieces, PoolManager.Instance.activeList.Count);
        Assert.True(game.gm.playerController.boostBarGlow.activeSelf);
    }

    [Fact]
    public void TheLeaderboardShowsTheTopFiveWithThePlayerHighlightedAndCrownsTheLeader()
    {
        Game game = new Game().Play();
        for (int i = 0; i < 40; i++)
        {
            // Knight i gets 10 * i points, so at 305 only knights 31 to 39 lead the player, who
            // ranks 10th in the extra row below the top five.
            game.knight(i).score = 10 * i;
        }
        game.knight(39).SetName("Maximilianus Rex");
        game.player.score = game.gm.playerScore = 305;
        game.Run("wait 0.02");
        Text row(int i) => game.gm.leaderBoard.GetChild(i).GetComponent<Text>();
        // A two-word name is cut to its first word and a dot, and only the leader's crown is at
        // full alpha.
        Assert.Equal("1. Maximilianus.", row(0).text);
        Assert.Equal("390", row(0).transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("2. " + game.knight(38).name, row(1).text);
        Assert.Equal(1f, game.knight(39).crownSlot.A);
        Assert.Equal(0f, game.knight(38).crownSlot.A);
        Assert.True(game.gm.leaderboardPlayerArea.activeSelf);
        Assert.Equal("10. " + game.player.name, game.gm.leaderBoardPlayerNameText.text);

        // At 1000 the player leads, its row takes the highlight colour, the crown moves and the
        // extra row hides.
        game.player.score = game.gm.playerScore = 1000;
        game.Run("wait 0.02");
        Assert.Equal("1. " + game.player.name, row(0).text);
        Assert.NotEqual(Color.white, row(0).color);
        Assert.Equal(Color.white, row(1).color);
        Assert.Equal(1f, game.player.crownSlot.A);
        Assert.Equal(0f, game.knight(39).crownSlot.A);
        Assert.False(game.gm.leaderboardPlayerArea.activeSelf);
    }

    [Fact]
    public void ColoursWrapAtBothEndsAreSavedAndWornNextGame()
    {
        // Back from colour 0 wraps to 7 and forward from 7 to 0; each choice is saved and
        // previewed, and the next game wears colour 1.
        Game game = new Game().Run("call ColorSelector getPrevColor");
        Assert.Equal(7, PlayerPrefs.GetInt("PlayerColorId"));
        Assert.Equal(game.gm.colorList[7], game.gm.mainScene.GetComponentsInChildren<ColorSelector>()[0].bodyColor.color);
        game.Run("call ColorSelector getNextColor");
        Assert.Equal(0, PlayerPrefs.GetInt("PlayerColorId"));
        game.Run("call ColorSelector getNextColor").Play();
        Assert.Equal(game.gm.colorList[1], game.player.knightColor);
    }

    [Fact]
    public void AScreenshotTakenInGameShowsAfterDeathAndSharingLeadsToTheDeadScreen()
    {
        // Four seconds in, the button has slid to x 820 or less; the full-width shot pops up after
        // death, before the dead screen.
        Game game = new Game().Play().Run("wait 4");
        Assert.True(game.gm.takeScreenshotButton.localPosition.x <= 820f);
        game.Run("call GameManager takeScreenshot").Die();
        Assert.Equal("screenShotPopUp", game.Screens());
        Assert.Equal(Screen.width, game.gm.screenshotImage.texture.width);
        game.Run("call GameManager shareScreenShotTwitter", "wait 0.1");
        Assert.True(game.Printed("Share on Twitter: Hey! Look at that awesome screenshot"));
        Assert.Equal("deadScene,deadSceneObjects", game.Screens());
    }

    [Fact]
    public void AFinishedAdStartsBiggerAndHidesTheOfferUntilTheNextDeathAndAnUnfinishedOneStartsNormally()
    {
        // A finished ad starts at spear 1.85 and hides the offer at the next death; after a normal
        // game it returns, and an ad closed early starts at size 1.
        Game game = new Game().Play().Die().Run("click startBiggerArea");
        Assert.Equal("inGameScene", game.Screens());
        Assert.Equal(1.85f, game.player.spearSize, 3);
        game.Die();
        Assert.False(game.gm.startBiggerArea.activeSelf);
        Assert.True(game.gm.defaultPlayButton.activeSelf);
        game.Run("click defaultPlayButton").Die();
        AdManager.Instance.rewardedResult = AdManager.RewardedVideoResult.CLOSE_NOT_FINISHED;
        game.Run("click startBiggerArea");
        Assert.Equal("inGameScene", game.Screens());
        Assert.Equal(1f, game.player.spearSize);
    }

    [Fact]
    public void PiecesComeFromThePoolUntilItIsUsedUpAndDespawnedOnesAreFreeAgain()
    {
        Game game = new Game();
        Assert.Null(PoolManager.Instance.Spawn("Knight"));
        GameObject piece = null;
        // With 30 pieces active, 870 more reach 900, after which Spawn gives null; a despawned
        // piece leaves activeList and is handed out next.
        for (int i = 30; i < 900; i++)
        {
            piece = PoolManager.Instance.Spawn("BoostPiece");
        }
        Assert.NotNull(piece);
        Assert.Null(PoolManager.Instance.Spawn("BoostPiece"));
        PoolManager.Instance.Despawn(piece);
        Assert.DoesNotContain(piece.transform, PoolManager.Instance.activeList);
        Assert.Same(piece, PoolManager.Instance.Spawn("BoostPiece"));

        Knight knight = game.knight(3);
        knight.isDead = true;
        knight.boostPoint = 0f;
        // Despawning a knight keeps it active but revives it with a full bar of 10.
        PoolManager.Instance.Despawn(knight.gameObject);
        Assert.True(knight.gameObject.activeSelf);
        Assert.False(knight.isDead);
        Assert.Equal(10f, knight.boostPoint);
    }

    [Fact]
    public void EventsReachTheAnalyticsService()
    {
        new Game().Run("call GameManager SendAnalyticEvent Custom_Event").Play();
        Assert.Contains("Custom_Event", GameAnalytics.events);
        Assert.Contains("UI_Button_play", GameAnalytics.events);
    }
}
