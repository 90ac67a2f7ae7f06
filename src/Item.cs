/*
 * Describes one shop character: whether it is unlocked and whether its ad trial was used, both
 * stored in PlayerPrefs under keys built from its id, plus two animations. Awake records the
 * normal and enlarged scales that TogglePop later tweens between, and OnUnlock plays a two-second
 * spin.
 */
using System;
using System.Collections;
using UnityEngine;

public class Item : MonoBehaviour
{
    public int id;
    public int coinsRequired;
    public bool canBeTried;
    public string itemName;
    /// <summary>
    /// Index 0 holds the scale found in Awake and index 1 that scale times 2.5; TogglePop's index
    /// picks one of them.
    /// </summary>
    private Vector3[] scales = new Vector3[2];


    void Awake()
    {
        scales[0] = transform.localScale;
        scales[1] = transform.localScale * 2.5f;
    }

    public string Name
    {
        get { return itemName; }
    }

    public bool Unlocked
    {
        // A missing key reads as 0, so an item counts as unlocked only once it is stored as 1 or
        // when its price is zero.
        get { return PlayerPrefs.GetInt("Ship" + id) == 1 || coinsRequired == 0; }
        set
        {
            PlayerPrefs.SetInt("Ship" + id, Convert.ToInt32(value));

            if (value)
            {
                // Zeroing the price also makes the free-item check pass, which is why Shop.Unlock
                // reads the price before setting this.
                coinsRequired = 0;
            }
        }
    }

    public bool TryNotPossible
    {
        get { return PlayerPrefs.GetInt("Try" + id) == 1; }
        set { PlayerPrefs.SetInt("Try" + id, Convert.ToInt32(value)); }
    }

    public void TogglePop(int index)
    {
        // Stopping every coroutine first keeps two pops from fighting over the scale, but it also
        // halts an unlock spin that is still running.
        StopAllCoroutines();
        StartCoroutine(PopOverTime(index));
    }

    public void OnUnlock()
    {
        StartCoroutine(UnlockOverTime());
    }

    IEnumerator UnlockOverTime()
    {
        var limit = 2f;
        var elapsed = 0f;
        var targetAngle = 0f;

        while (elapsed <= limit)
        {
            print("Unlocking");
            elapsed += Time.deltaTime;
            // targetAngle climbs toward 360 and is applied as a turn each frame, so the spin
            // speeds up over the two seconds instead of stopping at a set angle.
            targetAngle = Mathf.Lerp(targetAngle, 360, elapsed / limit);
            transform.rotation *= Quaternion.Euler(Vector3.up * targetAngle);
            yield return null;
        }
    }

    IEnumerator PopOverTime(int index)
    {
        var limit = 1f;
        var elapsed = 0f;
        Vector3 targetScale = scales[index];

        while (elapsed < limit)
        {
            elapsed += Time.deltaTime;
            // Lerping from the current scale with a rising t eases in. The frame where elapsed
            // passes 1 uses a t of at least 1, so the scale lands exactly on the target.
            transform.localScale = Vector3.Lerp(transform.localScale, targetScale, elapsed / limit);
            yield return null;
        }
    }
}
