/*
 * Reuses GameObjects through one queue per type key. Spawn takes an inactive object from the
 * type's queue or instantiates a new one, either from a template object or from a Resources path.
 * Despawn resets, deactivates and enqueues an object, and SpawnInList with DespawnList records
 * spawned objects in a caller list so they can be returned together. Type keys are created on the
 * first Spawn; Despawn with an unknown type does nothing and leaves the object active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoolManager : ElneRo.MonoBehaviourSingleton<PoolManager>
{
    /// <summary>
    /// Queued objects are inactive ones waiting for reuse; ClearAll drops the queues without
    /// destroying those objects.
    /// </summary>
    private Dictionary<string, Queue<GameObject>> m_PoolDict = new Dictionary<string, Queue<GameObject>>();

    public GameObject SpawnInList(string type, GameObject obj, List<GameObject> list)
    {
        GameObject go = Spawn(type, obj);
        list.Add(go);
        return go;
    }

    public GameObject SpawnInList(string type, string path, List<GameObject> list)
    {
        GameObject go = Spawn(type, path);
        list.Add(go);
        return go;
    }

    /// <summary>
    /// PoolManger에서 Spawn하여 리턴
    /// </summary>
    public GameObject Spawn(string type, GameObject obj)
    {
        GameObject go = null;
        if (m_PoolDict.ContainsKey(type) == false)
        {
            Queue<GameObject> queue = new Queue<GameObject>();
            m_PoolDict.Add(type, queue);
        }

        if (m_PoolDict[type].Count > 0)
        {
            go = m_PoolDict[type].Dequeue();
            // A queued object destroyed in the meantime compares equal to null in Unity, so a
            // fresh copy replaces it.
            if (go == null)
            {
                go = Instantiate(obj) as GameObject;
            }
            else
            {
                go.SetActive(true);
            }
        }
        else
        {
            go = Instantiate(obj) as GameObject;
        }
        if (go != null)
        {
            // Reused and new copies alike take the template's parent, local position, scale and
            // RectTransform size, which places them beside the template.
            go.transform.SetParent(obj.transform.parent);
            go.transform.localPosition = obj.transform.localPosition;
            go.transform.localScale = obj.transform.localScale;

            if (go.GetComponent<RectTransform>() == null)
                go.AddComponent<RectTransform>();
            go.GetComponent<RectTransform>().sizeDelta = obj.GetComponent<RectTransform>().sizeDelta;
        }
        return go;
    }

    /// <summary>
    /// PoolManager에서 Spawn하여 리턴
    /// </summary>
    public GameObject Spawn(string type, string path, Transform target = null)
    {
        GameObject go = null;
        if (m_PoolDict.ContainsKey(type) == false)
        {
            Queue<GameObject> queue = new Queue<GameObject>();
            m_PoolDict.Add(type, queue);
        }

        if (m_PoolDict[type].Count > 0)
        {
            go = m_PoolDict[type].Dequeue();
            if (go == null)
            {
                // The Resources path is loaded again on each miss; nothing caches the prefab.
                var prefab = Resources.Load(path) as GameObject;
                go = Instantiate(prefab);
            }
            else
            {
                go.SetActive(true);
            }
        }
        else
        {
            var prefab = Resources.Load(path) as GameObject;
            go = Instantiate(prefab);
        }
        // Without a target the object keeps the parent it already has: the one it had when
        // despawned for a reused object, the scene root for a new one.
        if (go != null && target != null)
        {
            go.transform.SetParent(target);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(1, 1, 1);
        }
        return go;
    }

    /// <summary>
    /// PoolManager로 Despawn하여 풀에 다시 담음
    /// </summary>
    public void Despawn(string type, GameObject obj, bool backToParent = true)
    {
        if (m_PoolDict.ContainsKey(type))
        {
            // Nothing checks for duplicates, so despawning the same object twice queues it twice.
            m_PoolDict[type].Enqueue(obj);

            // IReset 인터페이스가 붙어있을 때 Reset() 호출
            if (obj.GetComponent<ElneRo.IReset>() != null)
            {
                obj.GetComponent<ElneRo.IReset>().Reset();
            }
            obj.SetActive(false);
            if (backToParent == true)
            {
                // Reparenting under the pool takes the inactive object out of the hierarchy it was
                // used in.
                obj.transform.SetParent(transform);
            }
        }
    }

    /// <summary>
    /// PoolManager로 Despawn하여 풀에 다시 담음
    /// </summary>
    public void DespawnList(string type, List<GameObject> list)
    {
        foreach (GameObject go in list)
        {
            Despawn(type, go);
        }
        // Clearing after the loop lets the same list be used for the next round of spawns.
        list.Clear();
    }

    public void ClearAll()
    {
        m_PoolDict.Clear();
    }
}
