using UnityEngine;

/// <summary>
/// A cart on its road. While it is out (checkTrainPos) it runs toward the end of its road; the run
/// ends there (checkTargetReached) or in a crash with another cart that is out (checkCrash), and
/// either way the cart is back at its start.
/// </summary>
public class TrainMovement : MonoBehaviour
{
	public bool checkTrainPos, checkTargetReached, checkCrash;
	public Transform target;
	public float speed = 10f;
	Vector3 startPos;

	void Start()
	{
		startPos = transform.position;
	}

	void Update()
	{
		if (checkTrainPos)
		{
			// A new run clears the last crash.
			checkCrash = false;
			transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
			if (transform.position == target.position)
			{
				checkTargetReached = true;
				EndRun();
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		TrainMovement train = other.GetComponent<TrainMovement>();
		if (train != null && checkTrainPos && train.checkTrainPos)
		{
			train.Crash();
			Crash();
		}
	}

	void Crash()
	{
		checkCrash = true;
		EndRun();
	}

	void EndRun()
	{
		checkTrainPos = false;
		transform.position = startPos;
	}
}
