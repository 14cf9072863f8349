using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// An enemy walks to the target. A cart that is out kills it; one that reaches the target takes
/// its damage from the target's health and the tower bar. It walks at half speed while the freeze
/// (EnemySpawnScript.checkSlow) is on.
/// </summary>
public class EnemyMovementScript : MonoBehaviour
{
	public static EnemyMovementScript enemyMove_ref;
	public GameObject target;
	public float speed, damage;
	NavMeshAgent agent;

	void Awake()
	{
		enemyMove_ref = this;
		target = GameObject.FindWithTag("goodman");
		agent = GetComponent<NavMeshAgent>();
	}

	void OnEnable()
	{
		agent.isStopped = false;
		agent.SetDestination(target.transform.position);
	}

	void Update()
	{
		agent.speed = EnemySpawnScript.enemySpawnScriptRef.checkSlow ? speed / 2 : speed;
	}

	void OnTriggerEnter(Collider other)
	{
		TrainMovement train = other.GetComponent<TrainMovement>();
		if (train != null && train.checkTrainPos)
		{
			Kill();
		}
		else if (other.gameObject == target)
		{
			// The bar loses the same share of what is left as the health does, so it is empty
			// exactly when the health is gone.
			Health health = target.GetComponent<Health>();
			Image bar = GameManager.gameManager_ref.towerHealth.GetComponent<Image>();
			if (health.health > 0)
			{
				bar.fillAmount -= bar.fillAmount * damage / health.health;
				health.health -= damage;
			}
			GameManager.gameManager_ref.tower.Play();
			gameObject.SetActive(false);
		}
	}

	public void Kill()
	{
		GameManager.gameManager_ref.killedEnemies++;
		GameManager.gameManager_ref.death.Play();
		gameObject.SetActive(false);
	}
}
