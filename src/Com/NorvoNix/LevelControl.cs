/*
 * Switches which world's level sets are active, gated by the same "w" PlayerPrefs flags that
 * GameGUI seeds, and numbers the level objects for InsLvl. Worlds, levels, ts and inGameLevels are
 * parallel arrays indexed by world. Showing a world hides every index and then shows the chosen
 * one. A locked world instead flashes a message for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.NorvoNix
{
    public class LevelControl : MonoBehaviour
    {
        /// <summary>
        /// Parallel arrays indexed by world; levels, ts and inGameLevels need at least as many
        /// entries as Worlds, since the hide loops index them by the Worlds count.
        /// </summary>
        public GameObject[] Worlds, levels,inGameLevels, ts;
      
        public GameObject worldSelect;
        public Text msg;
        /// <summary>
        /// Handle to the running message coroutine, kept so a repeated tap can restart it.
        /// </summary>
        private Coroutine anim;
        public static LevelControl instance;

        /// <summary>
        /// The last instance to wake becomes the static reference that MGameManager.EmAnim reads.
        /// </summary>
        void Awake()
        {
            instance = this;
        }

        void Update()
        {

        }
        /// <summary>
        /// Needs GameGUI.singleton to exist. Each child of each ts object gets three numbers:
        /// levelInWorld counts within its world, currLevel counts across all worlds, and currStage
        /// is the world index. With 25 children per world, the third child of world 1 gets 2, 27
        /// and 1. Every child needs an InsLvl component.
        /// </summary>
        private void OnEnable()
        {
            GameGUI.singleton.CheckLevleState();
            int k = 0;
            int j = 0;
            foreach (GameObject world in ts)
            {
                int i = 0;
                foreach (Transform level in world.transform)
                {
                    level.GetComponent<InsLvl>().levelInWorld = i;
                    level.GetComponent<InsLvl>().currLevel = k;
                    level.GetComponent<InsLvl>().currStage = j;
                    k++;i++;
                }
                j++;
            }
        }
        /// <summary>
        /// Shows world 0 without checking its lock flag.
        /// </summary>
        public void  World0()
        {
            int i = 0;
            foreach (GameObject world in Worlds)
            {
                levels[i].SetActive(false); ts[i].SetActive(false);inGameLevels[i].SetActive(false);
                i++;
            }
            levels[0].SetActive(true);
            ts[0].SetActive(true);
            inGameLevels[0].SetActive(true);
        }
        /// <summary>
        /// Reads the lock flag the same way GameGUI.WorldsOutOF does, and seeds a missing key as
        /// locked.
        /// </summary>
        public void SelectWorld(int w)
        {

            bool locked;
            if (PlayerPrefs.HasKey("w" + w))
            {
                locked = PlayerPrefs.GetInt("w" + w) == 1;
            }
            else
            {
                PlayerPrefs.SetInt("w" + w, 1);
                locked = true;
            }
            if (!locked)
            {
                int i = 0;
                foreach (GameObject world in Worlds)
                {
                    levels[i].SetActive(false); ts[i].SetActive(false);
                    inGameLevels[i].SetActive(false);
                    i++;
                }
                levels[w].SetActive(true);
                ts[w].SetActive(true);
                inGameLevels[w].SetActive(true);
                
                    // Worlds 0 and 1 skip the staggered animator start.
                    if (w != 0 && w != 1)
                    {
                        MGameManager.singleton.EmAnimr(w);
                    }
                
            }
            else
            {
                msg.text = "Finish previous World first";
                msg.color = Color.red;
                // Stops a message coroutine that is still running, so the one-second timer
                // restarts on each blocked tap.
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
        }
        public IEnumerator AnimEvent()
        {
            msg.gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            msg.gameObject.SetActive(false);
        }
    }
}
