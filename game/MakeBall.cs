/*
 * Spawns pooled balls at random spawn points on a repeating timer that speeds up with the saved
 * level number. Start sets the interval and gets the shared pool, then EnemySpawn runs once and
 * reschedules itself with Invoke.
 */
using UnityEngine;

public class MakeBall : MonoBehaviour
{
    [Header("The ball was already present in the object pooler")]
    private int ballIndex;
    private int differentIndex;

    private ObjectPooler OP;
    public GameObject[] spawnPos;
    /// <summary>
    /// Index of the last used spawn point; it starts at 0, so a first draw of 0 spawns nothing.
    /// </summary>
    private int previousNum;
    private int i;

    private float spawnTime;



    void Start()
    {
        // Levels up to 4 spawn every 1.7 seconds, and later bands shorten this to 0.8 seconds by
        // level 49.
        if(PlayerPrefs.GetInt("levelNo") <= 4)
        {
            spawnTime = 1.7f;
        }
        else if(PlayerPrefs.GetInt("levelNo")>4 && PlayerPrefs.GetInt("levelNo") <= 9)
        {
            spawnTime = 1.4f;
        }
        else if (PlayerPrefs.GetInt("levelNo") > 4 && PlayerPrefs.GetInt("levelNo") <= 9)
        {
            spawnTime = 1.4f;
        }
        else if (PlayerPrefs.GetInt("levelNo") > 9 && PlayerPrefs.GetInt("levelNo") <= 24)
        {
            spawnTime = 1.2f;
        }
        else if (PlayerPrefs.GetInt("levelNo") > 24 && PlayerPrefs.GetInt("levelNo") <= 34)
        {
            spawnTime = 1.0f;
        }
        else if (PlayerPrefs.GetInt("levelNo") > 34 && PlayerPrefs.GetInt("levelNo") <= 49)
        {
            spawnTime = 0.8f;
        }


        OP = ObjectPooler.SharedInstance;
        EnemySpawn();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void EnemySpawn()
    {
        if (PlayerPrefs.GetInt("levelNo") == 2)
        {
            // Integer Random.Range excludes its maximum, so level 2 draws pool indices 0 to 2, and
            // the default branch draws 0 to 5.
            ballIndex = Random.Range(0, 3);
        }
        else if (PlayerPrefs.GetInt("levelNo") == 3)
        {
            ballIndex = Random.Range(0, 4);
        }
        else if (PlayerPrefs.GetInt("levelNo") == 4)
        {
            ballIndex = Random.Range(0, 5);
        }
        else
        {
            ballIndex = Random.Range(0, 6);
        }

        Random.InitState((int)System.DateTime.Now.Ticks);
        i = Random.Range(0, spawnPos.Length);
        // A repeated point skips this spawn instead of redrawing, but the next call is still
        // scheduled.
        if (i != previousNum)
        {
            GameObject obj = OP.GetPooledObject(ballIndex);
            obj.transform.rotation = spawnPos[i].transform.rotation;
            obj.transform.position = spawnPos[i].transform.position;
            obj.SetActive(true);

            previousNum = i;
        }
        Invoke("EnemySpawn", spawnTime);
    }
}
