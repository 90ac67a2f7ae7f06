/*
 * Creates hurdles and coins up front so they can be reused instead of instantiated during play.
 * Hurdles are kept in one list per prefab, keyed by the prefab's position in hurdlesToPool. Taking
 * a hurdle removes it from its list, and returning it adds it back. Coins stay in a single list
 * and count as free while inactive. Instance falls back to a scene search if it is read before
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pooler : MonoBehaviour
{
    static Pooler instance;

    [SerializeField]
    int amount;

    [SerializeField]
    GameObject coinObject;

    [SerializeField]
    GameObject[] hurdlesToPool;

    List<Coin> pooledCoins = new List<Coin>();
    /// <summary>
    /// The key is the prefab's index in hurdlesToPool. It is also written to each Hurdle's id, so a
    /// caller can return the hurdle to the right list.
    /// </summary>
    Dictionary<int, List<Hurdle>> pooledHurdles = new Dictionary<int, List<Hurdle>>();


    public bool CoinAvailable
    {
        get
        {
            return pooledCoins.Exists(coin => !coin.gameObject.activeSelf);
        }
    }

    public static Pooler Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<Pooler>();
            }

            return instance;
        }

        private set
        {
            instance = value;
        }
    }

    void Awake()
    {
        Instance = this;
        FillPool();
    }

    void FillPool()
    {
        var type = 0;

        foreach (var obj in hurdlesToPool)
        {
            var parent = new GameObject(obj.name + "s");
            parent.transform.SetParent(transform);
            parent.transform.position = Vector3.zero;
            pooledHurdles[type] = new List<Hurdle>();

            for (var i = 0; i < amount; i++)
            {
                // Copies are parked fifty units up and disabled until requested.
                var temp = Instantiate(obj, Vector3.up * 50, Quaternion.identity, parent.transform);
                temp.name = obj.name + "# " + i;
                temp.SetActive(false);
                temp.GetComponent<Hurdle>().id = type;
                pooledHurdles[type].Add(temp.GetComponent<Hurdle>());
            }

            type++;
        }

        var containerObj = new GameObject(coinObject.name + "s");
        containerObj.transform.SetParent(transform);
        containerObj.transform.localPosition = Vector3.zero;

        // Coins get five times the per-hurdle amount: with amount 10 and three hurdle prefabs,
        // that is 30 hurdles and 50 coins.
        for (var i = 0; i < amount * 5; i++)
        {
            var temp = Instantiate(coinObject, Vector3.up * 50, Quaternion.identity, containerObj.transform);
            temp.name = coinObject.name + "# " + i;
            temp.SetActive(false);
            pooledCoins.Add(temp.GetComponent<Coin>());
        }

    }

    public Coin GetPooledCoin()
    {
        foreach (var item in pooledCoins)
        {
            if (!item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(true);
                return item;
            }
        }

        // When no inactive coin is left, every coin is recalled and null is returned, so callers
        // must handle null; the next call then finds a free coin.
        ResetItems();

        return null;

    }

    public void ReturnUsedCoin(Coin coin)
    {
        coin.Reset();
        coin.gameObject.SetActive(false);
    }

    public Hurdle GetPooledItem(int index)
    {
        // index must be a key made in FillPool, from 0 to one less than the prefab count, or the
        // dictionary lookup throws.
        if (!HurdleAvailable(index))
        {
            return null;
        }

        var item = pooledHurdles[index][0];
        pooledHurdles[index].Remove(item);
        item.gameObject.SetActive(true);
        return item;

    }

    public void ReturnTheUsedItem(int index, Hurdle item)
    {
        item.ResetForReuse();
        item.gameObject.SetActive(false);
        // Nothing checks for duplicates, so each hurdle should be returned only once.
        pooledHurdles[index].Add(item);
    }

    public void ResetItems()
    {
        foreach (var item in pooledCoins)
        {
            item.transform.position = Vector3.up * 50;
            item.gameObject.SetActive(false);
        }
    }

    bool HurdleAvailable(int index)
    {
        return pooledHurdles[index].Count > 0;
    }

}
