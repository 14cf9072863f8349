using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of each ball type under this object and hands them to MakeBall.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler SharedInstance;
    public GameObject[] balls;
    public int amountToPool;
    private List<GameObject>[] pooledObjects;

    void Awake()
    {
        SharedInstance = this;
    }

    void Start()
    {
        pooledObjects = new List<GameObject>[balls.Length];
        for (int index = 0; index < balls.Length; index++)
        {
            pooledObjects[index] = new List<GameObject>();
            for (int n = 0; n < amountToPool; n++)
            {
                AddPooledObject(index);
            }
        }
    }

    /// <summary>
    /// An inactive copy of ball type index; when every copy is out, one more is made.
    /// </summary>
    public GameObject GetPooledObject(int index)
    {
        GameObject obj = pooledObjects[index].Find(o => !o.activeSelf);
        return obj != null ? obj : AddPooledObject(index);
    }

    private GameObject AddPooledObject(int index)
    {
        GameObject obj = Instantiate(balls[index], transform);
        obj.SetActive(false);
        pooledObjects[index].Add(obj);
        return obj;
    }
}
