/*
 * Builds the whole game world in code and wires every field the game's components read. Build
 * resets the static state left by an earlier build, creates the manager objects, and sets
 * GameManager's arena bounds, speeds and colours. It then makes the two pool templates and the
 * player knight. Last, it builds a canvas with one child per screen, fills GameManager's and
 * PlayerController's fields from it, and hides the screens that start closed. All objects come
 * from the child helper, which add, screen and button wrap, so any object made under a
 * RectTransform gets a RectTransform of its own.
 */
using System.Collections.Generic;
using CnControls;
using Spine.Unity;
using UM_ScreenShotSharerExample;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scene that Unity would load, built in code: the managers, the Knight and BoostPiece prefabs and
/// their pools, the player, and every screen, with the fields wired as the scene wires them. Each object
/// is named after the field that holds it. The start and the tests build it through here.
/// </summary>
public static class ArenaScene
{
    // Skin 0 is free; every other skin has one unlock rule.
    static readonly string[] skinNames = { "Squire", "Ember", "Frost", "Moss", "Dune", "Thumbs Up", "Bluebird", "Rook", "Viper", "Gilded", "Ghost", "Warlord", "Reaper", "Sovereign" };
    /// <summary>
    /// Each rule is "kind count" and is split on the space in the skin loop, at the same index as
    /// skinNames, so the two arrays must stay the same length. Skin 0's empty rule splits to a
    /// single empty word, which matches no case, so it gets no rule.
    /// </summary>
    static readonly string[] skinRules = { "", "kills 5", "game 2", "score 500", "time 60", "facebook", "twitter", "kills 25", "game 5", "score 1500", "time 180", "kills 100", "game 10", "score 5000" };

    /// <summary>
    /// The server address ends up in the handler's serverURL, which its Start copies into the
    /// static address used by every promotion request.
    /// </summary>
    public static void Build(string crossPromotionServer)
    {
        // The handler's loaded flag and Result are static, so they are cleared here; otherwise a
        // second build would start with the first build's promotion already loaded.
        EngineHost.Clear();
        CrossPromotionHandler.CrosspromoLoaded = false;
        CrossPromotionHandler.Result = null;

        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        PoolManager poolManager = new GameObject("PoolManager").AddComponent<PoolManager>();
        new GameObject("AIManager").AddComponent<AIManager>();
        new GameObject("Utils").AddComponent<Utils>();
        // serverURL is set here, before the handler's Start reads it.
        new GameObject("CrossPromotionHandler").AddComponent<CrossPromotionHandler>().serverURL = crossPromotionServer;
        new GameObject("AdManager").AddComponent<AdManager>();
        new GameObject("SocialPlatformsManager").AddComponent<SocialPlatformsManager>();
        new GameObject("CaptureScreenshot").AddComponent<CaptureScreenshot>();
        gm.eventSystem = new GameObject("eventSystem").AddComponent<EventSystem>();

        // The arena is the square from -50 to 50 on both axes; Brain turns a computer knight back
        // toward its centre once it is more than 45 from it along an axis.
        gm.min_x_position = gm.min_y_position = -50f;
        gm.max_x_position = gm.max_y_position = 50f;
        gm.initialMoveSpeed = 5f;
        gm.initialRotateSpeed = 4f;
        gm.initialSpearSize = 1f;
        gm.maxSpearSize = 8f;
        gm.moveSpeedDivider = 3f;
        gm.rotateSpeedDivider = 3f;
        gm.colorList = new List<Color> { new Color(0.91f, 0.3f, 0.24f), new Color(0.2f, 0.6f, 0.86f), new Color(0.18f, 0.8f, 0.44f), new Color(0.95f, 0.77f, 0.06f),
            new Color(0.61f, 0.35f, 0.71f), new Color(0.9f, 0.49f, 0.13f), new Color(0.1f, 0.74f, 0.61f), new Color(0.93f, 0.44f, 0.64f) };
        // There are 14 skins and 8 colours, so the colours repeat: skin 8 gets colour 0 (8 % 8)
        // and skin 13 gets colour 5 (13 % 8).
        gm.skinColors = new List<Color>();
        for (int i = 0; i < skinNames.Length; i++)
        {
            gm.skinColors.Add(gm.colorList[i % gm.colorList.Count]);
        }

        // The pool template for boost pieces. It is made inactive so the template itself never
        // takes part in play.
        GameObject piece = new GameObject("BoostPiece", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D));
        piece.tag = "BoostPiece";
        piece.SetActive(false);
        piece.GetComponent<Rigidbody2D>().drag = 3f;
        piece.GetComponent<BoxCollider2D>().isTrigger = true;
        piece.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        // Each pool is named after the tag of its template. Pool knights get a Brain, while the
        // player built below gets a PlayerController in its place.
        poolManager.pools = new List<PoolManager.ObjectPool>
        {
            new PoolManager.ObjectPool { prefab = buildKnight("Knight", false).gameObject, maximumInstances = 40, poolName = "Knight" },
            new PoolManager.ObjectPool { prefab = piece, maximumInstances = 900, poolName = "BoostPiece" }
        };

        // The player is a separate knight outside the pools, so both GameManager and
        // PlayerController hold it.
        gm.player = buildKnight("player", true);
        PlayerController pc = gm.playerController = gm.player.GetComponent<PlayerController>();
        pc.playerKnight = gm.player;
        pc.initialZoomFactor = 10f;
        pc.lowAlphaWhite = new Color(1f, 1f, 1f, 0.35f);
        // The arrow, dead text and camera are children of the player's root, not of its body, so
        // turning the body does not turn them. The arrow starts hidden, and show only reports it
        // while it is active.
        pc.controllerArrow = child(gm.player.transform, "controllerArrow", typeof(SpriteRenderer)).transform;
        pc.controllerArrow.gameObject.SetActive(false);
        pc.deadText = child(gm.player.transform, "deadText", typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
        pc.gameCamera = child(gm.player.transform, "gameCamera", typeof(Camera)).GetComponent<Camera>();

        // The canvas has a RectTransform, so every screen and widget made under it gets one too;
        // later casts to RectTransform depend on this.
        Transform canvas = new GameObject("canvas", typeof(RectTransform)).transform;

        Transform main = screen(canvas, "mainScene", out gm.mainScene);
        gm.mainSceneInputField = add<InputField>(main, "mainSceneInputField");
        ColorSelector colorSelector = add<ColorSelector>(main, "colorSelector");
        colorSelector.bodyColor = add<Image>(colorSelector.transform, "bodyColor");
        colorSelector.skinBodyColor = add<Image>(colorSelector.transform, "skinBodyColor");
        CrossPromotionButton promotion = add<CrossPromotionButton>(main, "crossPromotionButton");
        // The Button sits on the same object as the CrossPromotionButton, not on a child.
        promotion.button = promotion.gameObject.AddComponent<Button>();
        promotion.appIcon = add<Image>(promotion.transform, "appIcon");
        promotion.appName = add<Text>(promotion.transform, "appName");
        ((RectTransform)promotion.transform).sizeDelta = new Vector2(200f, 80f);
        ((RectTransform)promotion.transform).anchoredPosition = new Vector2(-220f, 0f);

        Transform inGame = screen(canvas, "inGameScene", out gm.inGameScene);
        gm.joyStick = add<SimpleJoystick>(inGame, "joyStick");
        gm.joystickBack = add<Image>(gm.joyStick.transform, "joystickBack");
        gm.joystickBase = add<Image>(gm.joyStick.transform, "joystickBase");
        gm.boostButton = add<SimpleButton>(inGame, "boostButton");
        // The boost button's own Image is the speed button image, and its hover image is a child
        // of it.
        pc.speedButtonImage = gm.boostButton.gameObject.AddComponent<Image>();
        pc.speedButtonHoverImage = add<Image>(gm.boostButton.transform, "speedButtonHoverImage");
        pc.boostBarCursorImage = add<Image>(inGame, "boostBarCursorImage");
        pc.boostBarGlow = child(inGame, "boostBarGlow");
        pc.boostGlowImage = add<Image>(pc.boostBarGlow.transform, "boostGlowImage");
        gm.leaderBoard = child(inGame, "leaderBoard").transform;
        // Five leaderboard rows, each a name Text with its score Text as a child, for example
        // leaderboardName3 holding leaderboardScore3. No field holds them.
        for (int i = 1; i <= 5; i++)
        {
            add<Text>(add<Text>(gm.leaderBoard, "leaderboardName" + i).transform, "leaderboardScore" + i);
        }
        gm.leaderboardPlayerArea = child(gm.leaderBoard, "leaderboardPlayerArea");
        gm.leaderBoardPlayerNameText = add<Text>(gm.leaderboardPlayerArea.transform, "leaderBoardPlayerNameText");
        gm.leaderBoardPlayerScoreText = add<Text>(gm.leaderboardPlayerArea.transform, "leaderBoardPlayerScoreText");
        gm.playerScoreText = add<Text>(inGame, "playerScoreText");
        gm.playerSurviveTimeText = add<Text>(inGame, "playerSurviveTimeText");
        gm.playerKillText = add<Text>(inGame, "playerKillText");
        // The screenshot button starts at x 1000. Show lists a button only while its x is below
        // half the screen width, so it stays unlisted unless the screen is wider than 2000.
        gm.takeScreenshotButton = (RectTransform)button(inGame, "takeScreenshotButton", gm.takeScreenshot).transform;
        gm.takeScreenshotButton.localPosition = new Vector3(1000f, 0f, 0f);

        Transform dead = screen(canvas, "deadScene", out gm.deadScene);
        gm.lastKillText = add<Text>(dead, "lastKillText");
        gm.lastPlayerScoreText = add<Text>(dead, "lastPlayerScoreText");
        gm.lastSurviveTimeText = add<Text>(dead, "lastSurviveTimeText");
        gm.bestKillText = add<Text>(dead, "bestKillText");
        gm.bestPlayerScoreText = add<Text>(dead, "bestPlayerScoreText");
        gm.bestSurviveTimeText = add<Text>(dead, "bestSurviveTimeText");
        // Both rate buttons call rateGame: this one passes false and the pop-up's rateNowButton
        // passes true.
        gm.rateButton = button(dead, "rateButton", () => gm.rateGame(false));
        gm.shareGameButton = button(dead, "shareGameButton", gm.shareGame);
        gm.facebookLikeButton = button(dead, "facebookLikeButton", gm.likeFacebook);
        gm.twitterLikeButton = button(dead, "twitterLikeButton", gm.followTwitter);
        // The play controls are a screen of their own next to the dead screen. Neither is in the
        // hidden list, so both start active, like mainScene and inGameScene.
        Transform deadObjects = screen(canvas, "deadSceneObjects", out gm.deadSceneObjects);
        gm.deadSceneInputField = add<InputField>(deadObjects, "deadSceneInputField");
        // This button starts an incentivized ad instead of a plain game; defaultPlayButton starts
        // the game directly.
        gm.startBiggerArea = button(deadObjects, "startBiggerArea", gm.ShowIncentivizedAd);
        gm.defaultPlayButton = button(deadObjects, "defaultPlayButton", gm.startGame);

        Transform tutorial = screen(canvas, "tutorialScene", out gm.tutorialScene);
        // tutorialObjects is also in the hidden list, so showing the tutorial screen alone does
        // not show these animations.
        gm.tutorialObjects = child(tutorial, "tutorialObjects");
        gm.tutorialAnim1 = child(gm.tutorialObjects.transform, "tutorialAnim1", typeof(SkeletonAnimation));
        gm.tutorialAnim2 = child(gm.tutorialObjects.transform, "tutorialAnim2", typeof(SkeletonAnimation));
        gm.tutorialScreenText = add<Text>(tutorial, "tutorialScreenText");

        Transform settings = screen(canvas, "settingsScene", out gm.settingsScene);
        gm.controllersParent = child(settings, "controllersParent").transform;
        // The two controller choices are held in no field; they are reached only through
        // controllersParent.
        add<Image>(gm.controllersParent, "joystickController");
        add<Image>(gm.controllersParent, "fingerController");

        Transform skins = screen(canvas, "skinsScene", out gm.skinsScene);
        gm.skinsSlider = (RectTransform)child(skins, "skinsSlider").transform;
        gm.skinsParent = child(gm.skinsSlider, "skinsParent").transform;
        // A skin's sibling index under skinsParent is its id, so the order of skinNames is the
        // order of ids.
        for (int i = 0; i < skinNames.Length; i++)
        {
            SkinController skin = add<SkinController>(gm.skinsParent, "Skin" + i);
            skin.skinName = add<Text>(skin.transform, "skinName");
            skin.skinName.text = skinNames[i];
            // The sprites are blank textures of the given sizes, made only so the fields are not
            // empty.
            skin.bodySprite = Sprite.Create(new Texture2D(256, 256), new Rect(0f, 0f, 256f, 256f), Vector2.zero);
            skin.spearSprite = Sprite.Create(new Texture2D(64, 256), new Rect(0f, 0f, 64f, 256f), Vector2.zero);
            // For example, "kills 25" sets killProgressCount to 25 and "time 180" sets surviveTime
            // to 180. The two social rules carry no number and only set their flag.
            string[] rule = skinRules[i].Split(' ');
            switch (rule[0])
            {
                case "kills": skin.killProgressCount = int.Parse(rule[1]); break;
                case "game": skin.oneGameKillCount = int.Parse(rule[1]); break;
                case "score": skin.scoreCount = int.Parse(rule[1]); break;
                case "time": skin.surviveTime = int.Parse(rule[1]); break;
                case "facebook": skin.isLikeFacebookSkin = true; break;
                case "twitter": skin.isFollowTwitterSkin = true; break;
            }
        }
        gm.skinBodyHeadAnim = add<SkeletonAnimation>(skins, "skinBodyHeadAnim");
        gm.skinBodySpearSprite = add<SpriteRenderer>(skins, "skinBodySpearSprite");

        // The pop-up screen exists only to hold the raw image that shows a screenshot.
        gm.screenshotImage = add<RawImage>(screen(canvas, "screenShotPopUp", out gm.screenShotPopUp), "screenshotImage");
        Transform unlocked = screen(canvas, "skinUnlockedScreen", out gm.skinUnlockedScreen);
        gm.unlockedSkinImage = add<RawImage>(unlocked, "unlockedSkinImage");
        gm.unlockedSkinName = add<Text>(unlocked, "unlockedSkinName");
        Transform rate = screen(canvas, "ratePopUp", out gm.ratePopUp);
        // The pop-up's two buttons are held in no field; only their listeners reach the game.
        button(rate, "rateNowButton", () => gm.rateGame(true));
        button(rate, "closeRateButton", gm.closeRatePopup);

        // The screens left out of this list (main, in-game, dead and its play controls) remain
        // active when Build returns.
        foreach (GameObject hidden in new[] { gm.tutorialScene, gm.tutorialObjects, gm.settingsScene, gm.skinsScene, gm.screenShotPopUp, gm.skinUnlockedScreen, gm.ratePopUp })
        {
            hidden.SetActive(false);
        }
    }

    /// <summary>
    /// A knight inactive until spawned: the root turns nothing, the body turns and holds the spear,
    /// which starts at the body's edge and points ahead along its local left.
    /// </summary>
    static Knight buildKnight(string name, bool isPlayer)
    {
        // The root holds the physics and game components. A computer knight gets a Brain and the
        // player gets a PlayerController, and each reads the same Knight.
        GameObject root = new GameObject(name, typeof(Knight), isPlayer ? typeof(PlayerController) : typeof(Brain), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CollisionManager));
        root.tag = "Knight";
        root.SetActive(false);
        root.GetComponent<BoxCollider2D>().isTrigger = true;
        Knight knight = root.GetComponent<Knight>();
        knight.nameColor = Color.white;
        knight.body = child(root.transform, "body").transform;
        knight.spear = child(knight.body, "Spear", typeof(SpriteRenderer), typeof(BoxCollider2D)).transform;
        knight.spear.tag = "Spear";
        // The spear sits 0.5 to the left of the body's centre. Its box is 1.5 wide with its centre
        // at -0.75, so in the spear's space it spans -1.5 to 0, and in the body's space -2 to -0.5
        // at unit scale.
        knight.spear.localPosition = new Vector3(-0.5f, 0f, 0f);
        BoxCollider2D spearBox = knight.spear.GetComponent<BoxCollider2D>();
        spearBox.isTrigger = true;
        spearBox.size = new Vector2(1.5f, 0.25f);
        spearBox.offset = new Vector2(-0.75f, 0f);
        knight.headAnim = child(knight.body, "headAnim", typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
        knight.shadowAnim = child(knight.body, "shadowAnim", typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
        knight.spearGlow = child(knight.body, "spearGlow", typeof(SpriteRenderer));
        // The glow starts off.
        knight.spearGlow.SetActive(false);
        // The name, death effect and trail hang from the root rather than the body, so they do not
        // turn with it.
        knight.playerName = child(root.transform, "playerName", typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
        knight.dieEffect = child(root.transform, "dieEffect", typeof(SpriteRenderer));
        knight.boostTrail = child(root.transform, "boostTrail", typeof(TrailRenderer)).GetComponent<TrailRenderer>();
        return knight;
    }

    /// <summary>
    /// Makes a named object with the given components and parents it, returning the object, not the
    /// component.
    /// </summary>
    static GameObject child(Transform parent, string name, params System.Type[] components)
    {
        List<System.Type> types = new List<System.Type>(components);
        // RectTransform is put first so that it, not a plain Transform, becomes the object's
        // transform; this is how UI children inherit it.
        if (parent is RectTransform)
        {
            types.Insert(0, typeof(RectTransform));
        }
        GameObject go = new GameObject(name, types.ToArray());
        // The parent is set after creation, so the object is first made at the root and then moved
        // under the parent.
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// Makes a child holding exactly one component of type T and returns that component.
    /// </summary>
    static T add<T>(Transform parent, string name) where T : Component
    {
        return child(parent, name, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// The out parameter writes the screen object straight into the caller's field, for example
    /// gm.deadScene. The transform is returned so widgets can be added under it.
    /// </summary>
    static Transform screen(Transform canvas, string name, out GameObject field)
    {
        field = child(canvas, name);
        return field.transform;
    }

    /// <summary>A button whose onClick calls the game, as the scene's OnClick list does.</summary>
    static GameObject button(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        // The listener is added once per call, so calling this twice for one object would make two
        // buttons.
        GameObject go = child(parent, name, typeof(Button));
        go.GetComponent<Button>().onClick.AddListener(onClick);
        return go;
    }
}
