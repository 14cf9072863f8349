using UnityEngine;

public class FireScript : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	/// <summary>
	/// Runs only when this object has a collider; all it does is log.
	/// </summary>
	public void OnMouseDown()
	{
		Debug.Log("test.......");
	}

}
