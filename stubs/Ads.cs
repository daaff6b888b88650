// Stand-ins for the ad SDKs: Google Mobile Ads (GoogleMobileAds.Api), Heyzap and Unity Ads
// (UnityEngine.Advertisements). No ad service is reached: an ad is ready about a second after it is
// asked for, on the engine's clock, and is shown by printing a line; a rewarded video plays to its
// end and reports its reward.
using UnityEngine;

class StandInAd
{
    readonly string shown;
    float readyAt = float.MaxValue;

    public StandInAd(string shown)
    {
        this.shown = shown;
    }

    public bool ready => Time.unscaledTime >= readyAt;

    public void Request() => readyAt = Time.unscaledTime + 1;

    public void Show()
    {
        Console.WriteLine("ad: " + shown);
        readyAt = float.MaxValue;
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        readonly StandInAd ad = new StandInAd("Google interstitial shown");

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) => ad.Request();
        public bool IsLoaded() => ad.ready;
        public void Show() => ad.Show();
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) { }
        public void Show() => Console.WriteLine("ad: Google banner shown");
        public void Hide() => Console.WriteLine("ad: Google banner hidden");
    }

    public class Reward : EventArgs { }

    public class RewardBasedVideoAd
    {
        readonly StandInAd ad = new StandInAd("Google rewarded video played to its end");

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) => ad.Request();
        public bool IsLoaded() => ad.ready;

        public void Show()
        {
            ad.Show();
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }

    public class CustomNativeTemplateAd { }
}

namespace Heyzap
{
    public static class HZInterstitialAd
    {
        static readonly StandInAd ad = new StandInAd("Heyzap interstitial shown");

        public static void Fetch() => ad.Request();
        public static bool IsAvailable() => ad.ready;
        public static void Show() => ad.Show();
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static readonly StandInAd ad = new StandInAd("Unity rewarded video played to its end");

        public static void Initialize(string gameId) => ad.Request();
        public static bool IsReady(string placementId) => ad.ready;

        // The SDK asks for the next video itself.
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ad.Show();
            ad.Request();
            showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
