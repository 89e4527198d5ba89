// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): only the calls that
// GoogleAdsManager makes. It shows no ad: an interstitial prints a line, and a rewarded video is
// taken as watched to the end.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs { }

    public class InterstitialAd
    {
        readonly string adUnitId;
        public InterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        /// <summary>Whether Show was called, for a test to see.</summary>
        public bool Shown { get; private set; }

        public void LoadAd(AdRequest request) { }

        public void Show()
        {
            Shown = true;
            Console.WriteLine("Interstitial ad " + adUnitId + " shown");
        }
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

        /// <summary>A new plug-in instance, with no handlers, as at a new start of the app.</summary>
        public static void Reset() => Instance = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId) => loaded = true;
        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
