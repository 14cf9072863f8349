/*
 * Stops an enemy entering this trigger, switches it to its idle animation and sets checkHelp,
 * which starts the level 0 tutorial steps.
 */
using UnityEngine;

public class HelpTriggerScript : MonoBehaviour
{
	public static HelpTriggerScript helpTriggerScript_ref;
	public bool checkHelp;
	// Use this for initialization
	void Start()
	{
		helpTriggerScript_ref = this;
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "enemy")
		{
			checkHelp = true;
			col.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
			col.gameObject.GetComponent<Animator>().Play("idle");
		}
	}
}
