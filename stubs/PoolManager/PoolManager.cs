// Stand-in for the PoolManager plug-in (PathologicalGames): named spawn pools that preload inactive instances and reuse despawned ones.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    // The pools by name; a pool whose object was destroyed (a scene load, Destroy) is no longer listed.
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        void Prune()
        {
            List<string> dead = new List<string>();
            foreach (KeyValuePair<string, SpawnPool> entry in pools)
            {
                if (entry.Value == null)
                    dead.Add(entry.Key);
            }
            foreach (string name in dead)
                pools.Remove(name);
        }

        public int Count
        {
            get { Prune(); return pools.Count; }
        }

        public bool ContainsKey(string poolName)
        {
            Prune();
            return pools.ContainsKey(poolName);
        }

        public SpawnPool this[string poolName]
        {
            get
            {
                Prune();
                SpawnPool pool;
                if (!pools.TryGetValue(poolName, out pool))
                    throw new KeyNotFoundException("A pool named \"" + poolName + "\" is not in PoolManager.Pools.");
                return pool;
            }
        }

        // Makes a GameObject named poolName + "Pool" carrying a new SpawnPool; an existing live pool of that name is returned instead.
        public SpawnPool Create(string poolName)
        {
            Prune();
            SpawnPool pool;
            if (pools.TryGetValue(poolName, out pool))
            {
                Debug.LogError("PoolManager: a pool named \"" + poolName + "\" already exists.");
                return pool;
            }
            GameObject go = new GameObject(poolName + "Pool");
            pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            pools[poolName] = pool;
            return pool;
        }
    }

    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;

        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }

        internal void Prune()
        {
            spawned.RemoveAll(t => t == null);
            despawned.RemoveAll(t => t == null);
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = string.Empty;

        readonly List<PrefabPool> prefabPools = new List<PrefabPool>();

        // The parent of the pool's instances.
        public Transform group
        {
            get { return transform; }
        }

        PrefabPool FindPrefabPool(Transform prefab)
        {
            foreach (PrefabPool prefabPool in prefabPools)
            {
                if (prefabPool.prefab == prefab)
                    return prefabPool;
            }
            return null;
        }

        Transform NewInstance(PrefabPool prefabPool, Vector3 pos, Quaternion rot)
        {
            GameObject go = Object.Instantiate(prefabPool.prefab.gameObject, pos, rot);
            go.transform.parent = group;
            return go.transform;
        }

        // Registers the prefab and preloads preloadAmount inactive instances under the group.
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (FindPrefabPool(prefabPool.prefab) != null)
            {
                Debug.LogWarning("SpawnPool " + poolName + ": prefab " + prefabPool.prefab.name + " already has a pool.");
                return;
            }
            prefabPools.Add(prefabPool);
            for (int i = 0; i < prefabPool.preloadAmount; i++)
            {
                Transform instance = NewInstance(prefabPool, prefabPool.prefab.position, prefabPool.prefab.rotation);
                instance.gameObject.SetActive(false);
                prefabPool.despawned.Add(instance);
            }
        }

        // Reuses a despawned instance of prefab (or makes one), places it, activates it and returns it.
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            PrefabPool prefabPool = FindPrefabPool(prefab);
            if (prefabPool == null)
            {
                prefabPool = new PrefabPool(prefab);
                prefabPool.preloadAmount = 0;
                CreatePrefabPool(prefabPool);
            }
            prefabPool.Prune();
            Transform instance;
            if (prefabPool.despawned.Count > 0)
            {
                instance = prefabPool.despawned[0];
                prefabPool.despawned.RemoveAt(0);
                instance.position = pos;
                instance.rotation = rot;
            }
            else
            {
                instance = NewInstance(prefabPool, pos, rot);
            }
            prefabPool.spawned.Add(instance);
            // PoolManager also sends an OnSpawned message to the instance; this stub sends none
            // and only places and activates it.
            instance.gameObject.SetActive(true);
            return instance;
        }

        // Deactivates a spawned instance and keeps it for reuse.
        public void Despawn(Transform instance)
        {
            foreach (PrefabPool prefabPool in prefabPools)
            {
                if (prefabPool.spawned.Remove(instance))
                {
                    // No OnDespawned message is sent here either, unlike PoolManager, so instances
                    // get no notice of being returned.
                    instance.gameObject.SetActive(false);
                    if (instance.parent != group)
                        instance.parent = group;
                    prefabPool.despawned.Add(instance);
                    return;
                }
            }
            Debug.LogWarning("SpawnPool " + poolName + ": " + (instance != null ? instance.name : "null") + " was not spawned by this pool.");
        }
    }
}
