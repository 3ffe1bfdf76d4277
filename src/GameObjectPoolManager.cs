/*
 * Reuses instances of one prefab under a parent transform. Each returned object records when it
 * was deactivated, and getObj hands back an inactive one only after minDelayTimeBeforeReuse
 * seconds; otherwise it instantiates a new one. setup must be called first, since create relies on
 * prefab and parent.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GameObjectPoolManager : MonoBehaviour
{
    GameObject prefab;
    Transform parent;

    /// <summary>
    /// An object taken by getObj is removed from this map, and returnObj adds it back with the
    /// current time.
    /// </summary>
    Dictionary<GameObject, float /* last activate time */> pooledObjs = new Dictionary<GameObject, float>();

    float minDelayTimeBeforeReuse;

    public void setup(GameObject prefabObj, Transform parentToAttach, int initialSize, float minDelayForReuse)
    {
        prefab = prefabObj;
        parent = parentToAttach;
        minDelayTimeBeforeReuse = minDelayForReuse;

        if(initialSize > 0)
        {
            StartCoroutine(initialisePool(initialSize));   
        }
    }

    IEnumerator initialisePool(int initialSize)
    {
        // Pre-filling starts after 2 seconds and creates one object each half second, spreading
        // the instantiation cost over time.
        yield return new WaitForSeconds(2);
        for (int i = 0; i < initialSize; i++)
        {
            GameObject obj = create();
            obj.SetActive(false);
            // -1 marks never used, which passes the reuse delay check at once for any delay
            // shorter than Time.time + 1.
            pooledObjs[obj] = -1;
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void returnObj(GameObject objToReturn)
    {
        objToReturn.SetActive(false);
        if (pooledObjs.ContainsKey(objToReturn))
        {
            pooledObjs[objToReturn] = Time.time;
        }
        else
        {
            pooledObjs.Add(objToReturn, Time.time);
        }
    }

    public GameObject getObj(bool noCache)
    {
        GameObject objToReturn = null;
        GameObject invalidObj = null;

        if (!noCache)
        {
            foreach(KeyValuePair<GameObject, float> kvp in pooledObjs)
            {
                // Unity's == reports destroyed objects as null while the dictionary still holds
                // their key; one such entry is removed per call.
                if(kvp.Key == null)
                {
                    //invalid obj
                    if (invalidObj == null)
                    {
                        invalidObj = kvp.Key;
                    }

                } 
                else if(!kvp.Key.activeInHierarchy)
                {
                    // A zero time is treated as unstamped: it is stamped now and becomes reusable
                    // after the delay.
                    if(kvp.Value == 0)
                    {
                        pooledObjs[kvp.Key] = Time.time;
                    }
                    else if((Time.time - kvp.Value) > minDelayTimeBeforeReuse)
                    {
                        objToReturn = kvp.Key;
                        break;
                    }
                }
            }
            if (!ReferenceEquals(invalidObj, null))
            {
                pooledObjs.Remove(invalidObj);
            }
        }

        if (objToReturn == null)
        {
            // Reached with noCache, an empty pool, or no object past its delay; the new object is
            // not tracked until returnObj.
            objToReturn = create();
        }
        else
        {
            pooledObjs.Remove(objToReturn);
        }

        return objToReturn;
    }

    public GameObject getObj()
    {
        return getObj(false);
    }

    GameObject create()
    {
        GameObject obj = Instantiate(prefab);
        obj.transform.SetParent(parent, false);
        return obj;
    }
}
