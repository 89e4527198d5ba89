/*
 * Shows a world button as open or locked using the PlayerPrefs key named by world, and stores 1
 * (locked) if that key is missing. A value of 0 gives a white image, hides child 0 and clears
 * locker; any other value greys the image, shows child 0 and sets locker.
 */
using UnityEngine;

public class LevelInfo : MonoBehaviour
{

    public string world;
    public bool locker;
    public GameObject levels;


    // Start is called before the first frame update
    void Start()
    {
        int c;
        if (!PlayerPrefs.HasKey(world))
        {
            PlayerPrefs.SetInt(world, 1);
            c = 1;
        }
        else
        {
            c = PlayerPrefs.GetInt(world);
        }
        if (c == 0)
        {
            gameObject.GetComponent<UnityEngine.UI.Button>().image.color = Color.white;
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            locker = false;
        }
        else
        {
            gameObject.GetComponent<UnityEngine.UI.Button>().image.color = new Color(96f / 255f, 96f / 255f, 96f / 255f);
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
            locker = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
