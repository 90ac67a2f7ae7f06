/*
 * Runs the character shop. A row of Item children under root scrolls along z with horizontal
 * swipes. This object's trigger marks whichever item passes through it as selected, enlarges it
 * and shows a lock over locked ones. The selection is kept in PlayerPrefs and doubles as an index
 * into items, which Unlock, test drives and random unlocks all act on. Unlocked items get
 * materials[0] and locked ones materials[1].
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;
using System;
using UnityStandardAssets.CrossPlatformInput;

public class Shop : MonoBehaviour
{
    static Shop instance;
    public float speed;
    
    public Transform root;
    public GameObject lockModel;
    public Material[] materials;

    public int SelectedIndex
    {
        get
        {
            return PlayerPrefs.GetInt("LastSelected");
        }

        set
        {
            PlayerPrefs.SetInt("LastSelected", value);
        }
    }

    public Item SelectedItem
    {
        get
        {
            // SelectedIndex is set from an item's id, so each id must equal that item's position
            // in items.
            return items[SelectedIndex];
        }
    }

    public bool AllUnlocked
    {
        get
        {
            // An empty list counts as all unlocked.
            foreach (var item in items)
            {
                if(!item.Unlocked)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public System.Action ItemPurchased;
    public System.Action<Item> ItemScrolled;

    bool locked;
    int lastSelected;
    Vector2 limits;
    Vector3 initialPosition;

    List<Item> items;

    public static Shop Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<Shop>();
            }

            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        initialPosition = root.position;
        // Items sit three units apart, so with five children the row can move from 0 down to -12
        // on z.
        limits = new Vector2(0, (root.childCount - 1) * -3);
        items = new List<Item>(GetComponentsInChildren<Item>());

        foreach (var item in items)
        {
            var index = item.Unlocked ? 0 : 1;
            item.GetComponent<Renderer>().material = materials[index];
        }

    }

    void Start()
    {
        // This is invoked without a null check, so a listener must be attached before Start.
        ItemScrolled(items[0]);
    }

    float swipeModifier;
    float scrollModifier;

    void Update()
    {
        if (!locked)
        {
            RotateLock();
        }

        var swipe = CrossPlatformInputManager.GetAxis("Mouse X");

        if (Mathf.Abs(swipe) > .5f)
        {
            scrollModifier = 1;
            // A swipe stronger than 0.5 starts a full-strength glide in its direction.
            swipeModifier = swipe > 0 ? 1 : -1;
        }

        // The glide fades by 2 per second, so each swipe coasts for half a second: after 0.25 s
        // the modifier is 0.5.
        scrollModifier = scrollModifier > 0 ? scrollModifier - Time.deltaTime * 2 : 0;

        var selectionOffset = Vector3.forward * scrollModifier * speed * swipeModifier;
        root.position += selectionOffset * Time.deltaTime * 2;


        // Past either end, the glide stops and the row eases back to that limit.
        if (root.localPosition.z > limits.x)
        {
            scrollModifier = 0;
            root.localPosition = Vector3.Lerp(root.localPosition, Vector3.zero, Time.deltaTime * speed);
        }
        else if (root.localPosition.z < limits.y)
        {
            scrollModifier = 0;
            root.localPosition = Vector3.Lerp(root.localPosition, Vector3.forward * limits.y, speed * Time.deltaTime);
        }


    }

    public void Unlock()
    {
        var item = items[SelectedIndex];
        // The price is read before Unlocked is set, because that setter zeroes coinsRequired and
        // the analytics event would otherwise report 0.
        var price = item.coinsRequired;
        Stats.Instance.Coins -= item.coinsRequired;
        item.Unlocked = true;
        ItemScrolled(item);
        lockModel.SetActive(false);
        item.GetComponent<Renderer>().material = materials[0];
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Coins", price, "Character", "CH-" + item.id);

    }

    public void UnlockAll()
    {
        lockModel.SetActive(false);

        foreach (var item in items)
        {
            item.Unlocked = true;
            item.GetComponent<Renderer>().material = materials[0];
        }
    }

    public void TryTestDrive()
    {
        GameAnalytics.NewDesignEvent("UI-Tap:TryCharacterForAdButton:TryingToTestDrive");
        if (AdManager.Instance.RewardedAvailable)
        {
            // This replaces any completion handler, such as Player's revive handler, so only a
            // test drive follows this ad.
            AdManager.Instance.RewardedVideoCompleted = OnVideoCompleted;
            AdManager.Instance.ShowRewardedVideoAd();
        }
        else
        {
            GameAnalytics.NewDesignEvent("TryCharacterForAd:Failed:NoAdAvailable");
        }
    }

    void TestDrive()
    {
        ItemSelected();
        GameManager.Instance.CloseShop();
        // TryNotPossible records that this item's ad trial has been used, and testDriving makes
        // the next retry revert to the default item.
        SelectedItem.TryNotPossible = true;
        GameManager.Instance.testDriving = true;

        GameAnalytics.NewDesignEvent("TryCharacterForAd:Success:AdShownAndCompleted");
    }

    public void SelectDefaultItem()
    {
        Fader.Instance.Flash(.1f, 2, null);
        SelectedIndex = 0;
        GameManager.Instance.SetModelAt(0);
    }

    public void RandomlyUnlockCharacter()
    {
        // Without this check, the reroll loop below would never end once every item is unlocked.
        if (AllUnlocked)
        {
            return;
        }

        // CharacterCount must not exceed items.Count, and Random.Range with ints excludes the
        // upper bound.
        var count = GameManager.Instance.CharacterCount;
        var randomIndex = UnityEngine.Random.Range(0, count);

        while (items[randomIndex].Unlocked)
        {
            randomIndex = UnityEngine.Random.Range(0, count);
        }

        items[randomIndex].Unlocked = true;
        items[randomIndex].GetComponent<Renderer>().material = materials[0];

    }

    public void ItemSelected()
    {
        Fader.Instance.Flash(.1f, 2, null);
        GameManager.Instance.CameraTarget = null;
        GameManager.Instance.SetModelAt(SelectedIndex);

        GameAnalytics.NewDesignEvent("UI-Tap:CharacterSelected:" + SelectedItem.Name);
    }

    void OnTriggerEnter(Collider target)
    {
        if (target.CompareTag("Character"))
        {
            var item = target.GetComponent<Item>();
            // The item's id becomes the persisted selection as it passes the trigger.
            SelectedIndex = item.id;
            if (ItemScrolled != null)
            {
                ItemScrolled(item);
            }
            item.TogglePop(1);
            lockModel.SetActive(!item.Unlocked);
        }
    }

    void OnTriggerExit(Collider target)
    {
        if (target.CompareTag("Character"))
        {
            target.GetComponent<Item>().TogglePop(0);
        }
    }

    void RotateLock()
    {
        lockModel.transform.rotation *= Quaternion.Euler(Vector3.up * 270 * Time.deltaTime);
        // The lock bobs between 2.25 and 2.75 units up while spinning 270 degrees per second.
        lockModel.transform.localPosition = Vector3.up * (Mathf.Sin(Time.time * 5) * .25f + 2.5f);
    }

    void OnVideoCompleted()
    {
        TestDrive();
    }
}
