using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Interstitial, banner and rewarded video from Google Mobile Ads, kept across scenes. A shown ad
/// is asked for again for the next time, so right after one is shown it is not loaded.
/// </summary>
public class GoogleMobileAdsManager : MonoBehaviour
{
    public static GoogleMobileAdsManager Instance;

    public string interstitialId;
    public string bannerId;
    public string rewardBasedVideoId;

    public InterstitialAd interstitial;
    BannerView bannerView;
    RewardBasedVideoAd rewardBasedVideo;

    public bool isBannerShown;
    public bool isVideoReady;
    // Set when a rewarded video pays its reward; the callers clear it, and so does the next
    // video shown, so one video's reward is never taken for another's.
    public bool isVideoWatched;

    private void Awake()
    {
        MakeSingleton();
    }

    private void Start()
    {
        RequestInterstitial();
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        RequestRewardBasedVideo();
    }

    private void Update()
    {
        isVideoReady = rewardBasedVideo.IsLoaded();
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

    private void RequestInterstitial()
    {
        interstitial = new InterstitialAd(interstitialId);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    private void RequestRewardBasedVideo()
    {
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardBasedVideoId);
    }

    public void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            RequestInterstitial();
        }
    }

    public void ShowBanner()
    {
        if (bannerView == null)
        {
            bannerView = new BannerView(bannerId, AdSize.Banner, AdPosition.Bottom);
            bannerView.LoadAd(new AdRequest.Builder().Build());
        }
        bannerView.Show();
        isBannerShown = true;
    }

    public void HideBanner()
    {
        bannerView.Hide();
        isBannerShown = false;
    }

    public void ShowRewardBasedVideo()
    {
        isVideoWatched = false;
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
            RequestRewardBasedVideo();
        }
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        isVideoWatched = true;
    }
}
