// Stand-in for Lean Pool: a pool per prefab that spawns copies (positions local to the parent), keeps despawned ones for reuse, and sends OnSpawn/OnDespawn.
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
    public class LeanPool : MonoBehaviour
    {
        public GameObject Prefab;

        readonly List<GameObject> spawned = new List<GameObject>();
        readonly List<GameObject> despawned = new List<GameObject>();
        readonly List<KeyValuePair<GameObject, float>> delayed = new List<KeyValuePair<GameObject, float>>();

        static readonly List<LeanPool> pools = new List<LeanPool>();
        static readonly Dictionary<GameObject, LeanPool> links = new Dictionary<GameObject, LeanPool>();

        public static GameObject Spawn(GameObject prefab) { return Spawn(prefab, Vector3.zero, Quaternion.identity, null); }
        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (prefab == null) { Debug.LogError("Attempting to spawn a null prefab"); return null; }
            pools.RemoveAll(p => p == null);
            var pool = pools.Find(p => p.Prefab == prefab);
            if (pool == null)
            {
                pool = new GameObject(prefab.name + " Pool").AddComponent<LeanPool>();
                pool.Prefab = prefab;
            }
            return pool.FastSpawn(position, rotation, parent);
        }

        public static void Despawn(GameObject clone, float delay = 0f)
        {
            if (clone == null) return;
            LeanPool pool;
            if (links.TryGetValue(clone, out pool) && pool != null) { pool.FastDespawn(clone, delay); return; }
            links.Remove(clone);
            foreach (var p in pools) if (p != null && p.despawned.Contains(clone)) return;
            Debug.LogWarning("Attempting to despawn " + clone.name + ", but failed to find pool for it! Instead it will be destroyed.");
            Destroy(clone, delay);
        }

        public GameObject FastSpawn(Vector3 position, Quaternion rotation, Transform parent = null)
        {
            if (Prefab == null) { Debug.LogError("Attempting to spawn from " + name + " without a prefab"); return null; }
            if (!pools.Contains(this)) pools.Add(this);
            GameObject clone = null;
            while (clone == null && despawned.Count > 0)
            {
                clone = despawned[despawned.Count - 1];
                despawned.RemoveAt(despawned.Count - 1);
            }
            if (clone == null)
            {
                clone = Instantiate(Prefab);
                clone.name = Prefab.name;
            }
            var t = clone.transform;
            t.localPosition = position;
            t.localRotation = rotation;
            t.SetParent(parent, false);
            spawned.Add(clone);
            links[clone] = this;
            clone.SetActive(true);
            clone.SendMessage("OnSpawn", null, SendMessageOptions.DontRequireReceiver);
            return clone;
        }

        public void FastDespawn(GameObject clone, float delay = 0f)
        {
            if (clone == null) return;
            if (delay > 0f) { delayed.Add(new KeyValuePair<GameObject, float>(clone, delay)); return; }
            delayed.RemoveAll(d => d.Key == clone);
            if (!spawned.Remove(clone))
            {
                if (!despawned.Contains(clone)) Debug.LogWarning("Attempting to despawn " + clone.name + ", but failed to find it in " + name);
                return;
            }
            links.Remove(clone);
            clone.SendMessage("OnDespawn", null, SendMessageOptions.DontRequireReceiver);
            clone.SetActive(false);
            clone.transform.SetParent(transform, false);
            despawned.Add(clone);
        }

        void Update()
        {
            for (int i = delayed.Count - 1; i >= 0; i--)
            {
                if (i >= delayed.Count) continue;
                var d = delayed[i];
                float left = d.Value - Time.deltaTime;
                if (left > 0f) { delayed[i] = new KeyValuePair<GameObject, float>(d.Key, left); continue; }
                delayed.RemoveAt(i);
                FastDespawn(d.Key);
            }
        }
    }
}
