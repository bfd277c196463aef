/*
 * Streams track segments along z, keeping three consecutive segments loaded, each placed at its
 * index times length. After a short random delay, one randomly chosen segment is prebuilt into a
 * cache for the next load to reuse. Indices from 0 up to leadSceneCount are altered into lead
 * scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneManager : MonoBehaviour
{
    private static SceneManager instance;

    public static SceneManager Instance
    {
        get
        {
            if (instance != null)
                return instance;

            // The first access instantiates the SceneManager prefab from Resources.
            SceneManager prefab = (SceneManager)Resources.Load("SceneManager", typeof(SceneManager));
            instance = (SceneManager)Instantiate(prefab);

            return instance;
        }
    }

	Queue<GameObject> scenes = new Queue<GameObject>();
    Queue<GameObject> cache = new Queue<GameObject>();
    public WaterBottle waterBottlePrefab;

    int next; 

    public float length = 100;
    public int leadSceneCount = 2;

    public void Init()
    {
        scenes.Enqueue(Load(-1));
        scenes.Enqueue(Load(0));
        scenes.Enqueue(Load(1));

        next = 2;

        StartCoroutine (CacheNext());
    }
	
	public void InitAround(float distance)
	{
		// Resumes around a distance: with length 100, a distance of 250 gives segment 2, so
		// segments 1–3 load and next becomes 4.
		int seg = Mathf.FloorToInt (distance / length);

		scenes.Enqueue (Load (seg - 1));
		scenes.Enqueue (Load (seg));
		scenes.Enqueue (Load (seg + 1));

		next = seg + 2;

		StartCoroutine (CacheNext());
	}

    IEnumerator CacheNext()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));
        cache.Enqueue(Create());
    }

    GameObject Create()
    {
        int index = UnityEngine.Random.Range(0, SceneFactory.Length);
        return SceneFactory.Create(index, Vector3.zero, Quaternion.identity);
    }

	GameObject AlterToLeadScene(GameObject scene)
	{
		(new LeadSceneEditor()).Alter (scene);

		return scene;
	}

	public void Release(){
		scenes.Clear ();
	}

    public void LoadNext()
    {
        // Enqueuing before dequeuing keeps three segments. After Init, the first call loads index
        // 2 at z 200, destroys segment -1 and, since 2 is even, places a water bottle at z 200.
        int idx = next++;
		scenes.Enqueue(Load(idx));
		Destroy(scenes.Dequeue());

        StartCoroutine(CacheNext());

        if (idx % 2 == 0)
        {
            CreateWaterBottle(idx);
        }
    }

    GameObject Load(int idx)
    {
        GameObject scene;

        // Falls back to building the segment immediately when the cache is empty.
        if (cache.Count > 0)
        {
            scene = cache.Dequeue();
        }
        else
        {
            scene = Create();
        }

        scene.transform.position = new Vector3(0, 0, idx * length);
		scene.SetActive (true);

		if(idx >= 0 && idx < leadSceneCount)
		{
			return AlterToLeadScene(scene);
		}
    
		return scene;
	}

	void CreateWaterBottle(int idx)
	{
		WaterBottle bottle = Utility.Instantiate<WaterBottle>(waterBottlePrefab);

		Vector3 pos = bottle.transform.position;
		// Keeps the prefab's x and y and moves the bottle to the segment's starting z.
		pos.z = idx * length;
		bottle.transform.position = pos;
	}
}
