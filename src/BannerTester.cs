/*
 * Exposes two ad unit ID strings in the inspector and runs a Start coroutine that yields every
 * frame without end, until the handler calls StopAllCoroutines.
 */
using System.Collections;
using UnityEngine;
using AppodealAds.Unity;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;


public class BannerTester : MonoBehaviour
{
    
    public string bannerID = "<banner-ad-unit-id>";
    public string interstitialID = "<interstitial-ad-unit-id>";


    IEnumerator Start()
    {
        while(true)
        {
            yield return null;
        }
    }

    void BannerTester_bannerEventHandler(string eventName, string msg)
    {
        StopAllCoroutines();
    }
    
    void Update()
    {
       
    }
    
}
