/*
 * Holds one health value that other scripts read to decide results.
 */
using UnityEngine;
using DG.Tweening;

public class Health : MonoBehaviour
{ 
	public float health;
}
