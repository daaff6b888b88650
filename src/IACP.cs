/*
 * Rotates an in-app promotion button: from Start, every 3 seconds it shows a randomly chosen icon.
 * Clicking opens the link at the same index, so gameLinks must line up with gameIcons.
 */
using UnityEngine;
using UnityEngine.UI;

public class IACP : MonoBehaviour
{

    public Button iAPButton;

    public Sprite[] gameIcons;

    public string[] gameLinks;

    int gameIndex;
    int tempIndex;

    // Use this for initialization
    void Start()
    {
        InvokeRepeating("UpdateInAppPromtion", 0f, 3);
    }

    public void InAppPromotion()
    {
        Application.OpenURL("" + gameLinks[gameIndex]);
    }

    void UpdateInAppPromtion()
    {
        do
        {
            print("yoho");
            tempIndex = Random.Range(0, gameIcons.Length);
        }
        while (tempIndex == gameIndex && gameIcons.Length > 1);
        gameIndex = tempIndex;

        iAPButton.image.overrideSprite = gameIcons[gameIndex];
    }
}
