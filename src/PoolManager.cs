/*
 * Keeps named pools of pre-made, inactive objects and hands them out by activating them instead of
 * creating new ones. Awake builds every pool once. Spawn finds a pool by name and takes its first
 * inactive object, and Despawn deactivates it so GetNextObject can return it again. Boost pieces
 * also get a random knight color and are tracked in activeList while they are out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour {

	public List<Transform> activeList;

    public List<ObjectPool> pools;

	public static PoolManager Instance;

	void Awake()
	{		
		// A second manager destroys its whole object and returns before building pools, so the
		// pools are built once.
		if(Instance == null)
		{
            Instance = this;
		}
		else
		{
            Destroy(this.gameObject);
            return;
		}

		for(int i = 0; i < pools.Count; i++)
		{
			pools[i].InitializePool();
		}

	}

	/// <summary>
	/// Returns null when no pool has this name or every object in it is active; a pool never grows
	/// past maximumInstances.
	/// </summary>
	public GameObject Spawn(string poolName)
	{
		ObjectPool pool = GetObjectPool(poolName);
		if(pool == null)
		{
			return null;
		}
		
		GameObject obj = pool.GetNextObject();
		
		if( obj == null )
		{
			return null;
		}
		
		obj.SetActive(true);
        // activeList holds the boost pieces currently out, and Despawn removes them again.
        if (poolName == "BoostPiece")
        {
            activeList.Add(obj.transform);
            obj.GetComponent<SpriteRenderer>().color = GameManager.Instance.getRandomKnightColor();
        }

        return obj;
	}
	
	public GameObject Spawn(string poolName, Vector3 position, Quaternion rotation)
	{
        GameObject obj = Spawn(poolName);
		if(obj != null)
		{
			obj.transform.position = position;
			obj.transform.rotation = rotation;

			return obj;
		}
		return null;
	}

	
	public GameObject Spawn(string poolName, Vector3 minVector, Vector3 maxVector, Quaternion rotation)
	{
		
		// Each axis is drawn on its own between the two corners, so the point lands inside the box
		// they span.
		float randomX = Random.Range(minVector.x, maxVector.x);
		float randomY = Random.Range(minVector.y, maxVector.y);
		float randomZ = Random.Range(minVector.z, maxVector.z);
		
		Vector3 spawnPosition = new Vector3(randomX, randomY, randomZ);
        if (poolName == "BoostPiece")
        {
            return Spawn(poolName, spawnPosition, rotation);
        }
        else
        {
            return Spawn(poolName, spawnPosition, rotation);
        }
	}

	public void Despawn(GameObject obj)
	{
        // Objects with any other tag are left as they are.
        if(obj.tag == "BoostPiece" || obj.tag == "NaturelPiece")
        {
            activeList.Remove(obj.transform);
            obj.SetActive(false);
        }
        else if (obj.tag == "Knight")
        {
            // Turning a knight off and on reruns its OnDisable and OnEnable in place instead of
            // returning it to a pool.
            obj.SetActive(false);
            obj.SetActive(true);
        }
		
	}
	
	public void Despawn( GameObject obj , float delay )
	{
        StartCoroutine(DespawnAfterDelay(obj, delay));
	}

	private IEnumerator DespawnAfterDelay( GameObject obj , float delay )
	{
		yield return new WaitForSeconds(delay);
		// The object may have been destroyed during the wait, and Unity's null check catches that.
		if(obj != null)
			Despawn(obj);
	}
	
	private ObjectPool GetObjectPool(string poolName)
	{
		for(int i = 0; i < pools.Count; i++)
		{
			if(pools[i].PoolName.Equals(poolName))
			{
				return pools[i];
			}
		}
		
		return null;
		
	}

	[System.Serializable]
	public class ObjectPool
	{
		public GameObject prefab;
		public int maximumInstances;
		public string poolName;

		private List<GameObject> objectList;

		public int MaximumInstances{get{return maximumInstances;}}
		public string PoolName{get{return poolName;}set{poolName = value;}}
		
		public void InitializePool()
		{
			objectList = new List<GameObject>();
			GameObject obj;
			
			// Instances are grouped under a new empty object named after the pool in brackets.
			GameObject parent = new GameObject("["+poolName+"]");
			
			for(int i = 0; i < maximumInstances; i++)
			{
				obj = Instantiate(prefab);
				obj.SetActive(false);
				obj.transform.parent = parent.transform;
                
				objectList.Add(obj);
			}
		}
		
		public GameObject GetNextObject()
		{
			
			for(int i = 0; i < objectList.Count; i++)
			{
				// An inactive object counts as free; the scan is linear and returns the first free
				// one in list order.
				if(!objectList[i].activeInHierarchy)
				{
					return objectList[i];
				}
			}
			
			return null;
		}
        
	}
	
}
