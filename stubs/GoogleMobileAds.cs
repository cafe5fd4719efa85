// Stand-in for the Google Mobile Ads plug-in (namespace GoogleMobileAds.Api): no ad network is reached.
// A load answers on a later frame, with OnAdLoaded, or with OnAdFailedToLoad while MobileAds.noFill says
// that no ad can be had; Show prints which ad unit it shows.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // The stand-in's one switch, set only by the example's "ads off" or by a test.
        public static bool noFill;
        internal static readonly List<Action> answers = new List<Action>();

        public static void Initialize(string appId) { Console.WriteLine("MobileAds initialised for " + appId); }

        public static void SetiOSAppPauseOnBackground(bool pause) { }

        // Gives the answers to the loads of earlier frames.
        internal static void Answer()
        {
            Action[] due = answers.ToArray();
            answers.Clear();
            foreach (Action answer in due) answer();
        }
    }

    // The stand-in's own base of the two kinds of ad.
    public abstract class StandInAd
    {
        protected string adUnitId;
        private bool loaded, destroyed;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        protected void Load()
        {
            MobileAds.answers.Add(() =>
            {
                if (destroyed) return;
                if (MobileAds.noFill)
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                    return;
                }
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            Console.WriteLine("Showing ad " + adUnitId);
            loaded = false;
            Shown();
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        protected virtual void Shown() { }

        public void Destroy() { destroyed = true; }
    }

    public class InterstitialAd : StandInAd
    {
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { Load(); }
    }

    public class RewardBasedVideoAd : StandInAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            Load();
        }

        protected override void Shown()
        {
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward());
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs { }
}
