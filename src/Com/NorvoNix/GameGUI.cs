/*
 * Keeps one persistent menu controller that holds the menu panels, the sound buttons and ten lists
 * of level buttons, and turns lock flags stored in PlayerPrefs into button state. CheckLevleState
 * runs on every enable. For each list it reads or seeds one integer key per level, then sets each
 * button's font, label and interactability, and counts the open levels per list in values. It then
 * calls WorldsOutOF, which reads a per-world key made of "w" plus the index, greys out locked
 * worlds and labels open ones with the count from values. In both key families a stored 1 means
 * locked, and missing keys are written before they are used, so the first call also seeds
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Com.NorvoNix
{
    /// <summary>
    /// Other scripts reach this component through the static singleton; MGameManager reads its
    /// panels, sprites and buttons, and LevelControl calls CheckLevleState on it.
    /// </summary>
    public class GameGUI : MonoBehaviour
    {
        #region Public Fields
        /// <summary>
        /// Set by the first instance to wake. LevelControl.OnEnable and MGameManager.Start
        /// dereference it, so that instance must be awake before they run.
        /// </summary>
        public static GameGUI singleton;
        /// <summary>
        /// MGameManager.Sound puts these sprites onto soundControl and sc2 when sound is turned off
        /// or back on.
        /// </summary>
        public Sprite mute, unmute;
        public Button soundControl, sc2;
        /// <summary>
        /// Panels opened and closed from here and from MGameManager: levelSelection by Play and
        /// Back, settings and shop by MainM.
        /// </summary>
        public GameObject mainUI, levelSelection, settings, shop, Levels, MainMenu, GameUI, LosePanel, adsPanel;
        public Font font;
        public GameObject[] UI;
        /// <summary>
        /// Level buttons for ten worlds, and each element needs a Button and a child Text. List k
        /// stores its levels under the key 25*k + index, so the third button of w2 uses key "52".
        /// </summary>
        public List<GameObject> w0, w1, w2, w3, w4, w5, w6, w7, w8, w9;
        /// <summary>
        /// Supplies the Worlds buttons that WorldsOutOF recolours and labels.
        /// </summary>
        public LevelControl levelControl;
        #endregion
        /// <summary>
        /// Number of open levels in each of the ten lists. It is rebuilt on every CheckLevleState
        /// call and shown by WorldsOutOF as "n/25".
        /// </summary>
        int[] values = new int[10];

        #region Mono Behaviour
        /// <summary>
        /// Keeps only the first instance. It survives scene loads, and any later copy destroys its
        /// own GameObject and returns before it can overwrite singleton.
        /// </summary>
        void Awake()
        {
            if(singleton != null)
            {
                Destroy(this.gameObject);
                return;
            }
            DontDestroyOnLoad(this.gameObject);
            singleton = this;
        }
        void Start()
        {
        }
        /// <summary>
        /// Refreshes the level and world buttons each time this object becomes active, so lock
        /// changes stored while it was inactive show up.
        /// </summary>
        private void OnEnable()
        {
            CheckLevleState();
        }
        void Update()
        {

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Hides only the level selection panel that MGameManager.Play opened; other panels are
        /// left as they are.
        /// </summary>
        public void Back()
        {
            levelSelection.SetActive(false);
        }
        /// <summary>
        /// Rebuilds every level button from PlayerPrefs and then refreshes the world buttons. The
        /// ten loops differ only in the list, the key offset and the counter slot they use.
        /// </summary>
        public void CheckLevleState()
        {
            // Zeroing first keeps repeated calls from adding onto the counts of an earlier call.
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = 0;
            }
            // List w0 uses keys with no offset, from "0" upward.
            for (int i = 0; i < w0.Count; i++)
            {
                int x;
                // A stored 1 marks a locked level; any other stored value counts as open.
                if (PlayerPrefs.HasKey("" + i))
                {
                    x = PlayerPrefs.GetInt("" + i);
                }
                else
                {
                    // A missing key is seeded: index 0 of a list opens (0) and every later index
                    // locks (1). With no keys stored yet, each list starts with only its first
                    // level playable.
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + i, 0);
                        x = 0;
                    }
                    else
                    {
                        // The value is stored, not just used, so later reads and other scripts see
                        // the same locked default.
                        PlayerPrefs.SetInt("" + i, 1);
                        x = 1;
                    }
                }
                // Every button gets the shared font and best-fit sizing on each call, whether it
                // is locked or not; GetComponentInChildren returns the first Text found under the
                // button.
                w0[i].GetComponentInChildren<Text>().font = font;
                w0[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                // Locked and open buttons get the same label; only interactability and the counter
                // tell them apart.
                if (x == 1)
                {
                    w0[i].GetComponent<Button>().interactable = false;
                    w0[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w0[i].GetComponent<Button>().interactable = true;
                    w0[i].GetComponentInChildren<Text>().text =  "Level " + (i + 1).ToString();
                    // Only open levels add to the total that WorldsOutOF shows for this world.
                    values[0]++;
                }
            }
            for (int i = 0; i < w1.Count; i++)
            {
                // An offset of 25 puts w1 at keys "25" to "49" for 25 buttons; each later list
                // adds another 25, up to w9 at 225.
                int ii = i+25;
                int x;
                if (PlayerPrefs.HasKey("" + ii))
                {
                    x = PlayerPrefs.GetInt("" + ii);
                }
                else
                {
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + ii, 0);
                        x = 0;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("" + ii, 1);
                        x = 1;
                    }
                }
                w1[i].GetComponentInChildren<Text>().font = font;
                w1[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                if (x == 1)
                {
                    w1[i].GetComponent<Button>().interactable = false;
                    // Labels restart at "Level 1" in each list; the key offset, not the label,
                    // keeps the worlds apart.
                    w1[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w1[i].GetComponent<Button>().interactable = true;
                    w1[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                    values[1]++;
                }
            }
            for (int i = 0; i < w2.Count; i++)
            {
                // w2 starts at key "50"; for example, index 4 reads key "54".
                int ii = i+50;
                int x;
                if (PlayerPrefs.HasKey("" + ii))
                {
                    x = PlayerPrefs.GetInt("" + ii);
                }
                else
                {
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + ii, 0);
                        x = 0;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("" + ii, 1);
                        x = 1;
                    }
                }
                w2[i].GetComponentInChildren<Text>().font = font;
                w2[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                if (x == 1)
                {
                    w2[i].GetComponent<Button>().interactable = false;
                    w2[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w2[i].GetComponent<Button>().interactable = true;
                    w2[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                    values[2]++;
                }
            }
            for (int i = 0; i < w3.Count; i++)
            {
                // w3 starts at key "75"; for example, index 4 reads key "79" and, if open, adds to
                // values[3].
                int ii = i+75;
                int x;
                if (PlayerPrefs.HasKey("" + ii))
                {
                    x = PlayerPrefs.GetInt("" + ii);
                }
                else
                {
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + ii, 0);
                        x = 0;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("" + ii, 1);
                        x = 1;
                    }
                }
                w3[i].GetComponentInChildren<Text>().font = font;
                w3[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                if (x == 1)
                {
                    w3[i].GetComponent<Button>().interactable = false;
                    w3[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w3[i].GetComponent<Button>().interactable = true;
                    w3[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                    values[3]++;
                }
            }
            for (int i = 0; i < w4.Count; i++)
            {
                // w4 keys run from "100" upward.
                int ii = i+100;
                int x;
                if (PlayerPrefs.HasKey("" + ii))
                {
                    x = PlayerPrefs.GetInt("" + ii);
                }
                else
                {
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + ii, 0);
                        x = 0;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("" + ii, 1);
                        x = 1;
                    }
                }
                w4[i].GetComponentInChildren<Text>().font = font;
                w4[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                if (x == 1)
                {
                    w4[i].GetComponent<Button>().interactable = false;
                    w4[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w4[i].GetComponent<Button>().interactable = true;
                    w4[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                    values[4]++;
                }
            }
            for (int i = 0; i < w5.Count; i++)
            {
                // w5 keys run from "125" upward.
                int ii = i+125;
                int x;
                if (PlayerPrefs.HasKey("" + ii))
                {
                    x = PlayerPrefs.GetInt("" + ii);
                }
                else
                {
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + ii, 0);
                        x = 0;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("" + ii, 1);
                        x = 1;
                    }
                }
                w5[i].GetComponentInChildren<Text>().font = font;
                w5[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                if (x == 1)
                {
                    w5[i].GetComponent<Button>().interactable = false;
                    w5[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w5[i].GetComponent<Button>().interactable = true;
                    w5[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                    values[5]++;
                }
            }
            for (int i = 0; i < w6.Count; i++)
            {
                // w6 keys run from "150" upward.
                int ii = i+150;
                int x;
                if (PlayerPrefs.HasKey("" + ii))
                {
                    x = PlayerPrefs.GetInt("" + ii);
                }
                else
                {
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + ii, 0);
                        x = 0;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("" + ii, 1);
                        x = 1;
                    }
                }
                w6[i].GetComponentInChildren<Text>().font = font;
                w6[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                if (x == 1)
                {
                    w6[i].GetComponent<Button>().interactable = false;
                    w6[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w6[i].GetComponent<Button>().interactable = true;
                    w6[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                    values[6]++;
                }
            }

            for (int i = 0; i < w7.Count; i++)
            {
                // w7 keys run from "175" upward.
                int ii = i+175;
                int x;
                if (PlayerPrefs.HasKey("" + ii))
                {
                    x = PlayerPrefs.GetInt("" + ii);
                }
                else
                {
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + ii, 0);
                        x = 0;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("" + ii, 1);
                        x = 1;
                    }
                }
                w7[i].GetComponentInChildren<Text>().font = font;
                w7[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                if (x == 1)
                {
                    w7[i].GetComponent<Button>().interactable = false;
                    w7[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w7[i].GetComponent<Button>().interactable = true;
                    w7[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                    values[7]++;
                }
            }
            for (int i = 0; i < w8.Count; i++)
            {
                // w8 keys run from "200" upward.
                int ii = i+200;
                int x;
                if (PlayerPrefs.HasKey("" + ii))
                {
                    x = PlayerPrefs.GetInt("" + ii);
                }
                else
                {
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + ii, 0);
                        x = 0;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("" + ii, 1);
                        x = 1;
                    }
                }
                w8[i].GetComponentInChildren<Text>().font = font;
                w8[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                if (x == 1)
                {
                    w8[i].GetComponent<Button>().interactable = false;
                    w8[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w8[i].GetComponent<Button>().interactable = true;
                    w8[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                    values[8]++;
                }
            }
            for (int i = 0; i < w9.Count; i++)
            {
                // w9 keys run from "225" upward; its counter is values[9], the last slot.
                int ii = i + 225;
                int x;
                if (PlayerPrefs.HasKey("" + ii))
                {
                    x = PlayerPrefs.GetInt("" + ii);
                }
                else
                {
                    if (i == 0)
                    {
                        PlayerPrefs.SetInt("" + ii, 0);
                        x = 0;
                    }
                    else
                    {
                        PlayerPrefs.SetInt("" + ii, 1);
                        x = 1;
                    }
                }
                w9[i].GetComponentInChildren<Text>().font = font;
                w9[i].GetComponentInChildren<Text>().resizeTextForBestFit = true;
                if (x == 1)
                {
                    w9[i].GetComponent<Button>().interactable = false;
                    w9[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                }
                else
                {
                    w9[i].GetComponent<Button>().interactable = true;
                    w9[i].GetComponentInChildren<Text>().text = "Level " + (i + 1).ToString();
                    values[9]++;
                }
            }

            // Called last because WorldsOutOF reads the counters that the loops above just filled.
            WorldsOutOF();
        }
        /// <summary>
        /// Erases every PlayerPrefs key, including the world flags and the Lives, useLives and
        /// showAds keys that MGameManager reads. It then writes 0 under "49", the key that w1's
        /// loop reads for index 24 (24 + 25). Every other key gets its default again the next time
        /// it is read.
        /// </summary>
        public void Unlock()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("49", 0);
        }
        /// <summary>
        /// Colours and labels each world button from its "w" key. It relies on values already being
        /// filled by CheckLevleState, and Worlds entries are matched to values by index.
        /// </summary>
        public void WorldsOutOF()
        {
            // Forces world 0 open on every call, whatever value was stored before.
            PlayerPrefs.SetInt("w0", 0);
            for (int i = 0; i < levelControl.Worlds.Length; i++)
            {
                bool locked;
                if (PlayerPrefs.HasKey("w" + i))
                {
                    // Only a stored 1 locks the world; any other value opens it.
                    locked = PlayerPrefs.GetInt("w" + i) == 1;
                }
                else
                {
                    // A missing key is seeded as locked, so only the worlds whose flag is set to
                    // another value open.
                    PlayerPrefs.SetInt("w" + i, 1);
                    locked = true;
                }
                // Button.colors returns a ColorBlock struct copy, so changes to it take effect
                // only after it is assigned back at the end of the loop.
                var colors = levelControl.Worlds[i].GetComponent<Button>().colors;
                if (locked)
                {
                    // Locked worlds show "0/25" whatever values holds, get a grey normal colour
                    // and show child 0. Child 1 must carry a Text.
                    levelControl.Worlds[i].transform.GetChild(1).GetComponent<Text>().text = "0/25";
                    colors.normalColor = new Color(0.3773585f, 0.3773585f, 0.3773585f, 1.0f);
                    levelControl.Worlds[i].transform.GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    // Open worlds show the open-level count of the list with the same index and
                    // hide child 0; for example, 7 open levels in w3 gives "7/25" on Worlds[3].
                    levelControl.Worlds[i].transform.GetChild(1).GetComponent<Text>().text = values[i]+"/25";
                    colors.normalColor = Color.white;
                    levelControl.Worlds[i].transform.GetChild(0).gameObject.SetActive(false);
                }
                // Writing the modified copy back is what applies the colour change.
                levelControl.Worlds[i].GetComponent<Button>().colors = colors;
            }
        }
        #endregion
    }
}
