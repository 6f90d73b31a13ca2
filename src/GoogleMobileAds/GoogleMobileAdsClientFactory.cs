/*
 * Declares an attribute shaped like Mono's PInvoke callback marker, and a factory that builds
 * banner and interstitial ad clients around a listener.
 */
using System;
using GoogleMobileAds.Android;
using GoogleMobileAds.Common;

// Custom attribute to mimic MonoPInvokeCallbackAttribute.
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
public sealed class MonoPInvokeCallbackAttribute : Attribute {
    /// <summary>
    /// The Type argument is accepted but not stored.
    /// </summary>
    public MonoPInvokeCallbackAttribute(Type type) { }
}

namespace GoogleMobileAds
{
    // Factory to instantiate the platform specific GoogleMobileAdsClient.
    internal class GoogleMobileAdsClientFactory
    {
        /// <summary>
        /// Always builds the Android client whatever the platform, passing the listener through
        /// unchanged.
        /// </summary>
        internal static IGoogleMobileAdsBannerClient GetGoogleMobileAdsBannerClient(
            IAdListener listener)
        {

            return new AndroidBannerClient(listener);
        }
        internal static IGoogleMobileAdsInterstitialClient GetGoogleMobileAdsInterstitialClient(
            IAdListener listener)

        {
            return new AndroidInterstitialClient(listener);

        }
    }
}
