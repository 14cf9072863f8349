/*
 * Each time the object is enabled, a coroutine waits lifeTime seconds, then deactivates the
 * object.
 */
using System.Collections;
using UnityEngine;

public class DisableAfterTime : MonoBehaviour
{
    public float lifeTime = 4f;

    private void OnEnable()
    {
        StartCoroutine(Disabler());
    }

    private IEnumerator Disabler()
    {
        yield return new WaitForSeconds(lifeTime);
        gameObject.SetActive(false);
    }

}
