/*
 * Freezes the game as soon as this object wakes by setting Time.timeScale to 0, which halts
 * physics steps, scaled deltaTime and WaitForSeconds until other code restores it.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance = null;

    public GameObject controlTutorialImage;
    public GameObject touchJoystickImage;
    public GameObject combatButtonsImage;
    public GameObject unInteractableTutorialImage;
    public GameObject[] tutorialImages;

    public int j = 0;

    public bool runOneTime;
    public bool nextTutorial;

    void Awake()
    {
           Time.timeScale = 0;
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
