/*
 * Pool that builds count copies of the prefab under this object in Start and hands them out in
 * turn.
 */
using Beldera.Common;
using System;
using UnityEngine;

public abstract class InstanceManager<T> : Singleton<InstanceManager<T>>
{
    public int count;
    public GameObject prefab;
    public bool disableAfterInit;

    /// <summary>
    /// Starts at -1, so the first request returns index 0.
    /// </summary>
    private int iterator = -1;

    private GameObject[] instances;
    private T[] componentInstances;
    



    protected InstanceManager()
    {
    }

    public void Start()
    {
        instances = new GameObject[count];
        componentInstances = new T[count];
        for (int i = 0; i < count; i++)
        {
            instances[i] = UnityEngine.Object.Instantiate(prefab, transform);
            // Names take the form "i0-Prefab", "i1-Prefab", and so on.
            instances[i].name = "i" + i + "-" + prefab.name;
            componentInstances[i] = instances[i].GetComponent<T>();
            if (disableAfterInit)
                instances[i].SetActive(false);
        }
    }

    /// <summary>
    /// getAsObject and get advance the same iterator, so calling both moves two steps.
    /// </summary>
    public virtual GameObject getAsObject()
    {
        iterator++;
        // With count 3, the calls return 0, 1, 2, 0, and so on.
        if (iterator == count)
        {
            iterator = 0;
        }
        return instances[iterator];
    }

    public virtual T get()
    {
        iterator++;
        if (iterator == count)
        {
            iterator = 0;
        }
        return componentInstances[iterator];
    }
}
