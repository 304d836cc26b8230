/*
 * Shows a cross-promotion button once CrossPromotionHandler reports a result, by setting the app
 * icon and name. It slides the button to x 25 over half a second and then pulses the icon every
 * ten seconds. While the component is enabled it listens to the handler's success event and to
 * Utils' session-count event. The session-count event pushes the button off-screen to the left and
 * stops every animation. A click sends the stored app URL and bundle id to the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromotionButton : MonoBehaviour {
    public Button button;
    public Image appIcon;
    public Text appName;

    public RectTransform buttonRect;

    CrossPromotionResult crossPromotionResult;

    bool loaded = false;

    WaitForSeconds wfs = new WaitForSeconds(10f);
    WaitForEndOfFrame wfef = new WaitForEndOfFrame();

    /// <summary>
    /// The listener reads crossPromotionResult when clicked, so a click before any result arrives
    /// has no data to send.
    /// </summary>
    private void Awake() {
        buttonRect = (RectTransform)button.transform;

        button.onClick.AddListener(delegate () {
            StartCoroutine(CrossPromotionHandler.SendClickToServer(crossPromotionResult.appUrl, crossPromotionResult.appBundleId, 5f));
        });
    }

    private void OnEnable() {
        CrossPromotionHandler.OnCrossPromotionSuccess += CrossPromotionHandler_OnCrossPromotionSuccess;
        Utils.OnSessionCountChanged += Utils_OnSessionCountChanged;

        // Catches a result that finished loading while this component was disabled and so missed
        // the event.
        if (!loaded && CrossPromotionHandler.CrosspromoLoaded) {
            CrossPromotionHandler_OnCrossPromotionSuccess(CrossPromotionHandler.Result);
        }
    }

    private void OnDisable() {
        CrossPromotionHandler.OnCrossPromotionSuccess -= CrossPromotionHandler_OnCrossPromotionSuccess;
        Utils.OnSessionCountChanged -= Utils_OnSessionCountChanged;
    }

    private void CrossPromotionHandler_OnCrossPromotionSuccess(CrossPromotionResult result) {
        crossPromotionResult = result;
        // Frees the texture of the sprite currently shown before a new sprite replaces it, so each
        // new result drops the previous icon's texture.
        if(appIcon.sprite != null && appIcon.sprite.texture != null) {
            Destroy(appIcon.sprite.texture);
        }

        // The sprite covers the whole downloaded texture, with its pivot at the bottom-left
        // corner.
        appIcon.sprite = Sprite.Create(crossPromotionResult.texture, new Rect(0, 0, crossPromotionResult.texture.width, crossPromotionResult.texture.height), Vector2.zero);
        appName.text = crossPromotionResult.appName;

        StartCoroutine(MoveOverSeconds(new Vector2(25f, buttonRect.anchoredPosition.y), 0.5f));

        StartCoroutine(ScaleUpDown());

        loaded = true;
    }

    //Checking its value to hide CrossPromotionButton while its session based
    private void Utils_OnSessionCountChanged() {
        // Puts the right edge 20 units left of x 0. StopAllCoroutines also halts a pulse midway,
        // which can leave the icon at a scale between 1.0 and 1.1.
        buttonRect.anchoredPosition = new Vector2(-buttonRect.sizeDelta.x - 20, buttonRect.anchoredPosition.y);
        StopAllCoroutines();
    }

    /// <summary>
    /// Loops until stopped: it waits 10 seconds, grows to 1.1 in 0.3 s, then shrinks back to 1.0 in
    /// 0.3 s.
    /// </summary>
    IEnumerator ScaleUpDown() {
        while (true) {
            yield return wfs;
            yield return StartCoroutine(ScaleOverSeconds(1.1f, 0.3f));
            yield return StartCoroutine(ScaleOverSeconds(1.0f, 0.3f));
        }
    }

    /// <summary>
    /// Scales evenly from the current x scale. The Lerp factor is elapsed/seconds, and the loop
    /// ends once elapsed passes seconds; at 60 fps a 0.3 s run takes about 19 frames. The final
    /// assignment then snaps the scale exactly to the end value.
    /// </summary>
    IEnumerator ScaleOverSeconds(float end, float seconds) {
        float elapsedTime = 0;
        float startingScale = appIcon.transform.localScale.x;
        float currentScale = 0;

        while (elapsedTime <= seconds) {
            currentScale = Mathf.Lerp(startingScale, end, (elapsedTime / seconds));
            appIcon.transform.localScale = Vector3.one * currentScale;
            elapsedTime += Time.deltaTime;
            yield return wfef;
        }

        appIcon.transform.localScale = Vector3.one * end;
    }

    /// <summary>
    /// Uses the same timing as ScaleOverSeconds, applied to the anchored position, and ends by
    /// snapping to the target.
    /// </summary>
    IEnumerator MoveOverSeconds(Vector2 end, float seconds) {
        float elapsedTime = 0;
        Vector2 startingPos = buttonRect.anchoredPosition;

        while (elapsedTime <= seconds) {
            buttonRect.anchoredPosition = Vector2.Lerp(startingPos, end, (elapsedTime / seconds));
            elapsedTime += Time.deltaTime;
            yield return wfef;
        }

        buttonRect.anchoredPosition = end;
    }
}
