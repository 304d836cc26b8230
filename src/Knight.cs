/*
 * Drives one knight in the arena, either the player (a PlayerController sits on the same object)
 * or an AI whose steering comes from Brain. Awake caches components and rolls a random skin;
 * OnEnable then applies skin and colour, resets stats, picks a spawn point, and starts the AI
 * sensing coroutines after a random delay. Update copies the steering direction each frame, while
 * gainScore, gainBoostScore and boostSpeed change spear size, speed and score. die hides the body
 * and runs dieEffectCourutine, which either opens the dead scene for the player or despawns an AI
 * knight back to the pool.
 */
using UnityEngine;
using System.Collections;
using System;
using Spine.Unity;
using Spine;


// ReSharper disable Unity.NoNullPropagation
public class Knight : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake from the same GameObject; null marks an AI knight, and nearly every method
    /// branches on it.
    /// </summary>
    public PlayerController pController;
    /// <summary>
    /// spearSize sets the spear's x scale and the number of dropped pieces, and moveSpeed and
    /// rotateSpeed are recomputed from it.
    /// </summary>
    public float moveSpeed, rotateSpeed, boostPoint, spearSize;
    public bool playerTargetter, isDead, isSkinEquipped, boosting;
    public int score;
    private Brain brain;
    private float scoreTextTime;
    private float rand;
    private float targetterTimer;
    public Color knightColor, nameColor;
    /// <summary>
    /// Only x is ever changed (to spearSize); y and z stay at the 1 set in Awake.
    /// </summary>
    private Vector3 tempSpearSize;
    private Color tempGlowColor;
    public TrailRenderer boostTrail;
    public Slot crownSlot;
    /// <summary>
    /// Holds a skin index from 0 to 13. It is used as the Spine skin name and as an index into
    /// skinColors and skinsList.
    /// </summary>
    private int randomSkinId;
    
    public Vector2 direction, velocity;
    public TextMesh playerName;
    private Rigidbody2D rgbd;
    public GameObject dieEffect,spearGlow;
    private SpriteRenderer dieEffectSprite,spearGlowSprite,spearSprite;
    public SkeletonAnimation headAnim, shadowAnim;
    public Transform body,nearestKnight,nearestPiece,spear,closestKnight;
    private Vector2 newPosition;
    /// <summary>
    /// Written by findClosestKnight and read by the spawn loop in OnEnable.
    /// </summary>
    private float dist;
    private int tryCount;
    private bool canSpawn;
    private Color tempTrailColor;
    private SpriteRenderer[] rends;
    private Vector2 pieceDirection;
    private float boostTimer;
    private Color tempDieEffectColor;
    private Color tempColor;
    private int numberOfPieces;
    private GameObject[] pieceList;
    private float baseDegree,degree;
    private bool isSpearGlowing;
    private Vector3 dragPositionVector;





    /// <summary>
    /// Awake runs before the first OnEnable, so randomSkinId and isSkinEquipped are already set
    /// when OnEnable reads them.
    /// </summary>
    void Awake()
    {
        boostTrail.sortingLayerName = "Default";
        boostTrail.sortingOrder = 1;
        score = 0;
        playerName.GetComponent<MeshRenderer>().sortingLayerName = "PlayerName";
        brain = GetComponent<Brain>();
        pController = GetComponent<PlayerController>();
        rgbd = GetComponent<Rigidbody2D>();
        // Starting from one keeps the spear's y and z scale at 1 when only x is later set.
        tempSpearSize = Vector3.one;
        dieEffectSprite = dieEffect.GetComponent<SpriteRenderer>();
        spearGlowSprite = spearGlow.GetComponent<SpriteRenderer>();
        spearSprite = spear.GetComponent<SpriteRenderer>();
        getRandomSkin();
    }


    
    void Start()
    {
        // Runs after the first OnEnable, so crownSlot is not yet available during that first
        // enable.
        crownSlot = headAnim.Skeleton.FindSlot("crown");
    }


    /// <summary>
    /// Runs on every enable, so all per-life state (skin, colours, stats, position, coroutines) is
    /// rebuilt here rather than in Awake.
    /// </summary>
    void OnEnable()
    {
        if (pController == null)
        {

            if (GameManager.Instance.pNames.Count > 0)
            {
                // Values 0 to 4 out of 0 to 99 give a 5% chance to take a listed name.
                if (UnityEngine.Random.Range(0, 100) < 5)
                {

                    SetName(GameManager.Instance.pNames[UnityEngine.Random.Range(0, GameManager.Instance.pNames.Count)]);

                    // SetName has just set transform.name, so this removes the chosen entry and no
                    // later knight can draw it.
                    GameManager.Instance.pNames.Remove(transform.name);

                    getRandomSkin();
                }

            }

          


            if (!isSkinEquipped)
            {
                
                knightColor = GameManager.Instance.getRandomKnightColor();
                headAnim.Skeleton.SetSkin(randomSkinId.ToString());
                // Skin 0 has no fixed colour, so it uses the default spear sprite and the random
                // tint applied below.
                spearSprite.sprite = GameManager.Instance.skinsList[0].spearSprite;
            }

            else
            {
                knightColor = GameManager.Instance.skinColors[randomSkinId];
                headAnim.Skeleton.SetSkin(randomSkinId.ToString());
                spearSprite.sprite = GameManager.Instance.skinsList[randomSkinId].spearSprite;
            }

            headAnim.Skeleton.SetSlotsToSetupPose();
        }

        else
        {
            // An EquippedSkinId of 0 means the player has no skin and is tinted with the chosen
            // colour id instead.
            if (PlayerPrefs.GetInt("EquippedSkinId", 0) == 0)
            {
                knightColor = GameManager.Instance.getSelectedKnightColor(PlayerPrefs.GetInt("PlayerColorId"));

                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("GD_Player_ColorID",
                    PlayerPrefs.GetInt("PlayerColorId"));

                headAnim.Skeleton.SetSkin("0");
                isSkinEquipped = false;

                // EquippedSkinId is 0 on this branch, so this reads skinsList[0].
                spearSprite.sprite =
                    GameManager.Instance.skinsList[PlayerPrefs.GetInt("EquippedSkinId")].spearSprite;
            }

            else
            {
                knightColor = GameManager.Instance.skinColors[PlayerPrefs.GetInt("EquippedSkinId")];
                headAnim.Skeleton.SetSkin(PlayerPrefs.GetInt("EquippedSkinId").ToString());
                isSkinEquipped = true;

                spearSprite.sprite =
                    GameManager.Instance.skinsList[PlayerPrefs.GetInt("EquippedSkinId")].spearSprite;
            }

            headAnim.Skeleton.SetSlotsToSetupPose();
        }


        // The trail fades from the knight colour at 0.7 alpha down to fully transparent.
        boostTrail.enabled = false;
        tempTrailColor = knightColor;
        tempTrailColor.a = 0.7f;
        boostTrail.startColor = tempTrailColor;

        tempTrailColor.a = 0f;
        boostTrail.endColor = tempTrailColor;

        // Re-activates the parts that die() switched off in the previous life.
        spear.gameObject.SetActive(true);
        boosting = false;
        // Switched on first so that GetComponentsInChildren below also finds this renderer; it is
        // hidden again after tinting.
        dieEffect.gameObject.SetActive(true);
        headAnim.gameObject.SetActive(true);
        shadowAnim.gameObject.SetActive(true);
       
        rends = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < rends.Length; i++)
        {
            // Because && binds tighter than ||, this reads (unskinned spear) or dieEffect, so the
            // die effect is always tinted.
            if (rends[i].name == "Spear" && !isSkinEquipped || rends[i].name == "dieEffect")
            {
                rends[i].color = knightColor;
            }

            // A skinned spear is drawn white so its sprite keeps its own colours.
            if (rends[i].name == "Spear" && isSkinEquipped)
            {
                rends[i].color = Color.white;
            }
                
        }

        if (!isSkinEquipped)
        {
            // Only an unskinned knight gets its body and hand slots tinted.
            headAnim.Skeleton.FindSlot("guy").SetColor(knightColor);
            headAnim.Skeleton.FindSlot("hand").SetColor(knightColor);
        }
        headAnim.timeScale = 1f;
        shadowAnim.timeScale = 1f;

        dieEffect.gameObject.SetActive(false);        
        fadePlayerName(false, 0f);
        resetValues();
        

        if (pController != null)
        {
            // Candidate points are inset 10 units from each edge of the arena bounds.
            newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 10f, GameManager.Instance.max_x_position - 10f);
            newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 10f, GameManager.Instance.max_y_position - 10f);

            tryCount = 0;
            // dist only changes when the knights list is non-empty; otherwise it keeps its
            // previous value.
            findClosestKnight(newPosition);
            canSpawn = false;
            // Resamples until the nearest knight is at least 12 away. After 75 tries a distance of
            // 7 is accepted, and after 150 tries any point is taken, so the loop always ends.
            while (!canSpawn)
            {
                tryCount++;
                if (dist < 12f)
                {
                    newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 10f, GameManager.Instance.max_x_position - 10f);
                    newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 10f, GameManager.Instance.max_y_position - 10f);
                    findClosestKnight(newPosition);
                }

                else
                {
                    canSpawn = true;
                }

                // Runs in the same pass as the 12-unit check, so one pass can resample twice.
                if(tryCount > 75)
                {
                    if (dist < 7f)
                    {
                        newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 10f, GameManager.Instance.max_x_position - 10f);
                        newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 10f, GameManager.Instance.max_y_position - 10f);
                        findClosestKnight(newPosition);
                    }

                    else
                    {
                        canSpawn = true;
                    }
                }
                
                
                if(tryCount > 150)
                {
                    canSpawn = true;
                }
            }

            transform.position = newPosition;
            

            // Despawns every other active knight within 15 units of the new point, so the player
            // does not start next to an enemy.
            for (int i = 0; i < GameManager.Instance.knights.Count; i++)
            {
                if (pController.gameObject != GameManager.Instance.knights[i])
                {
                    if (GameManager.Instance.knights[i].activeSelf)
                    {
                        if(Vector2.Distance(newPosition,GameManager.Instance.knights[i].transform.position) < 15f)
                        {
                            PoolManager.Instance.Despawn(GameManager.Instance.knights[i]);
                        }
                    }
                }
            }
        }

        else
        {
            // Values 0 to 3 out of 0 to 9 give 40% of AI knights a head-start score, with
            // isFirstGain true so no kill or glow is recorded.
            if(UnityEngine.Random.Range(0,10) <= 3)
            {
                gainScore(UnityEngine.Random.Range(1.75f,10f),true);

                // The first gain adds (int)(size*50), from 87 to 500. Score reaches 400 only when
                // the rolled size is at least 8, and that grants a second, larger gain.
                if(score >= 400)
                {
                    gainScore(UnityEngine.Random.Range(10f, 15f), true);
                }
                
            }

            if (GameManager.Instance.player.gameObject.activeSelf)
            {
                newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 10f,
                    GameManager.Instance.max_x_position - 10f);
                newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 10f,
                    GameManager.Instance.max_y_position - 10f);

                // Resampling happens only while the point is within 15 units on both axes of the
                // player at once, a square box around the player.
                while (Mathf.Abs(GameManager.Instance.player.transform.position.x - newPosition.x) < 15f &&
                       Mathf.Abs(GameManager.Instance.player.transform.position.y - newPosition.y) < 15f)
                {
                    newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 10f,
                        GameManager.Instance.max_x_position - 10f);
                    newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 10f,
                        GameManager.Instance.max_y_position - 10f);
                }
            }


            else
            {
                newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 10f,
                    GameManager.Instance.max_x_position - 10f);
                newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 10f,
                    GameManager.Instance.max_y_position - 10f);
            }

            transform.position = newPosition;
        }

        fadePlayerName(false, 0f);
        // A random 0 to 2 second delay staggers the sensing coroutines across knights.
        StartCoroutine(courutineStarter(UnityEngine.Random.Range(0f, 2f)));

        // Targetting grows with the player's survival time: none below 25, an 11% roll (0 to 10 of
        // 0 to 99) up to 50, and a 16% roll after that.
        if(GameManager.Instance.playerDieTime < 25f)
        {
            playerTargetter = false;
        }

        else if(GameManager.Instance.playerDieTime >= 25f && GameManager.Instance.playerDieTime < 50f)
        {
            if(UnityEngine.Random.Range(0,100) <= 10)
            {
                playerTargetter = true;
            }

            else
            {
                playerTargetter = false;
            }
        }

        else
        {
            if (UnityEngine.Random.Range(0, 100) <= 15)
            {
                playerTargetter = true;
            }

            else
            {
                playerTargetter = false;
            }
        }
    }





    /// <summary>
    /// Nothing is read once the knight is dead. Only the player copies velocity; an AI takes just
    /// its direction from Brain.
    /// </summary>
    void Update()
    {
        if (!isDead)
        {
            if (pController != null)
            {
                direction = pController.direction;
                velocity = pController.velocity;
            }
            else if(pController == null)
            {
                direction = brain.direction;
            }

            
            if(isSpearGlowing)
            {
                if (tempGlowColor.a > 0f)
                {
                    // The alpha falls by 0.75 per second, so a glow that starts at 1 is gone after
                    // about 1.33 seconds.
                    tempGlowColor.a -= Time.deltaTime * 0.75f;
                }

                spearGlowSprite.color = tempGlowColor;

                if (tempGlowColor.a <= 0f)
                {
                    isSpearGlowing = false;
                    spearGlow.SetActive(false);
                }
            }
        }
    }


    /// <summary>
    /// Scans the knights list in a straight line, starting from entry 0 as the first minimum. The
    /// spawn loop in OnEnable only reads the resulting distance.
    /// </summary>
    private void findClosestKnight(Vector2 tempPosition)
    {
        if (GameManager.Instance.knights.Count > 0)
        {
            dist = Vector2.Distance(GameManager.Instance.knights[0].transform.position, tempPosition);

            for (int i = 1; i < GameManager.Instance.knights.Count; i++)
            {
                if (Vector2.Distance(GameManager.Instance.knights[i].transform.position, tempPosition) < dist)
                {
                    dist = Vector2.Distance(GameManager.Instance.knights[i].transform.position, tempPosition);
                    closestKnight = GameManager.Instance.knights[i].transform;
                }
            }

            if (closestKnight == null)
            {
                closestKnight = GameManager.Instance.knights[0].transform;
            }
        }
    }


    /// <summary>
    /// Starts the three sensing loops 0.1 seconds apart after the initial delay.
    /// </summary>
    IEnumerator courutineStarter(float time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine(updatePositionRoutine());

        yield return new WaitForSeconds(0.1f);
        StartCoroutine(getNearestKnight());

        yield return new WaitForSeconds(0.1f);
        StartCoroutine(getNearestBoostPiece());
    }





    /// <summary>
    /// Reports this knight's position to AIManager every 0.1 seconds. Unity stops the loop when the
    /// object is deactivated, and OnEnable starts it again.
    /// </summary>
    IEnumerator updatePositionRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            AIManager.Instance.updatePosition(transform);
        }
    }




   
    /// <summary>
    /// Only AI knights act here. An alive player within 15 units is always chased first. Otherwise
    /// the target is the closest knight from AIManager, or the player for a playerTargetter whose
    /// player is active.
    /// </summary>
    IEnumerator getNearestKnight()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            if (pController == null)
            {
                if(PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf && !PlayerController.Instance.playerKnight.isDead &&
                   Vector2.Distance(PlayerController.Instance.transform.position,transform.position) <= 15)
                {
                    nearestKnight = PlayerController.Instance.transform;
                    brain.state = Brain.AIState.Targetting;
                }

                else
                {
                    // An inactive player forces the closest-knight lookup even for a
                    // playerTargetter.
                    if (!playerTargetter || (PlayerController.Instance != null && !PlayerController.Instance.gameObject.activeSelf))
                    {
                        nearestKnight = AIManager.Instance.requestClosestKnight(gameObject);
                    }

                    else if(PlayerController.Instance != null && !PlayerController.Instance.playerKnight.isDead)
                    {
                        nearestKnight = PlayerController.Instance.transform;
                    }

                    if (nearestKnight != null)
                    {
                        if (nearestKnight.gameObject.activeInHierarchy)
                        {
                            if (PlayerController.Instance != null && nearestKnight.name == PlayerController.Instance.name)
                            {
                                if (!PlayerController.Instance.playerKnight.isDead)
                                {
                                    brain.state = Brain.AIState.Targetting;
                                }
                            }
                        }

                        // Farming is set only when no target has been chosen and the nearest piece
                        // is within 15 units. Otherwise brain.state is left as it was.
                        if (brain.state != Brain.AIState.Targetting)
                        {
                            if (nearestPiece != null)
                            {
                                if (Vector2.Distance(nearestPiece.transform.position,transform.position) < 15f)
                                {
                                    brain.state = Brain.AIState.Farming;
                                }
                            }
                        }
                    }


                }
            }
        }
    }





    /// <summary>
    /// Every 1.25 seconds, an AI knight that is not a Hunter is sent to a boost piece lying within
    /// 8 units on both axes.
    /// </summary>
    IEnumerator getNearestBoostPiece()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.25f);
            nearestPiece = AIManager.Instance.requestClosestBoostPiece(gameObject);

            if (nearestPiece != null)
            {
                pieceDirection = nearestPiece.position - transform.position;
                if (Mathf.Abs(transform.position.x - nearestPiece.position.x) < 8f)
                {
                    if (Mathf.Abs(transform.position.y - nearestPiece.position.y) < 8f)
                    {
                        if (GetComponent<PlayerController>() == null)
                        {
                            if (brain.difficulty != Brain.AIDifficulty.Hunter)
                            {
                                brain.RunToPieces(pieceDirection);
                            }
                        }
                    }
                }
            }
        }
    }





    /// <summary>
    /// The GameObject name is set as well as the label, because OnEnable removes names from pNames
    /// by transform.name and getNearestKnight compares targets by name.
    /// </summary>
    public void SetName(string knightName)
    {
        name = knightName;
        playerName.text = knightName;
    }

   
    /// <summary>
    /// Restores the starting stats from GameManager and rescales the spear to match; boostPoint
    /// always starts at 10.
    /// </summary>
    void resetValues()
    {
        score = 0;
        isDead = false;
        boostPoint = 10f;
        score = 0;
        moveSpeed = GameManager.Instance.initialMoveSpeed;
        rotateSpeed = GameManager.Instance.initialRotateSpeed;
        spearSize = GameManager.Instance.initialSpearSize;
        tempSpearSize.x = spearSize;
        spear.localScale = tempSpearSize;
    }


    /// <summary>
    /// The boosting flag stops boosts from overlapping, and no boost starts once boostPoint is
    /// empty.
    /// </summary>
    public void AiBoost(float time)
    {
        if(!boosting)
        {
            if (boostPoint > 0)
            {
                boosting = true;
                StartCoroutine(boostSpeed(time));
            }
        }
    }

    /// <summary>
    /// Boost multiplies moveSpeed by 1.8 and rotateSpeed by 1.15, draining boostPoint at 4 per
    /// second. A full 10 points therefore lasts at most about 2.5 seconds, or less if time is
    /// shorter.
    /// </summary>
    IEnumerator boostSpeed(float time)
    {
        boostTimer = 0f;

        headAnim.timeScale = 1.5f;
        shadowAnim.timeScale = 1.5f;
        moveSpeed *= 1.8f;
        rotateSpeed *= 1.15f;
        // The string form is used because removeTrail is also started by name, and only a
        // coroutine started that way can be stopped that way.
        StopCoroutine("removeTrail");
        boostTrail.time = 0.75f;
        boostTrail.enabled = true;
        while (boostTimer < time && boostPoint > 0)
        {
            boostTimer += Time.deltaTime;
            yield return new WaitForSeconds(Time.deltaTime);

            boostPoint -= Time.deltaTime * 4f;
        }

        StartCoroutine("removeTrail");

        headAnim.timeScale = 1f;
        shadowAnim.timeScale = 1f;

        // Speeds are recomputed from spearSize rather than divided back, so growth gained during
        // the boost is still counted.
        if (spearSize > GameManager.Instance.initialSpearSize)
        {
            moveSpeed = GameManager.Instance.initialMoveSpeed - ((spearSize - GameManager.Instance.initialSpearSize) / GameManager.Instance.moveSpeedDivider);
            rotateSpeed = GameManager.Instance.initialRotateSpeed - ((spearSize - GameManager.Instance.initialSpearSize) / GameManager.Instance.rotateSpeedDivider);
        }
        else
        {
            moveSpeed = GameManager.Instance.initialMoveSpeed;
            rotateSpeed = GameManager.Instance.initialRotateSpeed;
        }
        boosting = false;
    }

    /// <summary>
    /// Shrinks the trail's lifetime step by step from the 0.75 set by boostSpeed, then turns the
    /// trail off.
    /// </summary>
    IEnumerator removeTrail()
    {
        while (boostTrail.time > 0f)
        {
            boostTrail.time -= Time.deltaTime * 0.1f;
            yield return new WaitForSeconds(Time.deltaTime * 0.1f);
        }

        boostTrail.enabled = false;
    }


   

    /// <summary>
    /// Setting isDead stops Update from reading steering. The body is hidden and frozen, all motion
    /// is zeroed, and the name fades over one second while the death effect plays.
    /// </summary>
    public void die(string killerName)
    {
        isDead = true;

        headAnim.timeScale = 0f;
        shadowAnim.timeScale = 0f;
        spear.gameObject.SetActive(false);
        headAnim.gameObject.SetActive(false);
        shadowAnim.gameObject.SetActive(false);
        spearGlow.SetActive(false);
        if (pController != null)
        {
            pController.controllerArrow.gameObject.SetActive(false);
        }


        moveSpeed = 0f;
        rotateSpeed = 0f;
        rgbd.velocity = Vector2.zero;
        fadePlayerName(true, 1f);
        StartCoroutine(dieEffectCourutine(killerName));
    }




    /// <summary>
    /// Briefly shows the head, shadow and a white name for 0.2 seconds, then hides them. The name
    /// is restored to tempColor, the value dieEffectCourutine last wrote.
    /// </summary>
    public IEnumerator screenShotEnabler()
    {
        headAnim.gameObject.SetActive(true);
        shadowAnim.gameObject.SetActive(true);
        playerName.color = Color.white;

        yield return new WaitForSeconds(0.2f);

        headAnim.gameObject.SetActive(false);
        shadowAnim.gameObject.SetActive(false);
        playerName.color = tempColor;
    }





    // ReSharper disable once Unity.PerformanceAnalysis
    public void gainScore(float enemySize,bool isFirstGain)
    {
        // Growth halves once the spear reaches half the maximum. An enemy 1 unit larger than the
        // starting size adds 0.1+0.25=0.35 below that point and 0.1+0.125=0.225 above it. An enemy
        // of starting size adds 0.1 either way.
        if (spearSize < GameManager.Instance.maxSpearSize / 2)
        {
            spearSize += 0.1f + ((enemySize - GameManager.Instance.initialSpearSize) / 4f);
        }
        else
        {
            spearSize += 0.1f + ((enemySize - GameManager.Instance.initialSpearSize) / 8f);
        }

        // Growth is capped at maxSpearSize.
        if (spearSize > GameManager.Instance.maxSpearSize)
        {
            spearSize = GameManager.Instance.maxSpearSize;
        }

        tempSpearSize.x = spearSize;
        spear.localScale = tempSpearSize;

        // The score is truncated, so an enemySize of 3.2 adds 160.
        score += (int)(enemySize * 50);

        // Both speeds fall in a straight line as the spear grows past its starting size, scaled by
        // their own divider.
        moveSpeed = GameManager.Instance.initialMoveSpeed - ((spearSize - GameManager.Instance.initialSpearSize) / GameManager.Instance.moveSpeedDivider);
        rotateSpeed = GameManager.Instance.initialRotateSpeed - ((spearSize - GameManager.Instance.initialSpearSize) / GameManager.Instance.rotateSpeedDivider);

        if (pController != null)
        {
            // Head-start gains from OnEnable pass isFirstGain as true, so they never count as
            // kills or make the spear glow.
            if (!isFirstGain)
            {
                GameManager.Instance.playerKillCount++;

                PlayerPrefs.SetInt("KillProgressCount",PlayerPrefs.GetInt("KillProgressCount") + 1);
            }
               
            GameManager.Instance.playerScore = score;
        }

        if (!isFirstGain)
        {
            tempGlowColor = Color.white;
            isSpearGlowing = true;
            spearGlow.SetActive(true);
        }
    }





    // ReSharper disable once Unity.PerformanceAnalysis
    public void gainBoostScore()
    {
        // Each boost piece adds a flat 3 points without growing the spear.
        score += 3;

        if (pController != null)
        {
            GameManager.Instance.playerScore = score;
        }
    }





    /// <summary>
    /// The effect alpha falls by 0.05 every 0.075 seconds, about 20 steps or 1.5 seconds. After a
    /// further 0.3 second pause, the player goes to the dead scene and an AI knight is despawned.
    /// </summary>
    IEnumerator dieEffectCourutine(string killer)
    {
        tempColor = dieEffectSprite.color;
        tempColor.a = 1f;
        dieEffectSprite.color = tempColor;
        dieEffect.SetActive(true);

        if (pController != null)
        {            
            // Killer names longer than 14 characters are cut to 14 and end with a period inside
            // the quotes.
            if (killer.Length > 14)
            {
                pController.deadText.text = "Piked by '" + killer.Substring(0, 14) + ".'";
            }
            else
            {
                pController.deadText.text = "Piked by '" + killer + "'";
            }           
            pController.deadText.gameObject.SetActive(true);           
        }

        while (tempColor.a > 0f)
        {
            tempColor.a -= 0.05f;
            yield return new WaitForSeconds(0.075f);
            dieEffectSprite.color = tempColor;
        }

        dieEffect.SetActive(false);

        yield return new WaitForSeconds(0.3f);

        if (pController != null)
        {
            StartCoroutine(GameManager.Instance.getDeadSceneCourutine());
        }
        else
        {
            PoolManager.Instance.Despawn(gameObject);
        }
    }





    /// <summary>
    /// Fading out runs a timed coroutine, while fading in just restores nameColor at once.
    /// </summary>
    void fadePlayerName(bool fadeOut,float time)
    {
        if(fadeOut)
        {
            StartCoroutine(fadeOutCourutine(time));
        }
        else
        {
            playerName.color = nameColor;
        }
    }






    /// <summary>
    /// Always fades from white, not nameColor. Alpha falls at the same rate as time, so a duration
    /// of 1 ends with alpha near 0.
    /// </summary>
    IEnumerator fadeOutCourutine(float time)
    {
        Color fadeColor = Color.white;
        while (time > 0f)
        {
            time -= Time.deltaTime;
            fadeColor.a -= Time.deltaTime;
            playerName.color = fadeColor;
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }






    // ReSharper disable once Unity.PerformanceAnalysis
    public void divideIntoPieces(Vector3 enemyPosition)
    {
        // Drops one piece per whole unit of spear plus one, so a spearSize of 3.7 gives 4 pieces.
        numberOfPieces = (int)spearSize + 1;
        pieceList = null;
        pieceList = new GameObject[numberOfPieces];

        // This is integer division: with 4 pieces, 100/5 gives 20.
        baseDegree = 100 / (numberOfPieces + 1);

        for (int i = 0; i < numberOfPieces; i++)
        {
            pieceList[i] = PoolManager.Instance.Spawn("BoostPiece", new Vector2(transform.position.x, transform.position.y), Quaternion.identity);
            // Stops spawning as soon as the pool returns nothing.
            if (pieceList[i] == null)
                break;
            degree = baseDegree * i;

            pieceList[i].transform.GetComponent<SpriteRenderer>().color = knightColor;

           

            dragPositionVector = (pieceList[i].transform.position - enemyPosition);
            // The sign alternates, so with a baseDegree of 20 the pieces turn 0, -20, +40 and -60
            // degrees away from the line running from the killer.
            dragPositionVector = Quaternion.Euler(0, 0, degree * (Mathf.Pow(-1f, i))) * dragPositionVector;

            // Each piece starts at this knight, so the push points away from enemyPosition and
            // grows with the distance between them.
            pieceList[i].GetComponent<Rigidbody2D>().AddForce(dragPositionVector * 200f * UnityEngine.Random.Range(1.5f, 2f));
        }
    }




    /// <summary>
    /// Maps a roll of 0 to 99 to a skin. Skin 0 (no skin) and skin 12 get 9 values each, skins 1,
    /// 2, 10, 11 and 13 get 8, and skins 3 to 9 get 6, which sums to 100.
    /// </summary>
    private void getRandomSkin()
    {
        randomSkinId = UnityEngine.Random.Range(0, 100);


        if (randomSkinId <= 8)
        {
            randomSkinId = 0;
            isSkinEquipped = false;
        }

        else if (randomSkinId > 8 && randomSkinId <= 16)
        {
            randomSkinId = 1;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 16 && randomSkinId <= 24)
        {
            randomSkinId = 2;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 24 && randomSkinId <= 30)
        {
            randomSkinId = 3;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 30 && randomSkinId <= 36)
        {
            randomSkinId = 4;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 36 && randomSkinId <= 42)
        {
            randomSkinId = 5;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 42 && randomSkinId <= 48)
        {
            randomSkinId = 6;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 48 && randomSkinId <= 54)
        {
            randomSkinId = 7;
            isSkinEquipped = true;
        }
        else if (randomSkinId > 54 && randomSkinId <= 60)
        {
            randomSkinId = 8;
            isSkinEquipped = true;
        }
        else if (randomSkinId > 60 && randomSkinId <= 66)
        {
            randomSkinId = 9;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 66 && randomSkinId <= 74)
        {
            randomSkinId = 10;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 74 && randomSkinId <= 82)
        {
            randomSkinId = 11;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 82 && randomSkinId <= 91)
        {
            randomSkinId = 12;
            isSkinEquipped = true;
        }

        else if (randomSkinId > 91)
        {
            randomSkinId = 13;
            isSkinEquipped = true;
        }
    }
}
