// Stand-in for the ad network's manager: no ads exist here. An interstitial is logged while ads are
// delivered, and a rewarded ad counts as watched only while they are.
using System;
using UnityEngine;

public class IronSourceManager : MonoBehaviour
{
    public static IronSourceManager instance;

    public bool Deliver = true;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void ShowInterstitial()
    {
        if (Deliver)
        {
            Debug.Log("Ad: interstitial shown");
        }
    }

    public void ShowRV(Action<bool> onCompleted)
    {
        Debug.Log("Ad: rewarded video " + (Deliver ? "watched" : "not delivered"));
        onCompleted(Deliver);
    }
}
