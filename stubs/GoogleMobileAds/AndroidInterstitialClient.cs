// Stand-in for the ad plugin's Android interstitial client, written for this project. No ads are
// served, so no interstitial is ever loaded.
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Android
{
	internal class AndroidInterstitialClient : IGoogleMobileAdsInterstitialClient
	{
		public AndroidInterstitialClient (IAdListener listener)
		{
		}

		public void CreateInterstitialAd (string adUnitId)
		{
		}

		public void LoadAd (AdRequest request)
		{
		}

		public bool IsLoaded ()
		{
			return false;
		}

		public void ShowInterstitial ()
		{
		}

		public void DestroyInterstitial ()
		{
		}
	}
}
