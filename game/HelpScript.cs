/*
 * Runs the three tutorial levels chosen by levelNo. Start hides every help object; on levels 0 and
 * 1 it also disables all four carts, MakeBall and the pool. Level 0 waits for
 * HelpTriggerScript.checkHelp, then enables the carts one at a time with a pointing hand, moving
 * on when the current cart reaches its target or crashes, and completes after the fourth. Level 1
 * shows two texts for 5 s each, then enables all carts; it is won at 4 kills while the target
 * lives. Level 2 grants one charge of each power-up and walks freeze, fire and bomb in turn, using
 * k and EnemySpawnScript's flags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HelpScript : MonoBehaviour
{
	public static HelpScript helpScript_ref;

	public GameObject help, helpCanvas, hand1, hand2, hand3,hand4, enemySpawnScript_obj, pool,
		hint_text, towerHelp, BombHElpText;
	public GameObject chariot1, chariot2, chariot3, chariot4;

	public GameObject freezeHelp, fireHelp, BombHelp, showPowerup, fireText;

	public GameObject help2, firstText, secondText, help2Obj;

	/// <summary>
	/// i is the level 0 step (0 to 4) and k the level 2 step (0 to 3); each step moves only
	/// forward, so every step's actions run once even though the flags it checks stay set.
	/// </summary>
	public int i, k;
	int j;
	/// <summary>
	/// Set by EnemySpawnScript.Bomb and cleared by FireHelpTrue.
	/// </summary>
	public bool checkPowerUp;

	void Start()
	{
		helpScript_ref = this;

		hand1.SetActive(false);
		hand2.SetActive(false);
		hand3.SetActive(false);
		hand4.SetActive(false);

		help2Obj.SetActive(false);
		help.SetActive(false);
		help2.SetActive(false);

		helpCanvas.SetActive(false);
		hint_text.SetActive(false);

		towerHelp.SetActive(false);
		BombHElpText.SetActive(false);

		freezeHelp.SetActive(false);
		fireHelp.SetActive(false);
		BombHelp.SetActive(false);

		showPowerup.SetActive(false);

		fireText.SetActive(false);

		if (PlayerPrefs.GetInt("levelNo") == 0 || PlayerPrefs.GetInt("levelNo") == 1)
		{
			
			chariot1.GetComponent<TrainMovement>().enabled = false;
			chariot2.GetComponent<TrainMovement>().enabled = false;
			chariot3.GetComponent<TrainMovement>().enabled = false;
			chariot4.GetComponent<TrainMovement>().enabled = false;
			enemySpawnScript_obj.GetComponent<MakeBall>().enabled = false;
			pool.SetActive(false);

			if (PlayerPrefs.GetInt("levelNo") == 0)
			{
				help.SetActive(true);
				helpCanvas.SetActive(true);
				hint_text.SetActive(true);
				Invoke("HintTextFalse", 4f);
			}
			else if(PlayerPrefs.GetInt("levelNo") == 1)
			{
				help2.SetActive(true);
				firstText.SetActive(true);
				secondText.SetActive(false);
				Invoke("SecondHelpShow", 5f);
			}
		}
		else
		{
			help.SetActive(false);
			helpCanvas.SetActive(false);
			hint_text.SetActive(false);
			enemySpawnScript_obj.GetComponent<MakeBall>().enabled = true;
			pool.SetActive(true);
		}

		if (PlayerPrefs.GetInt("levelNo") == 2)
		{
			// Every start of level 2 overwrites the stored counts with exactly one charge of each.
			PlayerPrefs.SetInt("bomb", 1);
			PlayerPrefs.SetInt("freeze", 1);
			PlayerPrefs.SetInt("fire", 1);
			showPowerup.SetActive(true);
			freezeHelp.SetActive(true);
			freezeHelp.transform.parent.parent.GetComponent<Animator>().SetBool("scale", true);
		}
	}

	void Update()
	{

		if (PlayerPrefs.GetInt("levelNo") == 0)
		{
			if (HelpTriggerScript.helpTriggerScript_ref.checkHelp)
			{
				if (i == 0)
				{
					i = 1;
					chariot1.GetComponent<TrainMovement>().enabled = true;
					hand1.SetActive(true);
					hand2.SetActive(false);
					hand3.SetActive(false);
					hand4.SetActive(false);
				}
				// Only the first launched cart in the order 1 to 4 has its hand hidden in a given
				// frame; since the steps enable one cart at a time, that is normally the current
				// one.
				if (chariot1.GetComponent<TrainMovement>().checkTrainPos)
				{
					hand1.SetActive(false);
				}
				else if (chariot2.GetComponent<TrainMovement>().checkTrainPos)
				{
					hand2.SetActive(false);
				}
				else if (chariot3.GetComponent<TrainMovement>().checkTrainPos)
				{
					hand3.SetActive(false);
				}
				else if (chariot4.GetComponent<TrainMovement>().checkTrainPos)
				{
					hand4.SetActive(false);
				}
				if (chariot1.GetComponent<TrainMovement>().checkTargetReached || chariot1.GetComponent<TrainMovement>().checkCrash)
				{
					if (i == 1)
					{
						i = 2;
						chariot2.GetComponent<TrainMovement>().enabled = true;
						hand1.SetActive(false);
						hand2.SetActive(true);
						hand3.SetActive(false);
						hand4.SetActive(false);
					}
				}
				if (chariot2.GetComponent<TrainMovement>().checkTargetReached || chariot2.GetComponent<TrainMovement>().checkCrash)
				{
					if (i == 2)
					{
						i = 3;
						chariot3.GetComponent<TrainMovement>().enabled = true;
						hand1.SetActive(false);
						hand2.SetActive(false);
						hand3.SetActive(true);
						hand4.SetActive(false);
					}
				}
				if (chariot3.GetComponent<TrainMovement>().checkCrash || chariot3.GetComponent<TrainMovement>().checkTargetReached)
				{
					if (i == 3)
					{
						i = 4;
						chariot4.GetComponent<TrainMovement>().enabled = true;
						hand1.SetActive(false);
						hand2.SetActive(false);
						hand3.SetActive(false);
						hand4.SetActive(true);
					}
				}
				if (chariot4.GetComponent<TrainMovement>().checkTargetReached || chariot4.GetComponent<TrainMovement>().checkCrash)
				{
					if (i == 4)
					{
						hand1.SetActive(false);
						hand2.SetActive(false);
						hand3.SetActive(false);
						hand4.SetActive(false);
						// i stays 4, so this is scheduled again every frame until the first call
						// loads the result scene.
						Invoke("LevelComplete", 0.01f);
					}
				}
			}
		}
		else if (PlayerPrefs.GetInt("levelNo") == 1)
		{
			// Four kills with the target alive win after 1 s; the target dying before that fails
			// after 4 s.
			if (GameManager.gameManager_ref.killedEnemies >= 4)
			{
				if (GameManager.gameManager_ref.target.GetComponent<Health>().health > 0)
				{
					Invoke("LevelComplete", 1f);
				}
				
			}
			else
			{
				if (GameManager.gameManager_ref.target.GetComponent<Health>().health <= 0)
				{
					Invoke("LevelFail", 4f);
				}
			}
		}
		else if (PlayerPrefs.GetInt("levelNo") == 2)
		{
			// This branch comes first, so while the freeze lasts the bomb and fire branches below
			// are skipped.
			if (EnemySpawnScript.enemySpawnScriptRef.checkSlow)
			{
				if (k == 0)
				{
					k = 1;
					freezeHelp.SetActive(false);
					freezeHelp.transform.parent.parent.GetComponent<Animator>().SetBool("reset", true);
					Invoke("FireHelpTrue", 6f);
				}
			}
			else if (checkPowerUp == true)
			{
				// The bomb step counts only after the fire step has set k to 2; the result depends
				// on whether the enemies' target is alive at that moment.
				if (k == 2)
				{
					k = 3;
                    freezeHelp.SetActive(false);
                    BombHElpText.SetActive(false);
                    BombHelp.transform.parent.parent.GetComponent<Animator>().SetBool("reset", true);
                    if (EnemyMovementScript.enemyMove_ref.target.GetComponent<Health>().health > 0)
                    {
                        Invoke("LevelComplete", 4f);
                    }
                    else
                    {
                        Invoke("LevelFail", 4f);
                    }
                    
				}
			}
			else if (EnemySpawnScript.enemySpawnScriptRef.fireTrue == true)
			{
				if (k == 1)
				{
					k = 2;
					freezeHelp.SetActive(false);
					BombHelp.SetActive(false);
					fireHelp.SetActive(false);
					fireHelp.transform.parent.parent.GetComponent<Animator>().SetBool("reset", true);

					fireText.SetActive(true);
				}
				// checkTut is set once a road tap actually lights a fire, which then schedules the
				// bomb hint 5 s later.
				if (EnemySpawnScript.enemySpawnScriptRef.checkTut == true)
				{
					if (j == 0)
					{
						j = 1;
						fireText.SetActive(false);
						Invoke("BombHelpTrue", 5f);
					}
				}
			}

			// Runs apart from the step chain, so the target dying at any step fails the level
			// after 4 s.
			if (EnemyMovementScript.enemyMove_ref.target != null)
			{
				if (EnemyMovementScript.enemyMove_ref.target.GetComponent<Health>().health <= 0)
				{
					Invoke("LevelFail", 4f);
				}
			}
		}
	}

	void LevelComplete()
	{
		// Stored for ResultScene together with the result flag.
		PlayerPrefs.SetInt("killedEnemies", GameManager.gameManager_ref.killedEnemies);
		PlayerPrefs.SetInt("result", 1);
		SceneManager.LoadScene("ResultScene");
	}

	void LevelFail()
	{
		PlayerPrefs.SetInt("result", 0);
		SceneManager.LoadScene("ResultScene");
	}

	void HintTextFalse()
	{
		hint_text.SetActive(false);
	}

	void BombHelpTrue()
	{
		BombHelp.SetActive(true);
		// Clearing checkSlow stops the first branch in Update from hiding the branches after it.
		EnemySpawnScript.enemySpawnScriptRef.checkSlow = false;
		BombHelp.transform.parent.parent.GetComponent<Animator>().SetBool("scale", true);
	}
	void FireHelpTrue()
	{
		fireHelp.SetActive(true);
		// A bomb used before this step would leave checkPowerUp set, and since that branch comes
		// before the fire branch, the fire step could not run; clearing it here lets it run.
		checkPowerUp = false;
		fireHelp.transform.parent.parent.GetComponent<Animator>().SetBool("scale", true);
	}

	/// <summary>
	/// Called by SlowMotionTrue on level 2, when the freeze is spent.
	/// </summary>
	public void ShowPowerUp()
	{
		showPowerup.SetActive(false);
		freezeHelp.SetActive(true);
		freezeHelp.transform.parent.parent.GetComponent<Animator>().SetBool("scale", true);
		BombHElpText.SetActive(true);
		
	}

	void SecondHelpShow()
	{
		firstText.SetActive(false);
		secondText.SetActive(true);
		Invoke("SecondHelpHide", 5f);
	}
	void SecondHelpHide()
	{
		secondText.SetActive(false);
		help2.SetActive(false);
		chariot1.GetComponent<TrainMovement>().enabled = true;
		chariot2.GetComponent<TrainMovement>().enabled = true;
		chariot3.GetComponent<TrainMovement>().enabled = true;
		chariot4.GetComponent<TrainMovement>().enabled = true;
		// Runs 10 s after Start, 5 s per text, and only then are the carts usable.
		help2Obj.SetActive(true);
	}
}
