/*
 * Keeps per-tag queues of pre-made, inactive bullet objects and hands them out in rotation instead
 * of creating new ones. Start fills one queue per configured Pool. spawnFromPool takes the front
 * object, activates and places it, then puts it back at the end. despawnAll deactivates every
 * object of a tag. One instance survives scene loads, and later copies destroy their own
 * GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BulletPool : MonoBehaviour
{
    public static BulletPool Instance;

    public GameObject criticalBullet;

    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    [SerializeField]
    public List<Pool> pools;
    /// <summary>
    /// Built in Start, so spawn calls need Start to have run first.
    /// </summary>
    public Dictionary<string, Queue<GameObject>> poolDict;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (Instance != this)
                Destroy(gameObject);
        }
    }

    void Start()
    {
        poolDict = new Dictionary<string, Queue<GameObject>>();

        foreach (Pool p in pools)
        {
            Queue<GameObject> queue = new Queue<GameObject>();
            for (int i = 0; i < p.size; i++)
            {
                GameObject obj = Instantiate(p.prefab);
                obj.transform.SetParent(transform);
                obj.SetActive(false);
                queue.Enqueue(obj);
            }

            poolDict.Add(p.tag, queue);
        }
    }

    public GameObject spawnFromPool(string tag, Vector2 position, Quaternion rotation)
    {
        // A tag missing from pools throws here. Because the object is re-queued at the back, the
        // pool cycles: with size 3, the fourth spawn reuses the first object even if it is still
        // active.
        GameObject obj = poolDict[tag].Dequeue();
        obj.SetActive(true);
        obj.transform.position = position;
        obj.transform.rotation = rotation;

        poolDict[tag].Enqueue(obj);

        return obj;
    }

    public GameObject spawnFromPool(string tag, Vector2 position, float velocity, Quaternion rotation)
    {
        GameObject obj = poolDict[tag].Dequeue();
        obj.SetActive(true);
        obj.transform.position = position;
        obj.transform.rotation = rotation;

        Rigidbody2D rBody = obj.GetComponent<Rigidbody2D>();
        // Velocity follows the object's up axis, which already reflects the rotation set above.
        rBody.velocity = rBody.transform.up * velocity;

        poolDict[tag].Enqueue(obj);

        return obj;
    }

    public void despawnAll(string tag)
    {
        foreach (GameObject obj in poolDict[tag])
        {
            obj.SetActive(false);
        }
    }

    public void updateToCrit()
    {
        // Dequeuing and enqueuing one object per pass keeps Count fixed, so each player bullet is
        // replaced by a critical one exactly once.
        for (int i = 0; i < poolDict["PlayerBullet"].Count; ++i)
        {
            Destroy(poolDict["PlayerBullet"].Dequeue());
            GameObject obj = Instantiate(criticalBullet);
            obj.transform.SetParent(transform);
            obj.SetActive(false);
            poolDict["PlayerBullet"].Enqueue(obj);
        }
    }
}
