/*
 * Drives the game through Game, which relaunches the scene with its own PlayerPrefs file, to check
 * the screen flow from launch through play, tutorial, settings and death, and the results and rate
 * prompt that follow. A test that needs saved progress writes PlayerPrefs and then constructs Game
 * with keepProgress, because otherwise the constructor wipes them. Screens() joins the names of
 * the active canvas screens, so "deadScene,deadSceneObjects" means both must show together.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Launch, play, tutorial, settings, and the dead screen's results.</summary>
public class GameFlowTests
{
    [Fact]
    public void LaunchSpawnsNamedKnightsAndPiecesAndALaterLaunchShowsTheSavedResults()
    {
        Game game = new Game();
        // Forty knights start active, each with a distinct generated name rather than the prefab's
        // "Knight", beside thirty pooled pieces.
        Assert.Equal(40, game.gm.knights.Count(k => k.activeSelf));
        Assert.Equal(40, game.gm.knights.Select(k => k.name).Distinct().Count());
        Assert.DoesNotContain(game.gm.knights, k => k.name == "Knight");
        Assert.Equal(30, PoolManager.Instance.activeList.Count);
        Assert.Equal("mainScene", game.Screens());

        // Written after the first Game has set the file path and before a relaunch that keeps
        // them: with IsFirstPlay set, the relaunch opens on the dead screen with the saved last
        // kill and best, and ControllerId 1 makes the joystick follow the finger.
        PlayerPrefs.SetInt("IsFirstPlay", 1);
        PlayerPrefs.SetInt("LastKill", 2);
        PlayerPrefs.SetInt("BestScore", 400);
        PlayerPrefs.SetInt("ControllerId", 1);
        game = new Game(keepProgress: true);
        Assert.Equal("deadScene,deadSceneObjects", game.Screens());
        Assert.Equal("2", game.gm.lastKillText.text);
        Assert.Equal("400", game.gm.bestPlayerScoreText.text);
        Assert.True(game.gm.joyStick.SnapsToFinger);
    }

    [Fact]
    public void PlayingShowsTheKnightWithTheTypedNameSavedForNextTime()
    {
        Game game = new Game();
        // Marking the tutorial seen lets startGame go straight to the arena, and the typed name
        // becomes the player's object name, label and saved PlayerName.
        PlayerPrefs.SetInt("TutorialSeen", 1);
        game.Run("type mainSceneInputField Lancer", "call GameManager startGame", "wait 0.5");
        Assert.Equal("inGameScene", game.Screens());
        Assert.True(game.player.gameObject.activeSelf);
        Assert.Equal("Lancer", game.player.name);
        Assert.Equal("Lancer", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("Lancer", game.player.playerName.text);
    }

    [Fact]
    public void AnEmptyNamePlaysAsTheDefaultNameFromBothScreens()
    {
        // The name given with no typed text is kept, to compare after dying and starting again
        // from the dead screen with an empty field.
        Game game = new Game().Play();
        string defaultName = game.player.name;
        Assert.False(string.IsNullOrEmpty(defaultName));
        game.Die().Run("type deadSceneInputField", "call GameManager startGame", "wait 0.1");
        Assert.Equal(defaultName, game.player.name);
    }

    [Fact]
    public void TheFirstPlayGoesThroughTheTutorialAndSettingsFirst()
    {
        // On fresh progress startGame opens the tutorial with the player inactive; closing it
        // saves TutorialSeen and leads to settings, and only closing settings puts the player in
        // the arena.
        Game game = new Game().Run("call GameManager startGame");
        Assert.Equal("tutorialScene", game.Screens());
        Assert.False(game.player.gameObject.activeSelf);
        game.Run("call GameManager CloseTutorial");
        Assert.Equal("settingsScene", game.Screens());
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialSeen"));
        game.Run("call GameManager closeSettingsScene");
        Assert.Equal("inGameScene", game.Screens());
        Assert.True(game.player.gameObject.activeSelf);
    }

    [Fact]
    public void TheTutorialAnimationsTakeTurnsAndClosingReturnsToTheMainScreen()
    {
        // The two animations and captions swap every two seconds, so the first is back after 4;
        // CloseTutorial returns to the screen that opened it, the main screen here and the dead
        // screen after a death.
        Game game = new Game().Run("call GameManager getTutorialScene false", "wait 0.1");
        Assert.Equal("tutorialScene", game.Screens());
        Assert.True(game.gm.tutorialAnim1.activeSelf);
        Assert.Equal("Collect pieces to fill your boost bar!", game.gm.tutorialScreenText.text);
        game.Run("wait 2");
        Assert.True(game.gm.tutorialAnim2.activeSelf);
        Assert.False(game.gm.tutorialAnim1.activeSelf);
        Assert.Equal("Slain your enemies by hitting your spear!", game.gm.tutorialScreenText.text);
        game.Run("wait 2");
        Assert.True(game.gm.tutorialAnim1.activeSelf);
        game.Run("call GameManager CloseTutorial");
        Assert.Equal("mainScene", game.Screens());
        game.Play().Die().Run("call GameManager getTutorialScene false", "call GameManager CloseTutorial");
        Assert.Equal("deadScene,deadSceneObjects", game.Screens());
    }

    [Fact]
    public void TheChosenControllerIsLitSavedAndSnapsTheJoystickToTheFinger()
    {
        Game game = new Game().Run("call GameManager getSettingsScene", "call GameManager changeController 1");
        Assert.Equal("settingsScene", game.Screens());
        Assert.Equal(Color.white, game.gm.controllersParent.GetChild(1).GetComponent<UnityEngine.UI.Image>().color);
        Assert.NotEqual(Color.white, game.gm.controllersParent.GetChild(0).GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(1, PlayerPrefs.GetInt("ControllerId"));
        Assert.True(game.gm.joyStick.SnapsToFinger);
        Assert.False(game.gm.joystickBase.enabled);
        game.Run("call GameManager closeSettingsScene");
        Assert.Equal("mainScene", game.Screens());
    }

    [Fact]
    public void DeathShowsTheKillerThenTheDeadScreenWithResultsSavedAndSent()
    {
        Game game = new Game().Play();
        game.player.gainBoostScore();
        string killer = game.knight(0).name;
        // gainBoostScore gives 3 points; knight 0's name is read beforehand because the death
        // message naming it shows at once, before the 4-second wait brings the dead screen.
        game.Pierce(game.player, game.knight(0));
        Assert.True(game.player.isDead);
        Assert.Equal("Piked by '" + killer + "'", game.gm.playerController.deadText.text);
        Assert.True(game.gm.playerController.deadText.gameObject.activeSelf);
        game.Run("wait 4");
        Assert.Equal("deadScene,deadSceneObjects", game.Screens());
        Assert.False(game.player.gameObject.activeSelf);
        Assert.Equal("3", game.gm.lastPlayerScoreText.text);
        Assert.Equal("3", game.gm.bestPlayerScoreText.text);
        Assert.Equal(3, PlayerPrefs.GetInt("BestScore"));
        // The 3 points reach the highscore board, but nothing is sent to the kills board because
        // the player killed no one.
        Assert.Equal(3, SocialPlatformsManager.instance.boards["highscore"]);
        Assert.False(SocialPlatformsManager.instance.boards.ContainsKey("kills"));
        Assert.True(game.gm.startBiggerArea.activeSelf);
        Assert.False(game.gm.defaultPlayButton.activeSelf);
        Assert.False(game.Printed("Ad: interstitial shown"));
    }

    [Fact]
    public void TheDeadScreenKeepsABestOnlyWhenItIsBeaten()
    {
        PlayerPrefs.DeleteAll();
        // A saved best of 50 and best kill of 4 outlast this game's 3 points and zero kills.
        PlayerPrefs.SetInt("BestScore", 50);
        PlayerPrefs.SetInt("BestKill", 4);
        Game game = new Game(keepProgress: true).Play();
        game.player.gainBoostScore();
        game.Die();
        Assert.Equal("3", game.gm.lastPlayerScoreText.text);
        Assert.Equal("50", game.gm.bestPlayerScoreText.text);
        Assert.Equal("4", game.gm.bestKillText.text);
    }

    /// <summary>Plays a game of the given length and score from the third session on, and dies.</summary>
    static Game rateableGame(float seconds, float enemySize, Game game = null)
    {
        // Progress is reset to a session count of 2 so the launch is the third session; passing a
        // game plays again in the same session instead.
        if (game == null)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("SessionCount", 2);
            game = new Game(keepProgress: true);
        }
        game.Play();
        game.gm.playerDieTime = seconds;
        game.player.gainScore(enemySize, true);
        return game.Die();
    }

    [Fact]
    public void TheRatePopupComesFromTheThirdSessionAfterALongGoodGameOnce()
    {
        PlayerPrefs.DeleteAll();
        // With a preset count of 1 this is only the second session, so a long, high-scoring game
        // prints an interstitial but brings no rate popup.
        PlayerPrefs.SetInt("SessionCount", 1);
        Game game = new Game(keepProgress: true).Play();
        game.gm.playerDieTime = 30f;
        game.player.gainScore(4f, true);
        game.Die();
        Assert.False(game.gm.ratePopUp.activeSelf);
        Assert.True(game.Printed("Ad: interstitial shown"));

        // 19 seconds with enemy size 4 and 21 seconds with size 3 both fail, while 21 seconds with
        // size 4 brings the popup.
        Assert.False(rateableGame(19f, 4f).gm.ratePopUp.activeSelf);
        Assert.False(rateableGame(21f, 3f).gm.ratePopUp.activeSelf);
        game = rateableGame(21f, 4f);
        Assert.Equal("ratePopUp", game.Screens());

        // Closing returns to the dead screen and keeps the rate button; another qualifying game in
        // the same session shows no popup.
        game.Run("click closeRateButton");
        Assert.Equal("deadScene,deadSceneObjects", game.Screens());
        Assert.True(game.gm.rateButton.activeSelf);
        rateableGame(21f, 4f, game);
        Assert.False(game.gm.ratePopUp.activeSelf);
        Assert.True(game.gm.rateButton.activeSelf);
    }

    [Fact]
    public void RatingOpensTheStorePageAndIsRemembered()
    {
        // Rating opens the rate store page and saves GameRated, after which the rate button goes,
        // the popup stops and the share button shows.
        Game game = rateableGame(21f, 4f).Run("click rateNowButton");
        Assert.True(game.Printed("Opened " + Utils.StorePageURLRate));
        Assert.Equal(1, PlayerPrefs.GetInt("GameRated"));
        Assert.Equal("deadScene,deadSceneObjects", game.Screens());
        Assert.False(game.gm.rateButton.activeSelf);
        rateableGame(21f, 4f, game);
        Assert.False(game.gm.ratePopUp.activeSelf);
        Assert.True(game.gm.shareGameButton.activeSelf);
    }
}
