/*
 * Persistent game manager that shows the loading screen, loads the lives, ads and lives-mode
 * settings from PlayerPrefs, and routes menu buttons to GameGUI panels. Sound flips the shared
 * mute state along with both sound button sprites. EmAnimr restarts EmAnim, which freezes the
 * animators in every world and then turns the chosen world's animators back on one by one.
 */
using Com.NorvoNix;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace Com.NorvoNix
{	
	public class MGameManager : MonoBehaviour
	{
		#region Public Fields

		public static MGameManager singleton;
		public GameObject loading;
		public string RateURL;
		public GameObject lives;
		public bool showAds = true;
		public bool useLives = true;
		public int Lives;
		public bool sound;
		GameGUI gui;

		//async
		public AsyncOperation asyncLoad;
		#endregion

		#region Mono Behaviour
		/// <summary>
		/// The first instance persists across scenes; later copies destroy themselves before
		/// replacing singleton.
		/// </summary>
		void Awake()
		{

			if( singleton != null)
			{
				Destroy(gameObject);
				return;
			}
			DontDestroyOnLoad (this.gameObject);
			singleton = this;
		}
		void Start()
		{
			// Cached in Start, after every Awake in the scene has run, so GameGUI.singleton is
			// already set by then.
			gui = GameGUI.singleton;

			sound = true;
			StartCoroutine(Loader());
				// A missing key is stored as 1 while the field keeps its current value. A stored 1
				// sets the field to true and any other value sets it to false.
				if (!PlayerPrefs.HasKey("useLives")){
					PlayerPrefs.SetInt("useLives", 1);
				}
				else{
					if (PlayerPrefs.GetInt("useLives") == 1)
						useLives = true;
					else
						useLives = false;
				}

			if (!PlayerPrefs.HasKey("showAds"))
            {
				PlayerPrefs.SetInt("showAds", 1);
            }
			else
            {
				if (PlayerPrefs.GetInt("showAds") == 1)
					showAds = true;
				else
					showAds = false;

			}

			// On first run, 10 lives are stored and shown; the lives object needs a Text.
			if (PlayerPrefs.HasKey ("Lives")) {
				Lives = PlayerPrefs.GetInt ("Lives");
			}
			else{
				PlayerPrefs.SetInt("Lives", 10);
				Lives = 10;
			}
			lives.GetComponent<Text> ().text = Lives.ToString ();
		}
		public void Laloader()
        {
			StartCoroutine(Loader());
		}
		void Update()
		{
		}
		#endregion
		#region Public Methods

		//Method to handle Main menu buttons
		public void MainM(string act)
		{
			// Action strings other than these four fall through and do nothing.
			switch (act)
			{
				case "Settings":
					this.gui.settings.SetActive(true);
					break;
				case "Shop":
					this.gui.shop.SetActive(true);
					break;
				case "CloseSettings":
					this.gui.settings.SetActive(false);
					break;
				case "CloseShop":
					this.gui.shop.SetActive(false);
					break;
			}

		}
		//Method to open the level selection
		public void Play()
		{
			gui.levelSelection.SetActive(true);
		}
		//Load the loading screen bar
		public IEnumerator Loader()
		{
			loading.SetActive(true);
			yield return new WaitForSeconds(2f);
			loading.SetActive(false);
		}
		//Open the rate URL application
		public void Rate()
		{
			// An empty URL logs an error and returns without opening anything.
			if(RateURL == string.Empty){
				Debug.LogError("URL cannot be empty");
				return;
			}
			Application.OpenURL(RateURL);
		}
		//Method to handle the sound
		public void Sound()
		{
			// Flips the flag and keeps both sound buttons' sprites and SoundMgr in step with it.
			if (sound)
			{
				sound = false;
				gui.soundControl.GetComponent<Button>().image.sprite = gui.mute;
				gui.sc2.GetComponent<Button>().image.sprite = gui.mute;
				SoundMgr.instance.Mute(true);
			}
			else
			{
				sound = true;
				gui.soundControl.GetComponent<Button>().image.sprite = gui.unmute;
				gui.sc2.GetComponent<Button>().image.sprite = gui.unmute;
				SoundMgr.instance.Mute(false);

			}
		}

		private Coroutine _animStarter;
		public void EmAnimr(int world)
        {
			// Stopping the previous run keeps two staggered sequences from enabling animators at
			// the same time.
			if (_animStarter != null)
			{
				StopCoroutine(_animStarter);
				_animStarter = null;
			}

			_animStarter = StartCoroutine(EmAnim(world));
		}

		public IEnumerator EmAnim(int world)
        {
			// Disables animators in every world first. Waiting one frame lets that take effect
			// before the animators of that world are turned back on one at a time, 0.2 s apart.
			foreach (GameObject level in LevelControl.instance.inGameLevels)
			{
				foreach (Animator anim in level.GetComponentsInChildren<Animator>())
				{
					anim.enabled = false;
				}
			}
			yield return null;

			// The first animator turns on right after the frame wait and each later one 0.2 s
			// after the one before; with five animators, the last one turns on after 0.8 s.
			foreach (Animator anim in LevelControl.instance.inGameLevels[world].GetComponentsInChildren<Animator>())
            {
				anim.enabled = true;
				yield return new WaitForSeconds(0.2f);
            }
		}
		//Method to Close the game
		public void Exit()
		{
			Application.Quit();
		}

		#endregion
	}
}
