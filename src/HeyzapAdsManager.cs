using UnityEngine;
using Heyzap;

/// <summary>
/// Heyzap interstitials, kept across scenes; the callers show one when Google's is not loaded.
/// </summary>
public class HeyzapAdsManager : MonoBehaviour
{
    public static HeyzapAdsManager Instance;

    private void Awake()
    {
        MakeSingleton();
    }

    private void Start()
    {
        HZInterstitialAd.Fetch();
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

    public void ShowInterstitial()
    {
        if (HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
            HZInterstitialAd.Fetch();
        }
    }
}
