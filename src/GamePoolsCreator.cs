/*
 * Creates a PoolManager spawn pool named m_PoolName at Start, parents its group under this object,
 * and registers one prefab pool per listed prefab, each preloading m_PreloadAmount instances.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class GamePoolsCreator : MonoBehaviour 
{
	public List <GameObject> m_GamePoolObjects;
	public string m_PoolName = "NewPool";
	public int m_PreloadAmount = 10;
	SpawnPool pool;
	// Use this for initialization
	void Start () 
	{ 	
		pool = PoolManager.Pools.Create(m_PoolName);
		pool.group.parent = transform;
		foreach (GameObject go in m_GamePoolObjects)
		{	
			PrefabPool prefPool = new PrefabPool(go.transform);
			prefPool.preloadAmount = m_PreloadAmount;
			pool.CreatePrefabPool(prefPool);
		}
	}
	
	void OnDestroy ()
	{
	}
}
