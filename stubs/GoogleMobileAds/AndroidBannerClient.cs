// Stand-in for the ad plugin's Android banner client, written for this project. No ads are
// served: it only records what was asked of it.
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Android
{
	internal class AndroidBannerClient : IGoogleMobileAdsBannerClient
	{
		internal IAdListener Listener { get; private set; }
		internal bool IsCreated { get; private set; }
		internal bool IsLoaded { get; private set; }
		internal bool IsShown { get; private set; }
		internal string AdUnitId { get; private set; }
		internal AdSize AdSize { get; private set; }
		internal AdPosition Position { get; private set; }

		public AndroidBannerClient (IAdListener listener)
		{
			Listener = listener;
		}

		public void CreateBannerView (string adUnitId, AdSize adSize, AdPosition position)
		{
			AdUnitId = adUnitId;
			AdSize = adSize;
			Position = position;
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
			IsCreated = false;
			IsLoaded = false;
			IsShown = false;
		}
	}
}
