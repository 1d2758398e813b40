/*
 * Drives the title screen. It reads the stored best time in Awake, displays it once at Start, and
 * loads the Level1 scene when the new-game button handler is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleLogic : MonoBehaviour
{
    public GameObject timeText;
    public float hiscoreIngameTime;

    void Awake()
    {
        this.hiscoreIngameTime = PlayerPrefs.GetFloat("hiscoreIngameTime");
    }

    // Use this for initialization
    void Start ()
    {
        HandleHiscoreIngameTimeDisplay();
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void OnClickNewGame()
    {
        Application.LoadLevel("Level1");
    }

    void HandleHiscoreIngameTimeDisplay()
    {
        // For example, 3725 seconds displays as "Hiscore Time Attack: 1:02:05", and a missing key
        // shows 0:00:00.
        int hours = (int)(this.hiscoreIngameTime / 3600.0f);
        int minutes = (int)((this.hiscoreIngameTime / 60) % 60);
        int seconds = (int)(this.hiscoreIngameTime % 60);
        string timeString = string.Format("Hiscore Time Attack: {0}:{1:00}:{2:00}", hours, minutes, seconds);
        this.timeText.GetComponent<Text>().text = timeString;
    }
}
