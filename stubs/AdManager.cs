// Stand-in for the ad network: no ads can be had here, so a rewarded video plays to its end at once
// and each ad shown is logged and counted.
using System;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    static AdManager instance;

    // A rewarded video is ready unless a test's own call sets this false.
    public bool rewardedReady = true;
    public int interstitialsShown;
    public Action RewardedVideoCompleted;

    public static AdManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<AdManager>();
            }

            return instance;
        }
    }

    public bool RewardedAvailable
    {
        get { return rewardedReady; }
    }

    public void ShowRewardedVideoAd()
    {
        print("Ad: rewarded video played");

        if (RewardedVideoCompleted != null)
        {
            RewardedVideoCompleted();
        }
    }

    public void ShowInterstitial()
    {
        interstitialsShown++;
        print("Ad: interstitial shown");
    }
}
