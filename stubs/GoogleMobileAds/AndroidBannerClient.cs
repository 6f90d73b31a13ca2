// Stand-in for the ad plugin's Android banner client, written for this project. No ads are
// served: it only records whether the banner was created, loaded and shown.
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Android
{
	internal class AndroidBannerClient : IGoogleMobileAdsBannerClient
	{
		internal bool IsCreated { get; private set; }
		internal bool IsLoaded { get; private set; }
		internal bool IsShown { get; private set; }

		public AndroidBannerClient (IAdListener listener)
		{
		}

		public void CreateBannerView (string adUnitId, AdSize adSize, AdPosition position)
		{
			IsCreated = true;
		}

		public void LoadAd (AdRequest request)
		{
			IsLoaded = true;
		}

		public void ShowBannerView ()
		{
			IsShown = true;
		}

		public void HideBannerView ()
		{
			IsShown = false;
		}

		public void DestroyBannerView ()
		{
			IsCreated = IsLoaded = IsShown = false;
		}
	}
}
