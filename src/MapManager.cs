/*
 * Wires each map button under mapContentPanel to its child index. Choosing map 0 stores it in
 * SaveManager and loads the gameplay scene with a progress bar; any other index is only stored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;


public class MapManager : MonoBehaviour
{
    public Transform mapContentPanel;
    public GameObject weaponSelectionPanel;
    public GameObject mapSelectionPanel;
    public GameObject loadingPanel;
    public Slider loadingBar;

    private void Start()
    {
        InitMap();
    }

    private void Update()
    {
    }

    private void EnablePanel(GameObject activeMenu)
    {
        weaponSelectionPanel.SetActive(false);
        mapSelectionPanel.SetActive(false);

        activeMenu.SetActive(true);
    }


    private void InitMap()
    {
        int currentMapIndex = 0;
        foreach (Transform t in mapContentPanel)
        {
            int copyIndex = currentMapIndex;
            Button button = t.GetComponent<Button>();
            // copyIndex gives each listener its own index instead of the shared counter.
            button.onClick.AddListener(() => OnMapSelect(copyIndex));

            currentMapIndex++;
        }

    }
    IEnumerator LoadAsynchronously(string sceneName)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        // The panel and bar update only for map 0, the only map that OnMapSelect loads.
        if (SaveManager.Instance.state.currentMap == 0)
        {
            loadingPanel.SetActive(true);

        }
        while (!operation.isDone)
        {
            //Output the current progress
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            if (SaveManager.Instance.state.currentMap == 0)
            {
                loadingBar.value = progress;
            }
            yield return null;
        }
    }
    private void OnMapSelect(int currentIndex)
    {
        SoundManager.Instance.PlayButtonSound();
        SaveManager.Instance.state.currentMap = currentIndex;
        if (SaveManager.Instance.state.currentMap == 0)
        {
            StartCoroutine(LoadAsynchronously("GamePlay"));


        }
    }

    public void OnBackButton()
    {
        SoundManager.Instance.PlayButtonSound();
        // Returns to weapon selection and hides the map panel.
        EnablePanel(weaponSelectionPanel);
    }
  
}
