using System.Collections.Generic;
using UnityEngine;

namespace Com.NorvoNix
{
    /// <summary>
    /// Sits on the main camera. During play it follows the player's x between the level's two
    /// stops, and it puts the running level back to its start for a new try.
    /// </summary>
    public class CameraMove : MonoBehaviour
    {
        public int Gamelvl;
        public GameObject nextlvl;
        public GameObject playerg;
        public Transform playerT2;
        public Transform CamT2;
        public float S;
        public float S1;
        public bool GameS;
        public bool Dead;
        public List<GameObject> BlockColor = new List<GameObject>();
        public List<GameObject> BlockDisColor = new List<GameObject>();
        public List<GameObject> BlockMoveColor = new List<GameObject>();

        // Update is called once per frame
        void Update()
        {
            if (GameS && !Dead)
            {
                transform.position = new Vector3(Mathf.Clamp(playerg.transform.position.x, S, S1), transform.position.y, transform.position.z);
            }
        }

        /// <summary>
        /// Makes the level playable again: each counted pillar gets its first tag back, so it
        /// counts again. PlayerS is reached through playerg, as PlayerS.pc is not set before the
        /// player's first start.
        /// </summary>
        public void Rere()
        {
            foreach (GameObject block in BlockColor)
            {
                block.tag = "Block";
            }
            foreach (GameObject block in BlockDisColor)
            {
                block.tag = "Dis";
            }
            foreach (GameObject block in BlockMoveColor)
            {
                block.tag = "MoveB";
            }
            BlockColor.Clear();
            BlockDisColor.Clear();
            BlockMoveColor.Clear();
            CamT2.GetComponent<InsLvl>().BlockNow = 0;
            PlayerS player = playerg.GetComponent<PlayerS>();
            player.Endf = false;
            player.finish = false;
        }

        /// <summary>
        /// A new try at the running level: the player back on its spawn, the camera on the level.
        /// </summary>
        public void Restart()
        {
            Rere();
            Dead = false;
            playerg.transform.position = playerT2.position;
            transform.position = CamT2.position;
            PlayerS.pc.SetupGame("r");
        }
    }
}
