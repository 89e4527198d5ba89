using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

namespace Com.NorvoNix
{
    /// <summary>
    /// Loads the interstitial and the rewarded videos, and hands a watched video's reward on to
    /// AdsManager. Each reward spends one of the free videos counted under AdsManager.adCount.
    /// </summary>
    public class GoogleAdsManager : MonoBehaviour
    {
        public string interstitialId;
        public string rewardedId;
        public InterstitialAd interstitial;
        public RewardBasedVideoAd rewardBasedVideo;
        public Button p1;
        public Button p2;

        // Awake, not Start: AdsManager.Start may show the interstitial before any Start here.
        void Awake()
        {
            interstitial = new InterstitialAd(interstitialId);
            interstitial.LoadAd(new AdRequest.Builder().Build());
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            RequestRewardBasedVideo();
        }

        public void RequestRewardBasedVideo()
        {
            rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardedId);
        }

        void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            AdsManager ads = AdsManager.instance;
            if (ads.inGame && ads.contin)
            {
                ads.AdContinue();
                ads.contin = false;
            }
            else if (ads.inGame)
            {
                ads.AdSuccess();
            }
            else
            {
                ads.AdSuccessOG();
            }
            int left = PlayerPrefs.GetInt(ads.adCount) - 1;
            PlayerPrefs.SetInt(ads.adCount, left);
            ads.s1.text = "Ads Left : " + left;
            ads.s2.text = "Ads Left : " + left;
            // The last free video starts the 4-hour wait that AdsManager.Timer counts from.
            if (left == 0)
            {
                PlayerPrefs.SetString("oldTime", DateTime.Now.ToString());
                ads.adBtn.interactable = false;
            }
        }

        void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            p1.interactable = true;
            p2.interactable = true;
        }
    }
}
