// Stand-in for the ad plugin's Android interstitial client, written for this project. No ads are
// served: it only records what was asked of it.
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Android
{
	internal class AndroidInterstitialClient : IGoogleMobileAdsInterstitialClient
	{
		internal IAdListener Listener { get; private set; }
		internal bool IsCreated { get; private set; }
		internal bool IsShown { get; private set; }
		internal string AdUnitId { get; private set; }
		private bool isLoaded;

		public AndroidInterstitialClient (IAdListener listener)
		{
			Listener = listener;
		}

		public void CreateInterstitialAd (string adUnitId)
		{
			AdUnitId = adUnitId;
			IsCreated = true;
		}

		public void LoadAd (AdRequest request)
		{
			isLoaded = IsCreated;
		}

		public bool IsLoaded ()
		{
			return isLoaded;
		}

		public void ShowInterstitial ()
		{
			if (isLoaded) {
				IsShown = true;
			}
		}

		public void DestroyInterstitial ()
		{
			IsCreated = false;
			isLoaded = false;
			IsShown = false;
		}
	}
}
