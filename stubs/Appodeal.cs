// Stand-in for the Appodeal ads SDK (AppodealAds.Unity.Api, .Common). There is no ad network
// here: no ad is ever loaded unless a test's own call marks one loaded (MarkLoadedForTest), which
// calls the registered banner listener back for a banner; showing a loaded interstitial or banner
// then calls the registered listener back.
using System;

namespace AppodealAds.Unity.Common
{
    public interface IBannerAdListener
    {
        void onBannerLoaded(bool isPrecache);
        void onBannerFailedToLoad();
        void onBannerShown();
        void onBannerClicked();
    }

    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int BANNER = 2;
        public const int BANNER_VIEW = 4;
        public const int BANNER_BOTTOM = 8;

        private static int loaded;
        private static IBannerAdListener bannerListener;
        private static IInterstitialAdListener interstitialListener;

        /// <summary>For tests only: as if the network had delivered ads of these types.</summary>
        public static void MarkLoadedForTest(int adTypes)
        {
            loaded |= adTypes;
            if ((adTypes & (BANNER | BANNER_VIEW)) != 0)
            {
                bannerListener?.onBannerLoaded(false);
            }
        }

        public static void initialize(string appKey, int adTypes)
        {
            Console.WriteLine("Appodeal: initialized for ad types " + adTypes + " (no ad network here)");
        }

        public static void disableLocationPermissionCheck() { }

        public static void setSmartBanners(bool value) { }

        public static void setBannerAnimation(bool value) { }

        public static void setChildDirectedTreatment(bool value) { }

        public static void muteVideosIfCallsMuted(bool value) { }

        public static void setAutoCache(int adTypes, bool value) { }

        public static void onResume() { }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }

        public static void setBannerCallbacks(IBannerAdListener listener) { bannerListener = listener; }

        public static bool isLoaded(int adTypes) { return (loaded & adTypes) == adTypes; }

        public static bool show(int adTypes)
        {
            if (!isLoaded(adTypes))
            {
                return false;
            }
            loaded &= ~adTypes;
            interstitialListener?.onInterstitialShown();
            return true;
        }

        public static bool showBannerView(int yAxis, int xGravity, string placement)
        {
            if (isLoaded(BANNER_VIEW))
            {
                bannerListener?.onBannerShown();
            }
            return isLoaded(BANNER_VIEW);
        }

        public static void hideBannerView() { }
    }
}
