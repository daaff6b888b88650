/*
 * When the scene starts, shows the objective object for the saved current level. Keeps one
 * scene-local Instance and destroys later duplicates.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Invector.CharacterController;


public class ObjectiveManager : MonoBehaviour
{
    public static ObjectiveManager Instance;
    [Header("Pick UP")]
    [Space(5)]
    [Tooltip("Check If Document is Picked up")]
    public bool isPickedUp;

    [Header("GameObjects")]

    [Header("Texts Obj")]
    [Space(5)]
    [Tooltip("For Objective Panel To Show Objectives")]
    public GameObject[] levelObjectives;

    private void Awake()
    {
        MakeSingleton();

    }
    private void Start()
    {
        UpdateObjectiveText();
    }
    private void MakeSingleton()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }


    void Update()
    {

    }

    private void UpdateObjectiveText()
    {
        // Levels 0 to 4 each activate the entry with the same index, and only the entry for the
        // level being played is read. Any other level activates none.
        if(SaveManager.Instance.state.currentLevel==0)
        {
            levelObjectives[0].SetActive(true);
        }
        else if(SaveManager.Instance.state.currentLevel==1)
        {
            levelObjectives[1].SetActive(true);
        }
        else if (SaveManager.Instance.state.currentLevel == 2)
        {
            levelObjectives[2].SetActive(true);
        }
        else if (SaveManager.Instance.state.currentLevel == 3)
        {
            levelObjectives[3].SetActive(true);
        }
        else if (SaveManager.Instance.state.currentLevel == 4)
        {
            levelObjectives[4].SetActive(true);
        }


    }
}
