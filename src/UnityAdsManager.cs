using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Unity Ads rewarded video, kept across scenes. It is played from the plus button by the gold, so
/// a video watched to its end pays 500 gold.
/// </summary>
public class UnityAdsManager : MonoBehaviour
{
    public static UnityAdsManager Instance;

    public string gameId;

    private void Awake()
    {
        MakeSingleton();
    }

    private void Start()
    {
        Advertisement.Initialize(gameId);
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
            DontDestroyOnLoad(gameObject);
        }
    }

    public void ShowUnityRewardedVideoAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = HandleShowResult });
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            SaveManager.Instance.state.gold += 500;
            SaveManager.Instance.Save();
        }
    }
}
