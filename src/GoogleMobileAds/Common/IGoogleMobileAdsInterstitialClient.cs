namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    /// <summary>
    /// Interface for a Google Mobile Ads interstitial.
    /// </summary>
    internal interface IGoogleMobileAdsInterstitialClient
    {
        /// <summary>
        /// Creates an interstitial.
        /// </summary>
        /// <param name="adUnitId">The ad unit ID of the interstitial.</param>
        void CreateInterstitialAd(string adUnitId);

        /// <summary>
        /// Loads a mobile ad.
        /// </summary>
        /// <param name="request">The ad request with which to load the interstitial.</param>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Returns whether an ad is loaded or not.
        /// </summary>
        /// <returns><c>true</c> if ad is loaded otherwise <c>false</c></returns>
        bool IsLoaded();

        /// <summary>
        /// Shows the interstitial if already loaded.
        /// </summary>
        void ShowInterstitial();

        /// <summary>
        /// Destroys an interstitial.
        /// </summary>
        void DestroyInterstitial();
    }
}
