/*
 * Runs one game session's flow: startup, spawning, the menus and the end-of-run bookkeeping. Awake
 * wires the leaderboard texts, reads each skin's lock state from PlayerPrefs and queues skins
 * whose unlock goals are already met. Start loads the nickname pool, spawns pooled boost pieces
 * and AI knights, registers them and the player with AIManager, and opens either the main or the
 * dead screen. startGame resets counters and raises OnGameStart; getDeadSceneCourutine saves the
 * run's stats, picks the next screen (rate popup, interstitial, screenshot popup or skin unlock)
 * and raises OnGameEnd. Menus share state through PlayerPrefs keys and unlockedSkinList, which
 * every close handler drains from the front.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;

using Spine;
using Spine.Unity;

using UM_ScreenShotSharerExample;

using GameAnalyticsSDK;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; other scripts reach the manager through this field.
    /// </summary>
    public static GameManager Instance;

    /// <summary>
    /// Play area bounds; knights and boost pieces spawn at least 10 units inside each edge.
    /// </summary>
    public float max_x_position, max_y_position, min_x_position, min_y_position;

    public float mapRange = 1f;

    public float initialMoveSpeed, initialSpearSize, initialRotateSpeed, maxSpearSize;

    public float rotateSpeedDivider, moveSpeedDivider;

    public Knight player;
    public PlayerController playerController;

    /// <summary>
    /// colorList is the palette indexed by the PlayerColorId pref. skinColors is indexed by skin
    /// id, so it needs an entry for every skin index that can be equipped.
    /// </summary>
    public List<Color> colorList;
    public List<Color> skinColors;


    /// <summary>
    /// deadScene and deadSceneObjects are switched on and off together throughout this class.
    /// </summary>
    public GameObject deadScene;
    public GameObject mainScene;
    public GameObject inGameScene, tutorialScene, settingsScene, screenShotPopUp, skinUnlockedScreen, skinsScene, ratePopUp;
    public GameObject startBiggerArea;
    public GameObject defaultPlayButton;
    public GameObject tutorialObjects, rateButton;

    public GameObject tutorialAnim1, tutorialAnim2;

    public GameObject leaderboardPlayerArea;
    public GameObject facebookLikeButton, twitterLikeButton, shareGameButton;

    public GameObject deadSceneObjects;

    public GameObject socialLeaderboardButton, settingsButton;

    public GameObject playerboard;

    public GameObject crossPromotionPanel;

    // WEB SPECIFIC //
    public GameObject skinUnlockedScreenWeb,gameAnalyticsObject;
    public GameObject tutorialObjectsWeb, tutorialAnim1Web, tutorialAnim2Web;
    // WEB SPECIFIC END //

    public GameObject skinsNextButton, skinsPrevButton;

    public Transform skinsButtonObjects, skinsButtonBackground, skinBody,
        skinsButtonBackground2;

    public Camera mainCamera;
    public CanvasScaler canvasScaler;

    public HorizontalScrollSnap skinsHorizontalScrollSnap;

    public RectTransform matchResults;

    public RectTransform tutorialButton;

    public Transform leaderBoard, controllersParent, skinsParent;
    public RectTransform skinsSlider;

    public RectTransform takeScreenshotButton;

    public InputField mainSceneInputField, deadSceneInputField;

    public CnControls.SimpleButton boostButton;

    public CnControls.SimpleJoystick joyStick;

    SkeletonAnimation tutorialAnimation1, tutorialAnimation2;
    SkeletonAnimation tutorialAnimation1Web, tutorialAnimation2Web;

    public Text  tutorialScreenText, playerScoreText, playerSurviveTimeText, playerKillText, unlockedSkinName,unlockedSkinNameWeb;
	
    // WEB SPECIFIC //
    public int tutorialScreenTextWebSize = 35;

    public float boostButtonWebScale = 0.8f;
    public float matchResultsWebOffsetY = 100;
    public float gameScreenItemsWebScale = 0.75f;
    // WEB SPECIFIC END //

    [System.Runtime.InteropServices.DllImport ("__Internal")]
	private static extern void HideUI();

	[System.Runtime.InteropServices.DllImport ("__Internal")]
	private static extern void ShowUI();

    /// <summary>
    /// isRated mirrors the GameRated pref. ratePopUpShowed stays true while the rate popup is up
    /// this session, and it holds back the interstitial, screenshot and skin screens at the end of
    /// a run.
    /// </summary>
    bool isRated, isFirstTutorial, ratePopUpShowed;

    int lastScreenWidth = 0, lastScreenHeight = 0;
    float lastAspectRatio = 0f;

    int tempColorId;
    int playerRank;
    int settingsType;

    /// <summary>
    /// Survive time of the run whose screenshot popup is open, kept because playerDieTime is zeroed
    /// before screenshotCloser checks interstitial eligibility.
    /// </summary>
    int tempDieTime;

    float initialCameraHeight, initialCameraWidth;

    Vector3 skinsButtonBackgroundInitialScale, skinBodyPositionOffset;

    float playerSpawnTime;
    bool playerSpawned;
    Vector3 viewportBottomRight;
    Vector3 spawnPosition;
    Vector3 tempPos;

    /// <summary>
    /// Scratch values for the selection sort in printScores.
    /// </summary>
    int max, maxIndex, tempScore;
    string tempName;
    /// <summary>
    /// Makes printScores assign the random starting rank only once per run; startGame clears it.
    /// </summary>
    bool firstRankFlag;

    string sString = " s";

    /// <summary>
    /// Handle to the running tutorial loop, so reopening or closing the tutorial can stop it first.
    /// </summary>
    Coroutine tutorialRoutine;

    /// <summary>
    /// Tint for controller icons that are not selected; the selected one is drawn white.
    /// </summary>
    Color semiAlphaColor = new Color(1f, 1f, 1f, 0.35f);

    /// <summary>
    /// playerScore, playerKillCount and playerDieTime are zeroed in startGame and read at the end
    /// of a run. controllerType mirrors the ControllerId pref.
    /// </summary>
    public int playerScore, playerKillCount, controllerType;
    float playerLeaderboardTime;
    /// <summary>
    /// Survive time of the current run, shown with an "s" suffix. Update slides in the screenshot
    /// button once it passes 3.
    /// </summary>
    public float playerDieTime;

    public Text lastKillText, lastPlayerScoreText, lastSurviveTimeText, bestKillText, bestPlayerScoreText, bestSurviveTimeText, leaderBoardPlayerNameText, leaderBoardPlayerScoreText;
    /// <summary>
    /// One Text pair per leaderboard row, built in Awake from leaderBoard's children.
    /// </summary>
    Text[] leaderboardNames, leaderboardScores;

    ScrollRect skinsScrollView;

    public EventSystem eventSystem;

    public Image joystickBack, joystickBase;

    public RawImage screenshotImage, unlockedSkinImage,unlockedSkinImageWeb;
    /// <summary>
    /// Whether the rewarded start-bigger offer may be shown on the dead screen. A finished rewarded
    /// ad clears it, and each run end sets it again.
    /// </summary>
    bool isStartBiggerReady;

    public SpriteRenderer skinBodySpearSprite;
    
    public SkeletonAnimation skinBodyHeadAnim;
    /// <summary>
    /// Crown slot of the skin preview skeleton; changeSkinBody always hides it.
    /// </summary>
    Slot skinBodyCrownSlot;

    /// <summary>
    /// Records whether a replayed tutorial was opened from the main screen (true) or the dead
    /// screen (false), so CloseTutorial returns there.
    /// </summary>
    bool isMainSceneTutorial;

    public delegate void GameActions();
    /// <summary>
    /// Static events raised at the end of startGame and of getDeadSceneCourutine.
    /// </summary>
    public static event GameActions OnGameStart, OnGameEnd;

    /// <summary>
    /// knights holds the pooled AI knight objects spawned in Start. pNames is the nickname pool:
    /// Start fills it from a resource and SpawnKnights removes each name it hands out.
    /// </summary>
    public List<GameObject> knights;
    public List<string> pNames;

    /// <summary>
    /// Skin index is the child order under skinsParent. The same number is stored as EquippedSkinId
    /// and used as the Spine skin name in changeSkinBody.
    /// </summary>
    public List<SkinController> skinsList;

    List<int> scores = new List<int>();
    List<string> names = new List<string>();
    /// <summary>
    /// Queue of skin indices whose goal is met but whose unlock screen has not been shown. Handlers
    /// take index 0, show it through getSkinUnlockScreen and remove it.
    /// </summary>
    List<int> unlockedSkinList;

    static int NUMBER_OF_BOOSTPIECES = 30, NUMBER_OF_KNIGHTS = 40;
    static int startBiggerTreshold = 300;

    /// <summary>
    /// Sets up the singleton and the frame rate, restores the player name, builds the leaderboard
    /// text arrays, loads skin lock states, equips the saved skin and queues skins already earned.
    /// </summary>
    void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        // Unity ignores targetFrameRate while vSyncCount is nonzero, so vSync is turned off for
        // the 60 fps cap to apply.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        deadSceneInputField.text = PlayerPrefs.GetString("PlayerName");

        tutorialAnimation1 = tutorialAnim1.GetComponent<SkeletonAnimation>();
        tutorialAnimation2 = tutorialAnim2.GetComponent<SkeletonAnimation>();

        // The last child of leaderBoard is left out. Child i holds the name Text and its first
        // child the score Text. printScores writes rows 0 to 4, so leaderBoard needs at least six
        // children.
        leaderboardNames = new Text[leaderBoard.childCount - 1];
        leaderboardScores = new Text[leaderBoard.childCount - 1];

        for (int i = 0; i < leaderboardNames.Length; i++)
        {
            leaderboardNames[i] = leaderBoard.GetChild(i).GetComponent<Text>();
            leaderboardScores[i] = leaderBoard.GetChild(i).GetChild(0).GetComponent<Text>();
        }

        // The crown slot is looked up once here, and changeSkinBody reuses it.
        skinBodyCrownSlot = skinBodyHeadAnim.Skeleton.FindSlot("crown");

        skinsList = new List<SkinController>();
        for (int i = 0; i < skinsParent.childCount; i++)
        {
            skinsList.Add(skinsParent.GetChild(i).GetComponent<SkinController>());
            // A skin is locked unless its "SkinStatus" + object name pref is nonzero; a missing
            // key counts as 0.
            if(PlayerPrefs.GetInt("SkinStatus"+ skinsList[i].transform.name, 0) == 0)
            {
                skinsList[i].isLocked = true;
            }
            else
            {
                skinsList[i].isLocked = false;
            }
        }

        // A missing EquippedSkinId reads as 0, so skin 0 is equipped on first launch. A stored id
        // at or beyond the skin count would throw here.
        skinsList[PlayerPrefs.GetInt("EquippedSkinId")].equipSkin();

        unlockedSkinList = new List<int>();
        // Only the first positive goal is tested, in this order: kill progress, one-game kills,
        // score, survive time. Example: a locked skin with oneGameKillCount 10 is queued when
        // BestKill is 12. Survive time needs a strictly greater value, so a BestSurviveTime of 60
        // does not meet a surviveTime of 60.
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLocked)
            {
                if(skinsList[i].killProgressCount > 0)
                {
                    if(PlayerPrefs.GetInt("KillProgressCount") >= skinsList[i].killProgressCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if(skinsList[i].oneGameKillCount > 0)
                {
                    if (PlayerPrefs.GetInt("BestKill") >= skinsList[i].oneGameKillCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].scoreCount > 0)
                {
                    if (PlayerPrefs.GetInt("BestScore") >= skinsList[i].scoreCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].surviveTime > 0)
                {
                    if (PlayerPrefs.GetInt("BestSurviveTime") > skinsList[i].surviveTime)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static AdManager events from
    /// calling a disabled manager.
    /// </summary>
    void OnEnable()
    {
        AdManager.OnRewardedAdResult += AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved += AdManager_OnRewardedAdRemoved;
    }
    /// <summary>
    /// When the rewarded ad becomes unavailable, the offer area is swapped back for the plain play
    /// button.
    /// </summary>
    void AdManager_OnRewardedAdRemoved()
    {
        CloseStartBigger();
    }
    void OnDisable()
    {
        AdManager.OnRewardedAdResult -= AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved -= AdManager_OnRewardedAdRemoved;
    }
    // Use this for initialization
    void Start()
    {
        // Splitting on both CR and LF with empty entries removed gives one name per line for
        // either line ending.
        TextAsset nickNamesAsset = Resources.Load<TextAsset>("nickNames");
        string[] names = nickNamesAsset.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < names.Length; i++)
        {
            pNames.Add(names[i]);
        }

        // Names must be loaded before SpawnKnights consumes them. The player is added to
        // AIManager's lists after all the knights.
        SpawnBoostPieces(NUMBER_OF_BOOSTPIECES);
        SpawnKnights();
        AIManager.Instance.knights.Add(player.transform);
        AIManager.Instance.locations.Add(player.transform.position);

        //starter
        PlayerPrefs.SetInt("SessionCount", PlayerPrefs.GetInt("SessionCount") + 1);

        // A missing GameRated key counts as not rated.
        isRated = PlayerPrefs.GetInt("GameRated", 0) == 0 ? false : true;
        
        // FacebookLiked picks which social button shows. likeFacebook and followTwitter flip the
        // pref, so the two buttons alternate.
        if(PlayerPrefs.GetInt("FacebookLiked") == 0)
        {
            facebookLikeButton.SetActive(true);
            twitterLikeButton.SetActive(false);
        }
        else
        {
            facebookLikeButton.SetActive(false);
            twitterLikeButton.SetActive(true);
        }

        isStartBiggerReady = true;

        // Restores the last and best run stats saved by getDeadSceneCourutine.
        lastKillText.text = "" + PlayerPrefs.GetInt("LastKill");
        lastPlayerScoreText.text = "" + PlayerPrefs.GetInt("LastScore");
        lastSurviveTimeText.text = "" + PlayerPrefs.GetInt("LastSurviveTime") + "s";

        bestKillText.text = "" + PlayerPrefs.GetInt("BestKill");
        bestPlayerScoreText.text = "" + PlayerPrefs.GetInt("BestScore");
        bestSurviveTimeText.text = "" + PlayerPrefs.GetInt("BestSurviveTime") + "s";

        // Skin 0 takes the chosen palette colour; any other skin takes its skinColors entry.
        if (PlayerPrefs.GetInt("EquippedSkinId", 0) == 0)
        {
            player.knightColor = getSelectedKnightColor(PlayerPrefs.GetInt("PlayerColorId"));
        }
        else
        {
            player.knightColor = skinColors[PlayerPrefs.GetInt("EquippedSkinId")];
        }

        // IsFirstPlay stays 0 until a run has ended, so a player's first launch opens the main
        // screen. After that the game opens on the dead screen and shows the first pending skin
        // unlock at once.
        if (PlayerPrefs.GetInt("IsFirstPlay") == 0)
        {
            mainScene.SetActive(true);
            inGameScene.SetActive(false);
            deadScene.SetActive(false);

            deadSceneObjects.SetActive(false);
        }
        else
        {
            deadScene.SetActive(true);
            deadSceneObjects.SetActive(true);
            mainScene.SetActive(false);
            inGameScene.SetActive(false);

			startBiggerArea.SetActive (false);
			defaultPlayButton.gameObject.SetActive (true);

            if(unlockedSkinList.Count > 0)
            {
                getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
                unlockedSkinList.Remove(unlockedSkinList[0]);
            }

        }

        // Reapplies the saved controller; this also logs a controller-select analytics event at
        // every launch.
        changeController(PlayerPrefs.GetInt("ControllerId"));
    }
    /// <summary>
    /// Refreshes the leaderboard every frame while it is visible. It also slides the screenshot
    /// button in once per run, after 3 seconds alive; startGame clears screenShotButtonOpened.
    /// </summary>
    void Update()
    {
        if (leaderBoard.gameObject.activeSelf)
        {
            printScores();
        }

        if(player.isDead == false)
        {
            if(playerDieTime > 3f)
            {
                if(screenShotButtonOpened == false)
                {
                    screenShotButtonOpened = true;
                    screenshotButtonOpener = StartCoroutine(takeScreenshotButtonMover(true));
                }
            }
        }
    }
    /// <summary>
    /// Each knight spawns at a random point at z = 1 and gets a random name from pNames. The name
    /// it reports back is then removed from the pool. If pNames is empty, Random.Range(0, 0)
    /// returns 0 and the index throws.
    /// </summary>
    void SpawnKnights()
	{
        for (int i = 0; i < NUMBER_OF_KNIGHTS; i++)
        {

            spawnPosition = new Vector3(Random.Range(min_x_position + 10f, max_x_position - 10f), Random.Range(min_y_position + 10f, max_y_position - 10f), 1);

            knights.Add(PoolManager.Instance.Spawn("Knight", spawnPosition, Quaternion.identity));
            knights[i].GetComponent<Knight>().SetName(pNames[Random.Range(0,pNames.Count)]);
            pNames.Remove(knights[i].GetComponent<Knight>().name);

            AIManager.Instance.knights.Add(knights[i].transform);
            AIManager.Instance.locations.Add(knights[i].transform.position);
        }
    }
    /// <summary>
    /// Places spawnCount pooled boost pieces at random points inside the same inset bounds as the
    /// knights.
    /// </summary>
    void SpawnBoostPieces(int spawnCount)
    {
        for (int i = 0; i < spawnCount; i++)
        {
            spawnPosition = new Vector3(Random.Range(min_x_position + 10f, max_x_position - 10f), Random.Range(min_y_position + 10f, max_y_position - 10f), 1);
            PoolManager.Instance.Spawn("BoostPiece", spawnPosition, Quaternion.identity);
        }
    }

    /// <summary>
    /// Unity's integer Random.Range excludes the maximum, so every index is valid; an empty
    /// colorList throws.
    /// </summary>
    public Color getRandomKnightColor()
    {
        return colorList[Random.Range(0, colorList.Count)];
    }

    /// <summary>
    /// colorId must be a valid index into colorList.
    /// </summary>
    public Color getSelectedKnightColor(int colorId)
    {
        return colorList[colorId];
    }

    /// <summary>
    /// screenshotTaken marks a run in which the player took a screenshot, which changes the
    /// end-of-run flow. screenShotButtonOpened keeps Update from sliding the button in twice.
    /// </summary>
    bool screenshotTaken, screenShotButtonOpened;
    Coroutine screenshotButtonOpener;

    /// <summary>
    /// Before the tutorial is seen, this only opens it and returns without raising OnGameStart.
    /// Trace: CloseTutorial sets TutorialSeen and opens settings. With neither menu active,
    /// settingsType becomes 2, and closeSettingsScene then calls startGame again, which this time
    /// starts the run.
    /// </summary>
    public void startGame()
    {
        screenShotButtonOpened = false;
        GameAnalytics.NewDesignEvent("UI_Button_play");

        if(PlayerPrefs.GetInt("TutorialSeen") == 0)
        {
            mainScene.SetActive(false);
            getTutorialScene(true);
            return;
        }
        else
        {
            // The name comes from the input field on whichever screen is showing. An empty field
            // gives a fixed default name.
            if (deadScene.activeSelf)
            {
                deadScene.SetActive(false);

                deadSceneObjects.SetActive(false);
                
                if (deadSceneInputField.text == string.Empty)
                {
                    player.SetName("pikes.io");
                }
                else
                {
                    player.SetName(deadSceneInputField.text);
                }
            }
            else
            {
                mainScene.SetActive(false);
                if (mainSceneInputField.text == string.Empty)
                {
                    player.SetName("pikes.io");
                }
                else
                {
                    player.SetName(mainSceneInputField.text);
                }
            }
            
            // Saved here so the dead screen's input field shows the same name after the run.
            PlayerPrefs.SetString("PlayerName", player.name);

            playerKillCount = 0;
            playerDieTime = 0;
            playerScore = 0;
            inGameScene.SetActive(true);
            // Clears leftover stick and boost input from the previous run, then puts the stick's
            // second child at a fixed anchored position and resets its base.
            joyStick.VerticalAxis.Value = 0;
            joyStick.HorizintalAxis.Value = 0;
            boostButton._virtualButton.IsPressed = false;
            joyStick.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector3(-42.99998f, -7, 0);
            joyStick.resetBase();

            firstRankFlag = false;
            
            player.gameObject.SetActive(true);

            // Play uses a drag threshold of 15. The skins screen raises it to 200 and
            // closeSkinsScene sets it back.
            eventSystem.pixelDragThreshold = 15;
        }

        screenshotTaken = false;

        if (OnGameStart != null)
        {
            OnGameStart();
        }
    }

    /// <summary>
    /// Ends a run after a 0.5 s delay. It hides the screenshot button, chooses the rate popup or
    /// rate/share buttons, resets the camera zoom and sets the start-bigger offer. It saves
    /// last/best stats and queues newly earned skins, then chooses the next screen, and finally
    /// hides the player and raises OnGameEnd.
    /// </summary>
    public IEnumerator getDeadSceneCourutine()
    {
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(takeScreenshotButtonMover(false));

        // The rate popup needs at least 3 sessions, no rating, a run over 20 s with score over
        // 150, and a popup never shown before. Example: in session 3, a 25 s run with score 200
        // and RatePopUpShowed 0 opens it and sets the pref to 1, so later runs show the rate
        // button instead.
        if (PlayerPrefs.GetInt("SessionCount") >= 3)
        {
            if (isRated == false)
            {
                if (playerDieTime > 20 && playerScore > 150)
                {
                    if (PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                    {
                        // Open rate popup
                        ratePopUpShowed = true;
                        ratePopUp.SetActive(true);
                        inGameScene.SetActive(false);
                        deadScene.SetActive(false);
                        deadSceneObjects.SetActive(false);
                        rateButton.SetActive(false);
                        shareGameButton.SetActive(false);
                        PlayerPrefs.SetInt("RatePopUpShowed", 1);
                    }
                    else
                    {
                        ratePopUp.SetActive(false);
                        if (PlayerPrefs.GetInt("RatePopUpShowed") == 1)
                        {
                            rateButton.SetActive(true);
                        }
                        else
                        {
                            rateButton.SetActive(false);
                        }
                        shareGameButton.SetActive(false);
                    }
                }
                else
                {
                    // Runs that miss the time or score bar still show the rate button once the
                    // popup has been seen.
                    ratePopUp.SetActive(false);
                    if (PlayerPrefs.GetInt("RatePopUpShowed") == 1)
                    {
                        rateButton.SetActive(true);
                    }
                    else
                    {
                        rateButton.SetActive(false);
                    }
                    shareGameButton.SetActive(false);
                }
            }
            else
            {
                ratePopUp.SetActive(false);
                rateButton.SetActive(false);
                shareGameButton.SetActive(true);
            }
        }

        deadSceneInputField.text = PlayerPrefs.GetString("PlayerName");
        GameAnalytics.NewDesignEvent("GD_playSessionTime", playerDieTime);
        // The camera is set back to its starting zoom for the menus.
        playerController.gameCamera.orthographicSize = playerController.initialZoomFactor;

        // The start-bigger offer replaces the plain play button only while it has not been used
        // and a rewarded ad can be shown.
        if (isStartBiggerReady && AdManager.Instance.CanShowRewardedAd())
        {
            startBiggerArea.SetActive(true);
            defaultPlayButton.SetActive(false);
        }
        else
        {
            startBiggerArea.SetActive(false);
            defaultPlayButton.SetActive(true);
        }

        // The lifetime kill total grows by this run's kills.
        PlayerPrefs.SetInt("TotalKillCount", PlayerPrefs.GetInt("TotalKillCount") + playerKillCount);

        lastKillText.text = "" + playerKillCount;

        lastPlayerScoreText.text = "" + playerScore;

        // Survive time is truncated, so 45.9 s is shown and stored as 45.
        lastSurviveTimeText.text = "" + (int)playerDieTime + "s";

        PlayerPrefs.SetInt("LastKill", playerKillCount);
        PlayerPrefs.SetInt("LastScore", playerScore);
        PlayerPrefs.SetInt("LastSurviveTime", (int)playerDieTime);

        // A new best is saved, logged and sent to the social platform only when it beats the
        // stored value; a tie changes nothing.
        if (playerKillCount > PlayerPrefs.GetInt("BestKill"))
        {
            PlayerPrefs.SetInt("BestKill", playerKillCount);
            GameAnalytics.NewDesignEvent("GD_BestKill", playerKillCount);
            SocialPlatformsManager.instance.SendKillCount(playerKillCount, null);
        }

        if (playerScore > PlayerPrefs.GetInt("BestScore"))
        {
            PlayerPrefs.SetInt("BestScore", playerScore);
            GameAnalytics.NewDesignEvent("GD_BestScore", playerScore);
            SocialPlatformsManager.instance.SendHighscore(playerScore, null);
        }

        if ((int)playerDieTime > PlayerPrefs.GetInt("BestSurviveTime"))
        {
            PlayerPrefs.SetInt("BestSurviveTime", (int)playerDieTime);
            GameAnalytics.NewDesignEvent("GD_BestSurviveTime", (int)playerDieTime);
            SocialPlatformsManager.instance.SendHighscore((int)playerDieTime, null);
        }

        bestKillText.text = "" + PlayerPrefs.GetInt("BestKill");
        bestPlayerScoreText.text = "" + PlayerPrefs.GetInt("BestScore");
        bestSurviveTimeText.text = "" + PlayerPrefs.GetInt("BestSurviveTime") + "s";

        GameAnalytics.NewDesignEvent("GD_Kills", playerKillCount);
        GameAnalytics.NewDesignEvent("GD_Score", playerScore);
        GameAnalytics.NewDesignEvent("GD_Survivetime", (int)playerDieTime);
        
        // Checks goals again against this run, skipping skins already queued so none is added
        // twice. Kill progress is read from the pref, while the other goals use this run's values.
        // One-game kills use >=, but score and survive time need strictly more: with scoreCount
        // 500, a score of 500 fails and 501 passes.
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLocked && !unlockedSkinList.Contains(i))
            {
                if (skinsList[i].killProgressCount > 0)
                {
                    if (PlayerPrefs.GetInt("KillProgressCount") >= skinsList[i].killProgressCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].oneGameKillCount > 0)
                {
                    if (playerKillCount >= skinsList[i].oneGameKillCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].scoreCount > 0)
                {
                    if (playerScore > skinsList[i].scoreCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].surviveTime > 0)
                {
                    if ((int)playerDieTime > skinsList[i].surviveTime)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
            }
        }
        
        // Without the rate popup, a run with no screenshot may first show an interstitial and wait
        // 1 s. Next comes the screenshot popup, or else the first pending skin unlock over the
        // dead screen. With the rate popup up, closeRatePopup or rateGame bring back the dead
        // screen later.
        if (ratePopUpShowed == false)
        {
            if(screenshotTaken == false)
            {
                if(playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
                {
                    AdManager.Instance.ShowInterstitialAd();
                    yield return new WaitForSeconds(1);
                }
            }

            if (ratePopUpShowed == false)
            {
                if (screenshotTaken)
                {
                    getScreenshotScreen();
                    // Saved before playerDieTime is zeroed below, for screenshotCloser's
                    // interstitial check.
                    tempDieTime = (int)playerDieTime;
                }
                else
                {
                    if (ratePopUpShowed == false)
                    {
                        if (unlockedSkinList.Count > 0)
                        {
                            getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
                            unlockedSkinList.Remove(unlockedSkinList[0]);
                        }

                        inGameScene.SetActive(false);
                        deadScene.SetActive(true);
                        deadSceneObjects.SetActive(true);
                    }
                }
            }
        }

        // From now on Start opens the dead screen on launch.
        PlayerPrefs.SetInt("IsFirstPlay", 1);

        playerLeaderboardTime = 0;
        playerDieTime = 0 ;
        player.gameObject.SetActive(false);

        // Set again after the check above, so every run end makes the offer available for the next
        // dead screen.
        isStartBiggerReady = true;

        if (OnGameEnd != null)
        {
            OnGameEnd();
        }
    }
    void CloseStartBigger()
    {
        startBiggerArea.SetActive(false);
        defaultPlayButton.SetActive(true);
    }

    /// <summary>
    /// isFirstTuto true means startGame sent the player here. Otherwise the screen that opened the
    /// tutorial is recorded for CloseTutorial. Any running loop is stopped and restarted from the
    /// first animation.
    /// </summary>
    public void getTutorialScene(bool isFirstTuto)
    {
        GameAnalytics.NewDesignEvent("UI_Button_Tutorial");
        isFirstTutorial = isFirstTuto;
        if (isFirstTuto)
        {
            mainScene.SetActive(false);
        }
        else
        {
            if(mainScene.activeSelf == false)
            {
                isMainSceneTutorial = false;
                deadScene.SetActive(false);
                deadSceneObjects.SetActive(false);
            }
            else
            {
                mainScene.SetActive(false);
                isMainSceneTutorial = true;
            }
        }
        tutorialScene.SetActive(true);
        tutorialObjects.SetActive(true);
        tutorialAnim1.gameObject.SetActive(true);
        tutorialAnim2.gameObject.SetActive(false);

        tutorialAnimation1.state.SetAnimation(0, "animation", false);
        if (tutorialRoutine != null)
        {
            StopCoroutine(tutorialRoutine);
        }
        tutorialRoutine = StartCoroutine(TutorialAnimationRoutine());

    }

    /// <summary>
    /// Stops the animation loop and hides the tutorial. A first-time close marks it seen and opens
    /// settings; a replay returns to the screen that opened it.
    /// </summary>
    public void CloseTutorial()
    {
        if (tutorialRoutine != null)
        {
            StopCoroutine(tutorialRoutine);
            tutorialRoutine = null;
        }

        tutorialScene.SetActive(false);
        tutorialObjects.SetActive(false);
        tutorialAnim1.gameObject.SetActive(false);
        tutorialAnim2.gameObject.SetActive(false);

        if (isFirstTutorial)
        {
            PlayerPrefs.SetInt("TutorialSeen", 1);
            getSettingsScene();
        }
        else
        {
            if(isMainSceneTutorial == false)
            {
                deadScene.SetActive(true);
                deadSceneObjects.SetActive(true);
            }
            else
            {
                mainScene.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Marks the run so the end flow shows the screenshot popup. It hides the button and starts the
    /// capture, whose texture getScreenshotScreen reads later.
    /// </summary>
    public void takeScreenshot()
    {
        screenshotTaken = true;
        StartCoroutine(takeScreenshotButtonMover(false));
        StartCoroutine(CaptureScreenshot.instance.TakeScreenshotWithLogoCoroutine());
    }
    /// <summary>
    /// Hides the other screens and shows the captured texture in the share popup.
    /// </summary>
    void getScreenshotScreen()
    {
        inGameScene.SetActive(false);
        mainScene.SetActive(false);
        deadScene.SetActive(false);
        deadSceneObjects.SetActive(false);

        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        GameAnalytics.NewDesignEvent("UI_POPUP_Leaderboard");
        screenShotPopUp.SetActive(true);
    }
	
    /// <summary>
    /// Closing the popup, directly or after sharing, carries on through screenshotCloser.
    /// </summary>
    public void closeScreenShotScreen()
    {
        screenShotPopUp.SetActive(false);
        StartCoroutine(screenshotCloser());
    }
    /// <summary>
    /// Uses tempDieTime, since playerDieTime is already zero. It may show an interstitial and wait
    /// 1 s, then the next pending skin, then the dead screen.
    /// </summary>
    IEnumerator screenshotCloser()
    {
        
        if (tempDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(tempDieTime))
        {
            AdManager.Instance.ShowInterstitialAd();
            yield return new WaitForSeconds(1);
        }

        if (unlockedSkinList.Count > 0)
        {
            getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
            unlockedSkinList.Remove(unlockedSkinList[0]);
        }

        tempDieTime = 0;
        deadScene.SetActive(true);
        deadSceneObjects.SetActive(true);
    }

    /// <summary>
    /// Fills the unlock screen and calls unlockSkin on the skin. It also starts a screenshot
    /// capture whose texture is copied into screenshotImage 0.5 s later, for the share buttons.
    /// </summary>
    public void getSkinUnlockScreen(SkinController unlockedSkin)
    {
        unlockedSkinImage.texture = unlockedSkin.bodySprite.texture;
        unlockedSkinName.text = unlockedSkin.skinName.text;
        skinUnlockedScreen.SetActive(true);

        StartCoroutine(CaptureScreenshot.instance.TakeScreenshotWithLogoCoroutine());
        StartCoroutine(skinUnlockScreenSaver());

        unlockedSkin.unlockSkin();
    }
    IEnumerator skinUnlockScreenSaver()
    {
        yield return new WaitForSeconds(0.5f);
        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
    }

    /// <summary>
    /// Chains the queue: each close shows the next pending skin in the same screen, and the screen
    /// closes only once the queue is empty.
    /// </summary>
    public void closeSkinUnlockedScreen()
    {
        if(unlockedSkinList.Count > 0)
        {
            getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
            unlockedSkinList.Remove(unlockedSkinList[0]);
        }
        else
        {
            skinUnlockedScreen.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the rating, hides the rate button and opens the store page. From the dead-menu popup
    /// it also brings back the dead screen.
    /// </summary>
    public void rateGame(bool isDeadMenu)
    {
        GameAnalytics.NewDesignEvent("UI_Button_RateApp");
        PlayerPrefs.SetInt("GameRated", 1);
        isRated = true;
        ratePopUpShowed = false;
        rateButton.SetActive(false);
        if (isDeadMenu)
        {
            ratePopUp.SetActive(false);
            deadScene.SetActive(true);
            deadSceneObjects.SetActive(true);
        }
        
        Application.OpenURL(Utils.StorePageURLRate);
    }

    /// <summary>
    /// Sets FacebookLiked so the Twitter button shows next. Each locked Facebook skin gets its own
    /// coroutine that opens the unlock screen 1 s later.
    /// </summary>
    public void likeFacebook()
    {
        GameAnalytics.NewDesignEvent("UI_Button_facebook_like");
        PlayerPrefs.SetInt("FacebookLiked", 1);
        facebookLikeButton.SetActive(false);
        twitterLikeButton.SetActive(true);
        Utils.instance.OpenFacebookPage();
        
        for(int i=0; i<skinsList.Count; i++)
        {
            if (skinsList[i].isLikeFacebookSkin && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }
    }
    public void followTwitter()
    {
        GameAnalytics.NewDesignEvent("UI_Button_twitter_follow");
        // Sets FacebookLiked back to 0, so the Facebook button shows again next.
        PlayerPrefs.SetInt("FacebookLiked", 0);
        facebookLikeButton.SetActive(true);
        twitterLikeButton.SetActive(false);
        Utils.instance.OpenTwitterPage();

        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isFollowTwitterSkin && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }
    }
    
    /// <summary>
    /// The 1 s delay lets the opened social page come first before the unlock screen appears.
    /// </summary>
    IEnumerator getSkinUnlockedWithLatency(SkinController skin)
    {
        yield return new WaitForSeconds(1f);
        getSkinUnlockScreen(skin);
    }

    public void getLeaderboard()
    {
        GameAnalytics.NewDesignEvent("UI_Button_Leaderboard");
        SocialPlatformsManager.instance.ShowLeaderboard();
    }
    /// <summary>
    /// The preloader is shown and hidden around the share call, then the popup closes, which
    /// continues the end-of-run flow.
    /// </summary>
    public void shareScreenShotFacebook()
    {
        GameAnalytics.NewDesignEvent("UI_Button_Facebook_Screenshot");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.FacebookShare("Hey! Look at that awesome screenshot from #pikesio !" + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
        closeScreenShotScreen();
    }
    public void shareScreenShotTwitter()
    {
        GameAnalytics.NewDesignEvent("UI_Button_Twitter_Screenshot");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.TwitterShare("Hey! Look at that awesome screenshot from #pikesio ! " + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
        closeScreenShotScreen();
    }

    /// <summary>
    /// Closing through closeSkinUnlockedScreen moves on to the next queued skin, if any.
    /// </summary>
    public void shareSkinOnFacebook()
    {
        GameAnalytics.NewDesignEvent("UI_Button_facebook_SkinShare");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.FacebookShare("Hey! Check out #pikesio ! I've got a new skin ! " + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
        closeSkinUnlockedScreen();
    }
    public void shareSkinOnTwitter()
    {
        GameAnalytics.NewDesignEvent("UI_Button_twitter_SkinShare");
        MNP.ShowPreloader("Please Wait", "Loading...");
        UM_ShareUtility.TwitterShare("Hey! Check out #pikesio ! I've got a new skin ! " + Utils.StorePageURL, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
        closeSkinUnlockedScreen();
    }

    public void shareGame()
    {
        GameAnalytics.NewDesignEvent("UI_Button_Share_Game_Link");
        UM_ShareUtility.ShareMedia("Share...", "Check out this game I have just found ! #pikesio " + Utils.StorePageURL);
    }

    /// <summary>
    /// Loops until stopped, playing the two non-looping animations in turn. It switches when the
    /// active track's AnimationTime reaches AnimationEnd, and sets the caption to match the
    /// animation that is showing.
    /// </summary>
    IEnumerator TutorialAnimationRoutine()
    {
        while (true)
        {
            if (tutorialAnim1.activeSelf)
            {
                if (tutorialAnimation1.state.GetCurrent(0).AnimationTime >= tutorialAnimation1.state.GetCurrent(0).AnimationEnd)
                {
                    tutorialAnim1.SetActive(false);
                    tutorialAnim2.SetActive(true);

                    tutorialAnimation2.state.SetAnimation(0, "animation", false);
                }
            }
            else if (tutorialAnim2.activeSelf)
            {
                if (tutorialAnimation2.state.GetCurrent(0).AnimationTime >= tutorialAnimation2.state.GetCurrent(0).AnimationEnd)
                {
                    tutorialAnim2.SetActive(false);
                    tutorialAnim1.SetActive(true);

                    tutorialAnimation1.state.SetAnimation(0, "animation", false);
                }
            }

            if (tutorialAnim1.activeSelf)
            {
                tutorialScreenText.text = "Collect pieces to fill your boost bar!";
            }
            else
            {
                tutorialScreenText.text = "Slain your enemies by hitting your spear!";
            }

            yield return null;
        }
    }

    /// <summary>
    /// Moves the button 7.5 units along x per step, about one step per frame, because a wait
    /// shorter than a frame resumes on the next frame. Opening from x = 1000 takes 24 steps to
    /// reach 820. Closing first stops the opener so both do not write the shared tempPos, then
    /// moves right until x is at least 1000.
    /// </summary>
    IEnumerator takeScreenshotButtonMover(bool isOpening)
    {
        tempPos = takeScreenshotButton.localPosition;

        if (isOpening)
        {
            while (takeScreenshotButton.localPosition.x > 820f)
            {
                tempPos.x -= 7.5f;

                takeScreenshotButton.localPosition = tempPos;
                yield return new WaitForSeconds(Time.deltaTime * 0.2f);
            }
        }
        else
        {
            if (screenshotButtonOpener != null)
            {
                StopCoroutine(screenshotButtonOpener);
            }
            while (takeScreenshotButton.localPosition.x < 1000)
            {
                tempPos.x += 7.5f;

                takeScreenshotButton.localPosition = tempPos;
                yield return new WaitForSeconds(Time.deltaTime * 0.2f);
            }
        }
    }

    /// <summary>
    /// Gathers each AI knight's score and name plus the player's, then sorts descending with a
    /// selection sort that swaps names along with scores. The player's entry is found by name
    /// equality. Example: [5, 9, 7] becomes [9, 5, 7] after i = 0 and [9, 7, 5] after i = 1.
    /// </summary>
    public void printScores()
    {
        names.Clear();
        scores.Clear();
        
        for (int i = 0; i < knights.Count; i++)
        {
            scores.Add(knights[i].GetComponent<Knight>().score);
            names.Add(knights[i].name);
        }

        scores.Add(player.GetComponent<Knight>().score);
        names.Add(player.name);

        
        for (int i = 0; i < scores.Count; i++)
        {
            max = scores[i];
            maxIndex = i;
            for (int j = i; j < scores.Count; j++)
            {
                if (scores[j] > max)
                {
                    max = scores[j];
                    maxIndex = j;
                }
            }
            tempScore = scores[i];
            scores[i] = scores[maxIndex];
            scores[maxIndex] = tempScore;

            tempName = names[i];
            names[i] = names[maxIndex];
            names[maxIndex] = tempName;

            if (names[i].Equals(player.name))
            {
                // Rank updates only once the player has scored; until then the random rank
                // assigned below stays.
                if(playerScore != 0)
                    playerRank = i + 1;

                // The player's crown is shown only at rank 1; alpha is written only when it needs
                // to change.
                if (player.crownSlot != null)
                {
                    if (playerRank != 1)
                    {
                        if (player.crownSlot.A == 1)
                        {
                            player.crownSlot.A = 0;
                        }
                    }
                    else
                    {
                        if (player.crownSlot.A == 0)
                        {
                            player.crownSlot.A = 1;
                        }
                    }
                }
            }
        }

        // The player's own row is shown under the top five only when the player ranks below it.
        if (playerRank > 5)
        {
            leaderboardPlayerArea.SetActive(true);
        }
        else
        {
            leaderboardPlayerArea.SetActive(false);
        }

        if(playerScore == 0 && firstRankFlag == false)
        {
            firstRankFlag = true;

            // Unity's integer Random.Range excludes the maximum, so this gives a rank from 36 to
            // 41.
            playerRank = Random.Range(36 , 42);
        }

        for (int i = 0; i < 5; i++)
        {
            if (i == 0)
            {
                // Among AI knights, only the one whose name matches the top entry shows a crown.
                for (int j = 0; j < knights.Count; j++)
                {
                    if (names[0].Equals(knights[j].name))
                    {
                        knights[j].GetComponent<Knight>().crownSlot.A = 1;
                    }
                    else
                    {
                        knights[j].GetComponent<Knight>().crownSlot.A = 0;
                    }
                }
            }
            if (names[i].Equals(player.name))
            {
                leaderboardNames[i].color = new Color(0.95686275f, 0.96862745f, 0.015686275f);
            }
            else
            {
                leaderboardNames[i].color = Color.white;
            }
            // Names of 13 characters or more are cut to 12 plus ".": a 15-character name shows its
            // first 12 characters and a dot.
            if (names[i].Length < 13)
            {
                leaderboardNames[i].text = (i + 1) + ". " + names[i];
            }
            else
            {
                leaderboardNames[i].text = (i + 1) + ". " + names[i].Substring(0, 12) + ".";
            }
            leaderboardScores[i].text = "" + scores[i];
        }

        playerScoreText.text = "" + playerScore;
        playerSurviveTimeText.text = "" + (int)playerDieTime + sString;
        playerKillText.text = "" + playerKillCount;

        leaderBoardPlayerNameText.text = playerRank + ". " + player.name;
        leaderBoardPlayerScoreText.text = "" + playerScore;
    }
    /// <summary>
    /// Declining keeps the rate button available, then shows any pending skin unlock over the dead
    /// screen.
    /// </summary>
    public void closeRatePopup()
    {
        ratePopUpShowed = false;
        ratePopUp.SetActive(false);
        rateButton.SetActive(true);
        shareGameButton.SetActive(false);
        isRated = false;

        if (unlockedSkinList.Count > 0)
        {
            getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
            unlockedSkinList.Remove(unlockedSkinList[0]);
        }

        deadScene.SetActive(true);
        deadSceneObjects.SetActive(true);
    }

    /// <summary>
    /// settingsType records where settings was opened: 0 from the main screen, 1 from the dead
    /// screen, 2 from neither, as after the first tutorial. On close, 2 starts the game.
    /// </summary>
    public void getSettingsScene()
    {
        if (mainScene.activeSelf)
        {
            mainScene.SetActive(false);
            settingsType = 0;
        }
        else if(deadScene.activeSelf)
        {
            deadScene.SetActive(false);
            deadSceneObjects.SetActive(false);
            settingsType = 1;
        }
        else
        {
            settingsType = 2;
        }
        
        // Dims every controller icon, then highlights the saved one; ControllerId must be a valid
        // child index.
        for (int i = 0; i < controllersParent.childCount; i++)
        {
            controllersParent.GetChild(i).GetComponent<Image>().color = semiAlphaColor;
        }

        controllersParent.GetChild(PlayerPrefs.GetInt("ControllerId")).GetComponent<Image>().color = Color.white;

        settingsScene.SetActive(true);
    }

    public void closeSettingsScene()
    {
        settingsScene.SetActive(false);
        if (settingsType == 0)
        {
            mainScene.SetActive(true);
        }
        else if(settingsType == 1)
        {
            deadScene.SetActive(true);
            deadSceneObjects.SetActive(true);
        }
        else if(settingsType == 2)
        {
            startGame();
        }
    }

    /// <summary>
    /// Id 0 gives a fixed joystick with its graphics shown. Id 1 snaps to the finger with its
    /// graphics hidden. Any other id only updates the highlight and saves the choice.
    /// </summary>
    public void changeController(int id)
    {
        GameAnalytics.NewDesignEvent("UI_Controller_Select", id);
        for (int i = 0; i < controllersParent.childCount; i++)
        {
            controllersParent.GetChild(i).GetComponent<Image>().color = semiAlphaColor;
        }

        controllersParent.GetChild(id).GetComponent<Image>().color = Color.white;
        
        if(id == 0)
        {
            joyStick.SnapsToFinger = false;
            joystickBase.enabled = true;
            joystickBack.enabled = true;
        }
        else if(id == 1)
        {
            joyStick.SnapsToFinger = true;
            joystickBase.enabled = false;
            joystickBack.enabled = false;
        }

        PlayerPrefs.SetInt("ControllerId", id);
        controllerType = id;
    }

    /// <summary>
    /// Raises the drag threshold while skins are browsed and resets the slider to its start.
    /// </summary>
    public void getSkinsScene()
    {
        eventSystem.pixelDragThreshold = 200;
        deadScene.SetActive(false);
        deadSceneObjects.SetActive(false);
        skinsSlider.localPosition = Vector3.zero;
        skinsScene.SetActive(true);
    }

    public void closeSkinsScene()
    {
        eventSystem.pixelDragThreshold = 15;
        // Puts the preview back on the equipped skin before returning to the dead screen.
        changeSkinBody(PlayerPrefs.GetInt("EquippedSkinId"));
        deadScene.SetActive(true);
        deadSceneObjects.SetActive(true);
        skinsScene.SetActive(false);
    }

    /// <summary>
    /// The outcome arrives through AdManager_OnRewardedAdResult.
    /// </summary>
    public void ShowIncentivizedAd()
    {
        GameAnalytics.NewDesignEvent("UI_Button_StartBigger_Play");
        AdManager.Instance.ShowRewardedAd();
    }

    public void SendAnalyticEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    /// <summary>
    /// Every result starts the game. A finished ad uses up the offer and, after startGame has
    /// activated the player, calls gainScore(4f, true). Any other result keeps the offer available.
    /// </summary>
    void AdManager_OnRewardedAdResult(string placementId, AdManager.AdStatus status, AdManager.RewardedVideoResult result)
    {
        if (result == AdManager.RewardedVideoResult.CLOSE_FINISHED)
        {
            isStartBiggerReady = false;
            PlayerPrefs.SetInt("StartBiggerReady", 0);
            GameAnalytics.NewDesignEvent("AD_StartBigger_Showed");
			startGame ();

            player.gainScore(4f, true);
        }
        else
        {
            isStartBiggerReady = true;
            PlayerPrefs.SetInt("StartBiggerReady", 1);
            GameAnalytics.NewDesignEvent("AD_StartBigger_Not_Showed");

            startGame();
        }
    }

    /// <summary>
    /// Applies the Spine skin named by the id and the matching spear sprite. SetSlotsToSetupPose
    /// makes the new skin's attachments show. Skin 0 is tinted with the chosen palette colour,
    /// other skins are white, and the crown is always hidden.
    /// </summary>
    public void changeSkinBody(int skinId)
    {
        skinBodyHeadAnim.Skeleton.SetSkin(skinId.ToString());
        skinBodySpearSprite.sprite = skinsList[skinId].spearSprite;
        skinBodyHeadAnim.Skeleton.SetSlotsToSetupPose();
        if (skinId == 0)
        {
            skinBodySpearSprite.color = getSelectedKnightColor(PlayerPrefs.GetInt("PlayerColorId"));
            skinBodyHeadAnim.Skeleton.FindSlot("guy").SetColor(getSelectedKnightColor(PlayerPrefs.GetInt("PlayerColorId")));
            skinBodyHeadAnim.Skeleton.FindSlot("hand").SetColor(getSelectedKnightColor(PlayerPrefs.GetInt("PlayerColorId")));
        }
        else
        {
            skinBodySpearSprite.color = Color.white;
            skinBodyHeadAnim.Skeleton.FindSlot("guy").SetColor(Color.white);
            skinBodyHeadAnim.Skeleton.FindSlot("hand").SetColor(Color.white);
        }

        skinBodyCrownSlot.A = 0;
    }
}
