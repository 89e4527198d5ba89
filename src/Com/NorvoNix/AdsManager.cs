using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

namespace Com.NorvoNix
{
    public class AdsManager : MonoBehaviour
    {
        [SerializeField] private string iosGameID;
        Coroutine anim;
        Coroutine ad;
        DateTime currTime;
        DateTime oldTime;
        /// <summary>
        /// Assigned in Awake, so if several instances exist, the last one to wake is the one used.
        /// </summary>
        public static AdsManager instance;
        /// <summary>
        /// True while the rewarded-ad allowance is spent; it makes Update run the countdown.
        /// </summary>
        bool wait = false;
        public bool test = false;
        public bool inGame = false;
        public bool contin = false;
        /// <summary>
        /// Seconds left in the four-hour lockout, set by CheckTimer and reduced each frame in
        /// Update.
        /// </summary>
        float secondsLeft;
        public GameObject loading;
        public Text msg;
        public Text s1;
        public Text s2;
        /// <summary>
        /// Rewarded ads left before the lockout, saved under the key held in adCount; it defaults
        /// and resets to 9.
        /// </summary>
        [SerializeField] int adsCount;
        /// <summary>
        /// Calls left until the next interstitial, saved under "adCntDwn" so the count carries
        /// across sessions.
        /// </summary>
        [SerializeField] int adCntDwn;
        public Button adBtn;
        public string adID;
        /// <summary>
        /// Holds the PlayerPrefs key name for adsCount, not the count itself.
        /// </summary>
        public string adCount;
        public string old;
        [SerializeField] private string andGameID = "YOUR_ANDROID_GAME_ID";
        public GoogleAdsManager gads;
        public bool isShowing = false;

        private void Awake()
        {
            instance = this;
            gads = GetComponent<GoogleAdsManager>();
        }
        private void Start()
        {
            if (PlayerPrefs.HasKey("adCntDwn"))
            {
                adCntDwn = PlayerPrefs.GetInt("adCntDwn");
            }
            else
            {
                PlayerPrefs.SetInt("adCntDwn", 4);
                adCntDwn = 4;
            }
            ShowAD();
        }
        public void ShowAD()
        {
            // Both checks can pass in one call. With a count of 1, it drops to 0 here, and the
            // next block shows the ad and resets the count to 4. A saved 0 skips this block and
            // shows the ad straight away.
            if (adCntDwn > 0 && MGameManager.singleton.showAds == true)
            {
                adCntDwn--;
                PlayerPrefs.SetInt("adCntDwn", adCntDwn);
            }
            if (adCntDwn <= 0 && MGameManager.singleton.showAds == true)
            {
                gads.interstitial.Show();
                adCntDwn = 4;
                PlayerPrefs.SetInt("adCntDwn", adCntDwn);
            }
        }
        void OnEnable()
        {
            if (PlayerPrefs.HasKey(adCount))
            {
                adsCount = PlayerPrefs.GetInt(adCount);
            }
            else
            {
                PlayerPrefs.SetInt(adCount, 9);
                adsCount = 9;
            }
            // A zero allowance locks the button and starts the lockout timer from the saved
            // "oldTime"; otherwise the labels show the count.
            if (adsCount == 0)
            {
                CheckTimer();
                wait = true;
                adBtn.interactable = false;
            }
            else
            {
                s1.text = "Ads Left : " + adsCount;
                s2.text = "Ads Left : " + adsCount;
            }

        }
        public void CheckTimer()
        {
            secondsLeft = 14400; //4hours => 4 * 60 * 60
            // secondsLeft is 14400 minus the seconds since "oldTime". For example, 3600 s elapsed
            // leaves 10800, which shows as 03:00:00.
            secondsLeft -= Timer();
        }
        float Timer()
        {
            currTime = DateTime.Now;
            // If "oldTime" is missing or can't be parsed, oldTime stays DateTime.MinValue. The
            // elapsed time is then enormous, secondsLeft goes negative and the wait ends on the
            // first Update.
            DateTime.TryParse(PlayerPrefs.GetString("oldTime"), out oldTime);
            // Total seconds diference
            return (float)currTime.Subtract(oldTime).TotalSeconds;
        }
        void Update()
        {
            if (wait)
            {
                secondsLeft -= Time.deltaTime;
                // TimeSpan.Hours wraps at 24, but secondsLeft starts at no more than 14400, so the
                // display tops out at 04:00:00.
                TimeSpan t = TimeSpan.FromSeconds(secondsLeft);
                // Both labels show the same text, so either UI copy stays current.
                string timeText = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
                s1.text = timeText;
                s2.text = timeText;
                // When the lockout ends, the allowance is refilled and saved, and lives are reset
                // to 5 both in memory and in PlayerPrefs.
                if (secondsLeft <= 0)
                {
                    wait = false;
                    adBtn.interactable = true;
                    adsCount = 9;
                    PlayerPrefs.SetInt(adCount, adsCount);
                    s1.text = "Ads Left : " + adsCount;
                    s2.text = "Ads Left : " + adsCount;
                    MGameManager.singleton.Lives = 5;
                    PlayerPrefs.SetInt("Lives", MGameManager.singleton.Lives);
                    MGameManager.singleton.lives.GetComponent<Text>().text = MGameManager.singleton.Lives.ToString();
                }
            }
        }
        public void ShowRWD()
        {
            // The previous ad coroutine is stopped before a new one starts. This keeps repeated
            // taps from queuing several Show calls.
            if (ad != null)
            {
                StopCoroutine(ad);
            }
            ad = StartCoroutine(ShowRwdAd(adID));
            inGame = true;
            gads.p2.interactable = false;
        }
        public void ShowRWDCntnu()
        {
            // With no pillars scored, the game restarts at once instead of offering a continue ad.
            if (PlayerS.pc.pillarCount == 0)
            {
                Camera.main.GetComponent<CameraMove>().Restart();
                return;
            }
            if (ad != null)
            {
                StopCoroutine(ad);
            }
            ad = StartCoroutine(ShowRwdAd(adID));
            inGame = true;
            contin = true;
            gads.p2.interactable = false;
        }
        public void ShowROG()
        {
            if (ad != null)
            {
                StopCoroutine(ad);
            }
            ad = StartCoroutine(ShowRwdOG());
            inGame = false;
            gads.p1.interactable = false;
        }
        public IEnumerator ShowRwdAd(string zone = "")
        {
            // If the video isn't loaded, this only starts a request. Show is still called after
            // the 3-second wait, whether or not loading has finished.
            if (!gads.rewardBasedVideo.IsLoaded())
            {
                gads.RequestRewardBasedVideo();
            }
            loading.SetActive(true);
            // WaitForSeconds runs on scaled time, so the overlay stays up until game time
            // advances.
            yield return new WaitForSeconds(3f);
            gads.rewardBasedVideo.Show();
            yield return new WaitForSeconds(1);
            loading.SetActive(false);
        }
        public IEnumerator ShowRwdOG(string zone = "")
        {
            if (!gads.rewardBasedVideo.IsLoaded())
            {
                gads.RequestRewardBasedVideo();
            }
            loading.SetActive(true);
            yield return new WaitForSeconds(3f);
            gads.rewardBasedVideo.Show();
            yield return new WaitForSeconds(1);
            loading.SetActive(false);
        }
        public void AdContinue()
        {
            // Clears the death state, resumes play at the last saved position and adds 10 to the
            // timer.
            Camera.main.GetComponent<CameraMove>().Dead = false;
            PlayerS.pc.gameStart = true;
            PlayerS.pc.transform.position = PlayerS.pc.lastPos;
            PlayerS.pc.timer += 10;
            SoundMgr.instance.Play(1);
        }
        public void AdSuccess()
        {
            // Sets lives to 10 in the manager, in PlayerPrefs and on the label, then restarts and
            // moves the player back to the last saved position.
            MGameManager.singleton.Lives = 10;
            PlayerPrefs.SetInt("Lives", 10);
            MGameManager.singleton.lives.GetComponent<Text>().text = 10.ToString();
            Camera.main.GetComponent<CameraMove>().Restart();
            PlayerS.pc.transform.position = PlayerS.pc.lastPos;
        }
        /// <summary>
        /// Gives the same 10-life reward as AdSuccess, but with no restart or move.
        /// </summary>
        public void AdSuccessOG()
        {
            MGameManager.singleton.Lives = 10;
            PlayerPrefs.SetInt("Lives", 10);
            MGameManager.singleton.lives.GetComponent<Text>().text = 10.ToString();
        }
        public void AdSuccessReplay()
        {
            MGameManager.singleton.Lives = 10;
            PlayerPrefs.SetInt("Lives", 10);
            MGameManager.singleton.lives.GetComponent<Text>().text = 10.ToString();
            Camera.main.GetComponent<CameraMove>().Restart();
        }
        public void Msg(string mString)
        {
            msg.text = mString;
            msg.color = Color.red;
            // Any running fade is restarted, so the message stays up for 2 seconds from the latest
            // call.
            if (anim == null)
            {
                anim = StartCoroutine(AnimEvent());
            }
            else
            {
                StopCoroutine(anim);
                anim = StartCoroutine(AnimEvent());
            }
        }
        public IEnumerator AnimEvent()
        {
            msg.gameObject.SetActive(true);
            yield return new WaitForSeconds(2f);
            msg.gameObject.SetActive(false);
        }
    }
}
