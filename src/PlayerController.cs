/*
 * Turns stick or touch input into the player knight's heading, speed, boost and camera zoom each
 * frame, and keeps the boost bar, speed button and drag arrow in step. Update reads input through
 * MovementInput and rotates the knight's body toward the smoothed heading. It then sets the
 * rigidbody velocity from that rotation. Boost points drain while the boost input is held.
 * glowEffect and the removeTrail coroutine set up visual state that Update then fades. OnEnable
 * refills the bar to 10 points each time the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance;

    public Camera gameCamera;

    [SerializeField]
    public float angle, minZoomValue, initialZoomFactor;

    public Knight playerKnight;
    public Vector2 velocity, direction;
    public Vector3 mouseToWorldPosition;
    public bool isBoostInputUsed;

    private Rigidbody2D rb2D;
    Vector3 cross;

    /// <summary>
    /// Last non-zero heading, starting straight up; the knight keeps moving along it when input
    /// stops.
    /// </summary>
    private Vector2 lastDirection = new Vector2(0f, 1f);

    public bool boostButtonClicked;
    public bool isStartingBigger;

    public Transform controllerArrow;
    public GameObject boostBarGlow;
    public UIButtonInputer boostButton;
    public Image boostBarCursorImage, speedButtonImage, speedButtonHoverImage, boostGlowImage;

    public Color lowAlphaWhite;
    public TextMesh deadText;

    private Vector2 firstTouchPos;

    private bool isBoostBarGlowing;

    private Vector2 lineDirection;
    private Color tempGlowColor;
    private float horizontalMovement;
    private float verticalMovement;
    /// <summary>
    /// Distance of the drag arrow from the knight before any horizontal drag is added.
    /// </summary>
    private float initialArrowPos = 1.88f;

    void Awake()
    {
        rb2D = GetComponent<Rigidbody2D>();

        // The first instance to wake becomes Instance; a later copy destroys only its own
        // component, not its game object.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }

        deadText.GetComponent<MeshRenderer>().sortingLayerName = "PlayerName";
    }

    void OnEnable()
    {
        deadText.gameObject.SetActive(false);

        isBoostBarGlowing = false;

        boostButtonClicked = false;

        // 10 is a full bar: every fill amount below is boostPoint / 10.
        playerKnight.boostPoint = 10f;

        boostBarGlow.SetActive(false);

        speedButtonImage.enabled = true;
        speedButtonHoverImage.enabled = false;

        boostBarCursorImage.fillAmount = 1f;
        boostGlowImage.fillAmount = 1f;

        boostBarCursorImage.color = playerKnight.knightColor;

        if(GameManager.Instance.controllerType == 1)
        {
            controllerArrow.localScale = Vector3.one;
            controllerArrow.GetComponent<SpriteRenderer>().color = playerKnight.knightColor;
        }

        // Reports the controller type to GameAnalytics each time the player is enabled.
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("GD_Player_StartingControllerType", GameManager.Instance.controllerType);
    }

    void Update()
    {
        if (!playerKnight.isDead)
        {
            GameManager.Instance.playerDieTime += Time.deltaTime;
           
            MovementInput();
            // Vector2.Angle only gives 0 to 180, so a negative cross z (heading below the x axis)
            // is mapped to 360 minus the angle. The added 180 pairs with Vector2.left in the
            // velocity line: heading (0,1) gives 90 + 180 = 270, and rotating (-1,0) by 270
            // degrees gives (0,1) again.
            cross = Vector3.Cross(new Vector2(1f, 0f), lastDirection);
            angle = Vector2.Angle(new Vector2(1f, 0f), lastDirection);

            if (cross.z < 0)
                angle = 360f - angle;

            angle += 180f;

            if (playerKnight.body.rotation.z != angle)
                playerKnight.body.rotation = Quaternion.Lerp(playerKnight.body.rotation, Quaternion.Euler(0f, 0f, angle), Time.deltaTime * playerKnight.rotateSpeed);

            if (playerKnight.boostPoint > 0f)
            {
                if (speedButtonImage.color != Color.white)
                    speedButtonImage.color = Color.white;
            }
            else if(!boostButtonClicked)
            {
                speedButtonImage.color = lowAlphaWhite;   
            }


            if (isBoostBarGlowing)
            {
                // Alpha falls 1.25 per second, so the 0.85 set in glowEffect fades in about 0.68
                // s, after which the glow object is hidden.
                if (tempGlowColor.a > 0f)
                    tempGlowColor.a -= (Time.deltaTime * 1.25f);

                boostGlowImage.color = tempGlowColor;

                if (tempGlowColor.a <= 0f)
                {
                    isBoostBarGlowing = false;
                    boostBarGlow.SetActive(false);
                }
            }

            isBoostInputUsed = CnControls.CnInputManager.GetButton("Fire3");

            if (isBoostInputUsed && playerKnight.boostPoint > 0f)
            {
                
                // The flag makes the speed multipliers apply once per boost press; the else branch
                // resets speeds every frame, so the factors never compound.
                if(playerKnight.boostPoint > 0f && !boostButtonClicked)
                {
                   boostButtonClicked = true;
                   playerKnight.headAnim.timeScale = 1.5f;
                   playerKnight.shadowAnim.timeScale = 1.5f;

                   playerKnight.moveSpeed *= 1.8f;
                   playerKnight.rotateSpeed *= 1.15f;

                   // Cancels the trail fade started by name while boost was off, so the restored
                   // trail isn't shrunk straight away.
                   StopCoroutine("removeTrail");
                   playerKnight.boostTrail.time = .75f;
                   playerKnight.boostTrail.enabled = true;

                    speedButtonImage.enabled = false;
                    speedButtonHoverImage.enabled = true;

                    if (GameManager.Instance.controllerType == 1)
                        controllerArrow.localScale = Vector3.one * 1.75f;
                }


                // Drains only while the button isn't dimmed. At 4 points per second a full bar of
                // 10 lasts 2.5 s; once boostPoint reaches 0 the outer check fails and the else
                // branch ends the boost.
                if (speedButtonImage.color != lowAlphaWhite)
                {
                    boostBarCursorImage.fillAmount = playerKnight.boostPoint / 10;
                    boostGlowImage.fillAmount = playerKnight.boostPoint / 10;

                    // Snaps a nearly empty bar to zero so no sliver stays visible.
                    if (boostBarCursorImage.fillAmount <= 0.01f)
                    {
                        boostBarCursorImage.fillAmount = 0;
                        boostGlowImage.fillAmount = 0;
                    }

                    playerKnight.boostPoint -= (Time.deltaTime * 4f);
                }

            }
            else
            {
                if(boostButtonClicked)
                {
                    boostButtonClicked = false;
                }

                speedButtonImage.enabled = true;
                speedButtonHoverImage.enabled = false;
                
                // Started by name so the StopCoroutine call in the boost branch can cancel it.
                StartCoroutine("removeTrail");
                playerKnight.headAnim.timeScale = 1f;
                playerKnight.shadowAnim.timeScale = 1f;

                if (GameManager.Instance.controllerType == 1)
                    controllerArrow.localScale = Vector3.one;

                // Without boost, speeds are recomputed from spear size every frame, which also
                // undoes the boost factors. Above the initial spear size speed drops by the
                // difference over the divider, as in gainScore.
                if (playerKnight.spearSize > GameManager.Instance.initialSpearSize)
                {
                    playerKnight.moveSpeed = GameManager.Instance.initialMoveSpeed - (playerKnight.spearSize - GameManager.Instance.initialSpearSize) / GameManager.Instance.moveSpeedDivider;
                    playerKnight.rotateSpeed = GameManager.Instance.initialRotateSpeed - (playerKnight.spearSize - GameManager.Instance.initialSpearSize) / GameManager.Instance.rotateSpeedDivider;
                }
                else
                {
                    playerKnight.moveSpeed = GameManager.Instance.initialMoveSpeed;
                    playerKnight.rotateSpeed = GameManager.Instance.initialRotateSpeed;
                }
            }

            // Rotating Vector2.left by the body rotation points along the heading, so moveSpeed
            // sets the whole velocity each frame.
            rb2D.velocity = playerKnight.body.rotation * Vector2.left * playerKnight.moveSpeed;

            // Zoom follows spear growth: a spear 2.7 units above the initial size adds 2 to the
            // orthographic size, and a smaller spear zooms in.
            gameCamera.orthographicSize = initialZoomFactor + ((playerKnight.spearSize - GameManager.Instance.initialSpearSize) / 1.35f);

            if (GameManager.Instance.controllerType == 1)
            {
                // On press, remembers where the drag began and places and shows the arrow.
                if (Input.GetMouseButtonDown(0))
                {
                    firstTouchPos = Input.mousePosition;

                    controllerArrow.localPosition = Vector2.right * initialArrowPos;

                    controllerArrow.gameObject.SetActive(true);
                }

                if (Input.GetMouseButton(0))
                {
                    // The arrow moves out from 1.88 by one unit per 250 px of horizontal drag in
                    // either direction; a 500 px drag gives 3.88. Its rotation adds 180 to undo
                    // the offset added to angle above.
                    controllerArrow.localPosition = Vector2.left * (initialArrowPos + (Mathf.Abs(firstTouchPos.x - Input.mousePosition.x) / (250f)));
                    controllerArrow.rotation = Quaternion.Euler(0, 0, (angle + 180));
                }

                if (Input.GetMouseButtonUp(0))
                {
                    controllerArrow.gameObject.SetActive(false);
                }
            }

        }
    }

    private IEnumerator removeTrail()
    {
        // Shortens the trail time by a tenth of the frame time per step until none is left, then
        // hides the trail.
        while(playerKnight.boostTrail.time > 0f)
        {
            playerKnight.boostTrail.time -= Time.deltaTime * .1f;
            yield return new WaitForSeconds(Time.deltaTime * .1f);
        }

        playerKnight.boostTrail.enabled =false;
    }

    /// <summary>
    /// Reads raw axes from CnControls and eases direction toward them at rotateSpeed, then
    /// normalizes so it stays unit length.
    /// </summary>
    private void MovementInput()
    {
        horizontalMovement = CnControls.CnInputManager.GetAxisRaw("Horizontal");
        verticalMovement = CnControls.CnInputManager.GetAxisRaw("Vertical");

        direction = Vector2.Lerp(direction, new Vector2(horizontalMovement, verticalMovement), Time.deltaTime * playerKnight.rotateSpeed);
        direction.Normalize();

        // A zero direction, as before any input, leaves the previous heading in place.
        if (direction != Vector2.zero)
            lastDirection = direction;
    }

    /// <summary>
    /// Shows the boost bar glow at the current fill and arms the fade that Update runs; the fill
    /// steps mirror the drain branch. The final wait only delays the coroutine's end.
    /// </summary>
    public IEnumerator glowEffect()
    {
        boostBarGlow.SetActive(true);
         
        boostBarCursorImage.fillAmount = playerKnight.boostPoint / 10;
        boostGlowImage.fillAmount = playerKnight.boostPoint / 10;

        if (boostBarCursorImage.fillAmount <= 0.01f)
        {
            boostBarCursorImage.fillAmount = 0;
            boostGlowImage.fillAmount = 0;
        }
        tempGlowColor = Color.white;
        tempGlowColor.a = 0.85f;
        isBoostBarGlowing = true;
        yield return new WaitForSeconds(.75f);
    }
}
