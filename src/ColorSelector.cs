/*
 * Lets the player step forward or back through GameManager's color list in a loop and shows the
 * chosen color on two images. The index is stored in PlayerPrefs under "PlayerColorId", so it is
 * read back on the next Start, where a missing key gives index 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorSelector : MonoBehaviour {

    private int colorId;
    public Image bodyColor;
    public Image skinBodyColor;

    private void Start() {
        colorId = PlayerPrefs.GetInt("PlayerColorId", 0);
        bodyColor.color = GameManager.Instance.colorList[PlayerPrefs.GetInt("PlayerColorId")];
        skinBodyColor.color = GameManager.Instance.colorList[PlayerPrefs.GetInt("PlayerColorId")];
    }

    public void getNextColor() {
        // Wraps around: with 5 colors, index 4 goes to 0.
        if(colorId == GameManager.Instance.colorList.Count - 1) {
            colorId = 0;
        }
        else {
            colorId++;
        }

        PlayerPrefs.SetInt("PlayerColorId", colorId);

        bodyColor.color = GameManager.Instance.colorList[colorId];
        skinBodyColor.color = GameManager.Instance.colorList[colorId];
    }

    public void getPrevColor() {
        // Wraps the other way: with 5 colors, index 0 goes to 4.
        if(colorId == 0) {
            colorId = GameManager.Instance.colorList.Count - 1;
        }
        else {
            colorId--;
        }

        PlayerPrefs.SetInt("PlayerColorId", colorId);

        bodyColor.color = GameManager.Instance.colorList[colorId];
        skinBodyColor.color = GameManager.Instance.colorList[colorId];
    }

}
