/*
 * Sets up the shared camera controller and the player for one level, then starts play after a
 * short delay. aStartt copies this level's stop positions, player and camera transforms,
 * next-level object and block count into the CameraMove on MCam, hides the menu canvas and
 * launches CameMove. CameMove keeps the player hidden for 0.2 seconds, then shows it, starts
 * PlayerS setup and sets the time limit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Com.NorvoNix
{
    public class InsLvl : MonoBehaviour
    {
        public GameObject Stop;
        public GameObject Stop1;
        public float S;
        public float S1;
        public int currLevel;
        public int levelInWorld;
        public int currStage;
        public bool StartLvl;
        public Button Button;
        public bool locked;
        public bool finish;
        public GameObject NextNow;
        public int LvlBlock;
        public int BlockNow;
        public GameObject CanUi;
        public Transform playerT;
        public GameObject MCam;
        public Transform CamT;

        // Start is called before the first frame update
        void Start()
        {

        }

        public void aStartt()
        {
            MCam.GetComponent<CameraMove>().Gamelvl = LvlBlock;
            // If no lives remain, they are refilled to 10, so a level never starts with zero
            // lives.
            if (MGameManager.singleton.Lives <= 0)
            {
                MGameManager.singleton.Lives = 10;
            }
            S = Stop.transform.position.x;
            S1 = Stop1.transform.position.x;
            StartLvl = true;
            MGameManager.singleton.Laloader();
            // The coroutine runs only up to its first wait here, so the CameraMove fields assigned
            // below are already set when it resumes and reads CamT2.
            StartCoroutine(CameMove());
            MCam.GetComponent<CameraMove>().nextlvl = NextNow;
            MCam.GetComponent<CameraMove>().playerT2 = playerT;
            MCam.GetComponent<CameraMove>().S = S;
            MCam.GetComponent<CameraMove>().S1 = S1;
            MCam.GetComponent<CameraMove>().CamT2 = CamT;
            CanUi.SetActive(false);
            // The camera and the player object are moved to this level's camera and player
            // transforms before the reset call.
            MCam.transform.position = CamT.position;
            MCam.GetComponent<CameraMove>().playerg.transform.position = playerT.position;
            MCam.GetComponent<CameraMove>().Rere();
            SoundMgr.instance.Play(1);
        }

        public IEnumerator CameMove()
        {
            MCam.GetComponent<CameraMove>().GameS = false;
            MCam.GetComponent<CameraMove>().Dead = false;
            MCam.GetComponent<CameraMove>().playerg.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);
            MCam.GetComponent<CameraMove>().GameS = true;
            MCam.GetComponent<CameraMove>().playerg.gameObject.SetActive(true);
            // Passing "s" picks the delayed GameStarter path in PlayerS.SetupGame. The tutorial
            // runs only for currLevel 0.
            PlayerS.pc.SetupGame("s");
            if (currLevel == 0)
            {
                PlayerS.pc.Tutorial();
            }
            // The time limit is levelInWorld plus 40 seconds, e.g. 45 for levelInWorld 5. It is
            // read from the InsLvl on CamT2, not from this component.
            PlayerS.pc.MaxTime = MCam.GetComponent<CameraMove>().CamT2.GetComponent<InsLvl>().levelInWorld + 40;
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
