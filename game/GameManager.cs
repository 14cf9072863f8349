/*
 * Sets up a level and decides its timed outcome. Start turns the scene's sound object on or off
 * from the music preference, publishes the static reference, and activates the one theme whose
 * level list holds the current levelNo. For levels other than 0, 1 and 2, Update counts down from
 * timeTarget[levelNo], showing mm:ss; at zero the level is won if the "goodman" target's Health is
 * above 0, and fails otherwise. It also fails once the tower health bar is empty. The kill counter
 * shown on screen is killedEnemies, which other scripts raise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
	public static GameManager gameManager_ref;
	public GameObject[] themes;
	public int[] timeTarget;
	public int[] first, second, third, coins;
	int j;
	float time;
	public Text timer, killed;
	public int killedEnemies;
	public GameObject target, towerHealth, dust, sound_obj;
	public AudioSource bomb, death, tower;
	// Use this for initialization
	void Start()
	{
		if (PlayerPrefs.GetInt("music") == 0)
		{
			sound_obj.GetComponent<AudioSource>().enabled = true;
		}
		else
		{
			sound_obj.GetComponent<AudioSource>().enabled = false;
		}
		gameManager_ref = this;
		dust.SetActive(false);
		target = GameObject.FindWithTag("goodman");

		// Levels 0 to 2 are the tutorials HelpScript ends, so they get no timer; timeTarget is
		// indexed by levelNo and must be longer than the highest timed level.
		if (PlayerPrefs.GetInt("levelNo")  != 0 && PlayerPrefs.GetInt("levelNo") != 1 && PlayerPrefs.GetInt("levelNo") != 2)
		{
			time = timeTarget[PlayerPrefs.GetInt("levelNo")];
		}

		themes[0].SetActive(false);
		themes[1].SetActive(false);
		themes[2].SetActive(false);

		// The lists are searched in order and j stops the later searches, so a level in more than
		// one list gets the first list's theme, and a level in none gets no theme.
		for (int i = 0; i < first.Length; i++)
		{
			if (PlayerPrefs.GetInt("levelNo") == first[i])
			{
				j = 1;
				themes[0].SetActive(true);
			}
		}
		if (j == 0)
		{
			for (int i = 0; i < second.Length; i++)
			{
				if (PlayerPrefs.GetInt("levelNo") == second[i])
				{
					j = 1;
					themes[1].SetActive(true);
				}
			}
		}
		if (j == 0)
		{
			for (int i = 0; i < third.Length; i++)
			{
				if (PlayerPrefs.GetInt("levelNo") == third[i])
				{
					j = 1;
					themes[2].SetActive(true);
				}
			}
		}
	}
	void Update()
	{
		killed.text = killedEnemies.ToString();

		if (PlayerPrefs.GetInt("levelNo") != 0 && PlayerPrefs.GetInt("levelNo") != 1 && PlayerPrefs.GetInt("levelNo") != 2)
		{
			time -= Time.deltaTime;

			// For time 125.4, minutes is 2.09 and seconds is 5.4, which floor to "02:05".
			float minutes = time / 60; //Divide the time by sixty to get the minutes.
			float seconds = time % 60;//Use the remainder for the seconds.

			string curTime = Mathf.Floor(minutes).ToString("00") + ":"
				+ Mathf.Floor(seconds).ToString("00");

			timer.text = curTime;

			// The win path loads the result scene at once; the fail paths use Invoke, and because
			// Update keeps running, another LevelFail is scheduled each frame until the first one
			// loads the scene.
			if (time <= 0)
			{
				time = 0;
				timer.text = "00:00";
				if (target.GetComponent<Health>().health > 0)
				{
					PlayerPrefs.SetInt("killedEnemies", killedEnemies);
					PlayerPrefs.SetInt("result", 1);
					SceneManager.LoadScene("ResultScene");
				}
				else
				{
					Invoke("LevelFail", 3.5f);
				}
			}
			if (towerHealth.GetComponent<Image>().fillAmount <= 0)
			{
				Invoke("LevelFail", 3.5f);
			}
		}
	}

	public void LevelFail()
	{
		PlayerPrefs.SetInt("result", 0);
		SceneManager.LoadScene("ResultScene");
	}

	public void LevelComplete()
	{
		
	}
}
