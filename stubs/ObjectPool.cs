// Stand-in for the object pool that adds Spawn and Recycle: a recycled object is kept for the prefab that
// it was made from and handed out again by the next Spawn of that prefab.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    private static readonly Dictionary<GameObject, List<GameObject>> pooled = new Dictionary<GameObject, List<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();

    public static GameObject Spawn(this GameObject prefab, Transform parent)
    {
        return prefab.Spawn(parent, new Vector3());
    }

    public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 localPosition)
    {
        List<GameObject> pool = Pool(prefab);
        GameObject spawned;
        if (pool.Count > 0)
        {
            spawned = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            spawned = Object.Instantiate(prefab);
            prefabs[spawned] = prefab;
        }
        spawned.transform.parent = parent;
        spawned.transform.localPosition = localPosition;
        spawned.SetActive(true);
        return spawned;
    }

    public static void Recycle(this Component component)
    {
        component.gameObject.Recycle();
    }

    public static void Recycle(this GameObject gameObject)
    {
        gameObject.SetActive(false);
        gameObject.transform.parent = null;
        GameObject prefab;
        if (prefabs.TryGetValue(gameObject, out prefab) && !Pool(prefab).Contains(gameObject)) Pool(prefab).Add(gameObject);
    }

    private static List<GameObject> Pool(GameObject prefab)
    {
        List<GameObject> pool;
        if (!pooled.TryGetValue(prefab, out pool)) pooled[prefab] = pool = new List<GameObject>();
        return pool;
    }
}
