/*
 * Runs one level's play for the player object: it counts pillars landed on, runs the countdown,
 * and handles death, level completion, menus and the tutorial. Awake stores the instance in the
 * static pc, which InsLvl uses to call SetupGame and Tutorial. Most level data is read through
 * CameraMove.CamT2's InsLvl. This class increments that InsLvl's BlockNow and compares it with
 * LvlBlock to arm finishing. Entering a pillar trigger starts a coroutine that counts the pillar
 * only if onPillar is still true 0.18 seconds later. The stay and exit callbacks set and clear
 * onPillar and parent the player to moving blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.NorvoNix
{
    public class PlayerS : MonoBehaviour
    {
        public Text live;
        public Text pillars;
        public Text Timer;
        public Text tut1;
        public int pillarCount;
        public int pillarAll;
        public int level;
        public GameObject MCam;
        public GameObject LevelCompleted;
        public GameObject msg;
        public GameObject timeFinish;
        public GameObject pausePanel;
        public GameObject ar1;
        public GameObject ar2;
        public GameObject ar3;
        public GameObject conafterend;
        public Material RedM;
        public Material RedM2;
        /// <summary>
        /// Armed by Update once every pillar is counted, and consumed once in OnTriggerStay2D at
        /// the End trigger.
        /// </summary>
        public bool finish = false;
        public bool gameStart = false;
        public bool onPillar = false;
        /// <summary>
        /// Set together with finish so Update does not arm finish again after completion has used
        /// it.
        /// </summary>
        public bool Endf = false;
        /// <summary>
        /// Set when entering End. The tutorial waits for it, and StopTut clears it.
        /// </summary>
        public bool EndTUT = false;
        /// <summary>
        /// Set on completion so a timer that is running out does not call Kill afterwards.
        /// </summary>
        public bool fin = false;
        public float timer;
        public float MaxTime;
        /// <summary>
        /// Set in Awake, so it points to the last PlayerS to wake.
        /// </summary>
        public static PlayerS pc;
        public string steps;
        /// <summary>
        /// Holds the running tutorial coroutine so Tutorial and StopTut can stop it.
        /// </summary>
        public Coroutine Tt;
        /// <summary>
        /// Position recorded each time a pillar landing is counted.
        /// </summary>
        [HideInInspector] public Vector2 lastPos;

        void Awake()
        {

            pc = this;
        }

        void Start()
        {

        }

        private void OnTriggerStay2D(Collider2D other)
        {
            // Completion needs the player to be inside End with finish armed. Clearing finish
            // makes this block run once per level.
            if (other.tag == "End" && finish == true)
            {
                fin = true;
                finish = false;
                MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().StartLvl = false;
                // Writes 0 under the next level's number, e.g. key "4" after level 3. Finishing
                // levelInWorld 24 also opens the next world, "w" plus currStage + 1.
                PlayerPrefs.SetInt((MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().currLevel + 1).ToString(), 0);
                LevelCompleted.SetActive(true);
                if (MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().levelInWorld == 24)
                {
                    PlayerPrefs.SetInt("w" + (MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().currStage + 1), 0);
                }
                // Clearing gameStart stops the countdown in Update.
                gameStart = false;
            }

            if (other.tag == "Block")
            {
                onPillar = true;
            }

            if (other.tag == "Dis")
            {
                onPillar = true;
            }
            // The player is parented to a moving block so it travels with it. The exit callback
            // clears the parent.
            if (other.tag == "MoveB")
            {
                onPillar = true;
                transform.parent = other.transform;
            }

            // TrueRed2 is the tag Stand3 gives a counted moving block, so the player keeps riding
            // it after it is counted.
            if (other.tag == "TrueRed2")
            {
                transform.parent = other.transform;
            }
        }

        /// <summary>
        /// Counts a Block pillar only if the player is still on it 0.18 seconds after entering. The
        /// retag to TrueRed means re-entering it starts no second count, since OnTriggerEnter2D
        /// checks only Block. The pillar is added to CameraMove.BlockColor.
        /// </summary>
        IEnumerator Stand(Collider2D other)
        {
            yield return new WaitForSeconds(0.18f);
            if (onPillar == true)
            {
                lastPos = transform.position;
                MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().BlockNow += 1;
                other.tag = "TrueRed";
                MCam.GetComponent<CameraMove>().BlockColor.Add(other.gameObject);
                pillarCount += 1;
                pillars.text = pillarCount.ToString() + " / " + pillarAll.ToString();
                SoundMgr.instance.s2.Play();
            }
        }

        /// <summary>
        /// Same delayed count as Stand, for Dis pillars, which go into BlockDisColor.
        /// </summary>
        IEnumerator Stand2(Collider2D other)
        {
            yield return new WaitForSeconds(0.18f);
            if (onPillar == true)
            {
                lastPos = transform.position;
                MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().BlockNow += 1;
                other.tag = "TrueRed";
                MCam.GetComponent<CameraMove>().BlockDisColor.Add(other.gameObject);
                pillarCount += 1;
                pillars.text = pillarCount.ToString() + " / " + pillarAll.ToString();
                SoundMgr.instance.s2.Play();
            }
        }
        /// <summary>
        /// Same delayed count for moving blocks. They are retagged TrueRed2 and added to
        /// BlockMoveColor.
        /// </summary>
        IEnumerator Stand3(Collider2D other)
        {
            yield return new WaitForSeconds(0.18f);
            if (onPillar == true)
            {
                lastPos = transform.position;
                MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().BlockNow += 1;
                other.tag = "TrueRed2";
                MCam.GetComponent<CameraMove>().BlockMoveColor.Add(other.gameObject);
                pillarCount += 1;
                pillars.text = pillarCount.ToString() + " / " + pillarAll.ToString();
                SoundMgr.instance.s2.Play();
            }
        }
        /// <summary>
        /// Two seconds after entering End, shows a warning if not every pillar is counted (Endf
        /// false) and play is still running.
        /// </summary>
        public IEnumerator EndTriger()
        {
            yield return new WaitForSeconds(2f);
            if (Endf == false && gameStart == true)
            {
                SendMSG("PLEASE JUMP ON ALL PILLARS");
            }
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "MoveB")
            {
                StartCoroutine(Stand3(other));
            }

            if (other.tag == "Block")
            {
                StartCoroutine(Stand(other));
            }
            // The Dead and Kill tags both end the attempt with case "s", which reports "You lost
            // !".
            if (other.tag == "Dead")
            {
                Kill("s");
            }

            if (other.tag == "Kill")
            {
                Kill("s");
            }

            if (other.tag == "Dis")
            {
                StartCoroutine(Stand2(other));
            }
            if (other.tag == "End")
            {
                EndTUT = true;
                StartCoroutine(EndTriger());
            }
        }

        /// <summary>
        /// Leaving any pillar, counted or not, detaches the player and clears onPillar. A pending
        /// Stand coroutine then finds onPillar false and counts nothing.
        /// </summary>
        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.tag == "Block")
            {
                transform.parent = null;
                onPillar = false;
            }

            if (other.tag == "TrueRed")
            {
                transform.parent = null;
                onPillar = false;
            }

            if (other.tag == "Dis")
            {
                transform.parent = null;
                onPillar = false;
            }
            if (other.tag == "MoveB")
            {
                transform.parent = null;
                onPillar = false;
            }
            if (other.tag == "TrueRed2")
            {
                transform.parent = null;
                onPillar = false;
            }
        }
        // Update is called once per frame
        void Update()
        {
            // Arms completion when BlockNow equals LvlBlock, e.g. on the fifth counted landing
            // when LvlBlock is 5.
            if (Endf == false && MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().LvlBlock == MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().BlockNow)
            {
                finish = true;
                Endf = true;
            }
            // The countdown runs only while gameStart is true and outside level 0, the tutorial.
            // This check reads CameraMove from Camera.main rather than MCam.
            if (gameStart && Camera.main.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().currLevel != 0)
            {
                timer -= Time.deltaTime;
                TimeSpan time = TimeSpan.FromSeconds(timer);
                // Formats the remaining time as minutes and seconds, e.g. 75.4 seconds shows as
                // 01:15.
                Timer.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
                if (timer <= 0 && fin == false)
                {
                    Kill("t");
                }
            }

        }

        /// <summary>
        /// "s" waits one second before starting the timer, and "r" waits one frame. Any other
        /// string does nothing.
        /// </summary>
        public void SetupGame(string state)
        {
            if (state == "s")
            {
                StartCoroutine(GameStarter());
            }
            if (state == "r")
            {
                StartCoroutine(GameRestarter());
            }
        }
        /// <summary>
        /// Resets the pillar count and HUD from the level's LvlBlock, swaps the main menu for the
        /// game UI and detaches the player. The one-second wait means timer reads MaxTime after
        /// InsLvl.CameMove has set it, even though that line runs after this call.
        /// </summary>
        IEnumerator GameStarter()
        {
            live.text = MGameManager.singleton.Lives.ToString();
            pillarCount = 0;
            pillarAll = MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().LvlBlock;
            pillars.text = pillarCount.ToString() + " / " + pillarAll.ToString();
            GameGUI.singleton.MainMenu.SetActive(false);
            GameGUI.singleton.GameUI.SetActive(true);
            transform.parent = null;
            yield return new WaitForSeconds(1f);
            timer = MaxTime;
            gameStart = true;
            fin = false;
        }
        IEnumerator GameRestarter()
        {
            live.text = MGameManager.singleton.Lives.ToString();
            pillarCount = 0;
            pillarAll = MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().LvlBlock;
            pillars.text = pillarCount.ToString() + " / " + pillarAll.ToString();
            GameGUI.singleton.MainMenu.SetActive(false);
            GameGUI.singleton.GameUI.SetActive(true);
            transform.parent = null;
            // Waits one frame, then reuses the MaxTime already set for this level.
            yield return null;
            timer = MaxTime;
            gameStart = true;
            fin = false;
        }

        /// <summary>
        /// In level 0 the level restarts with no life lost. Otherwise a life is taken and saved
        /// under "Lives". While at least one remains, the timeFinish panel shows "Time up !" for
        /// case "t" and "You lost !" for anything else. At zero lives, e.g. 1 dropping to 0, the
        /// lose panel opens instead.
        /// </summary>
        public void Kill(string Case)
        {
            if (Camera.main.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().currLevel == 0)
            {
                Camera.main.GetComponent<CameraMove>().Restart();
            }
            else
            {
                transform.parent = null;
                MGameManager.singleton.Lives -= 1;
                live.text = MGameManager.singleton.Lives.ToString();
                PlayerPrefs.SetInt("Lives", MGameManager.singleton.Lives);
                if (MGameManager.singleton.Lives >= 1)
                {
                    if (Case == "t")
                    {
                        // The extra conafterend object is shown only if at least one pillar was
                        // counted.
                        if (pillarCount == 0)
                        {
                            conafterend.SetActive(false);
                        }
                        if (pillarCount > 0)
                        {
                            conafterend.SetActive(true);
                        }
                        timeFinish.transform.GetChild(0).GetComponentInChildren<Text>().text = "Time up !";
                        timeFinish.SetActive(true);
                    }
                    else
                    {
                        if (pillarCount == 0)
                        {
                            conafterend.SetActive(false);
                        }
                        if (pillarCount > 0)
                        {
                            conafterend.SetActive(true);
                        }
                        timeFinish.transform.GetChild(0).GetComponentInChildren<Text>().text = "You lost !";
                        timeFinish.SetActive(true);
                    }
                }
                else
                {
                    GameGUI.singleton.LosePanel.SetActive(true);
                }
                // In both outcomes the camera is marked dead and gameStart is cleared, which stops
                // the countdown.
                MCam.GetComponent<CameraMove>().Dead = true;
                gameStart = false;
                SoundMgr.instance.s3.Play();
            }
        }

        /// <summary>
        /// Closes every result panel, returns to the main menu, stops the tutorial and plays a
        /// sound.
        /// </summary>
        public void Back()
        {
            LevelCompleted.SetActive(false);
            GameGUI.singleton.LosePanel.SetActive(false);
            GameGUI.singleton.GameUI.SetActive(false);
            GameGUI.singleton.MainMenu.SetActive(true);
            timeFinish.SetActive(false);
            if (gameStart)
            {
                gameStart = false;
            }
            StopTut();
            SoundMgr.instance.Play(1f, 0);
        }

        /// <summary>
        /// Same return to the menu as Back, but it also refills lives to 10, saves them and updates
        /// the menu's lives text. It plays no sound.
        /// </summary>
        public void BackOutlivers()
        {
            LevelCompleted.SetActive(false);
            GameGUI.singleton.LosePanel.SetActive(false);
            GameGUI.singleton.GameUI.SetActive(false);
            GameGUI.singleton.MainMenu.SetActive(true);
            timeFinish.SetActive(false);
            if (gameStart)
            {
                gameStart = false;
            }
            StopTut();
            MGameManager.singleton.Lives = 10;
            PlayerPrefs.SetInt("Lives", 10);
            MGameManager.singleton.lives.GetComponent<Text>().text = 10.ToString();
        }

        /// <summary>
        /// Clearing gameStart freezes the countdown. Resume only sets it again and leaves
        /// pausePanel as it is.
        /// </summary>
        public void Pause()
        {
            gameStart = false;
            pausePanel.SetActive(true);
        }

        public void Resume()
        {
            gameStart = true;
        }

        /// <summary>
        /// Pauses play when the app is sent to the background, but only if a level is running.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                if (gameStart)
                {
                    Pause();
                }
            }
        }

        private void SendMSG(string s)
        {
            StartCoroutine(Msg(s));
        }
        /// <summary>
        /// Shows the message in red for two seconds, then hides it.
        /// </summary>
        IEnumerator Msg(string message)
        {
            msg.GetComponent<Text>().text = message;
            msg.GetComponent<Text>().color = Color.red;
            msg.SetActive(true);
            yield return new WaitForSeconds(2f);
            msg.SetActive(false);
        }
        /// <summary>
        /// Stops any running tutorial before starting a new one, so two sequences never run at
        /// once.
        /// </summary>
        public void Tutorial()
        {
            if (Tt != null)
            {
                StopCoroutine(Tt);
            }
            Tt = StartCoroutine(Tut());
        }

        /// <summary>
        /// Shows the intro text for three seconds, then the first arrow for two seconds, then the
        /// second arrow until the first pillar is counted. After that it shows the third arrow
        /// until End is entered.
        /// </summary>
        IEnumerator Tut()
        {
            tut1.gameObject.SetActive(true);
            yield return new WaitForSeconds(3f);
            tut1.text = "Drag on the player to aim on the pillar";
            ar1.gameObject.SetActive(true);
            yield return new WaitForSeconds(2f);
            ar2.SetActive(true);
            ar1.SetActive(false);
            yield return new WaitUntil(() => pillarCount == 1);
            ar2.SetActive(false);
            tut1.text = "Now jump to the end to finish this level";
            ar3.SetActive(true);
            yield return new WaitUntil(() => EndTUT);
            ar3.SetActive(false);
            tut1.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stops the sequence and hides all tutorial objects. Clearing EndTUT makes the next
        /// tutorial wait for a new entry into End.
        /// </summary>
        public void StopTut()
        {
            if (Tt != null)
            {
                StopCoroutine(Tt);
            }
            ar1.SetActive(false);
            ar2.SetActive(false);
            ar3.SetActive(false);
            tut1.gameObject.SetActive(false);
            EndTUT = false;
        }
    }
}
