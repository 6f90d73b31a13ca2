using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

/// <summary>
/// The game's banner ads. One instance, made on the first GetInstance call; it also listens to the
/// ad events and logs them.
/// </summary>
public class AdMob : IAdListener
{
	public const string BannerAdUnitId = "banner-ad-unit";

	private static AdMob instance;

	/// <summary>
	/// The banner client, made on the first EnableAdsAndShow call and reused afterwards.
	/// </summary>
	internal IGoogleMobileAdsBannerClient BannerClient { get; private set; }

	private AdMob()
	{
	}

	public static AdMob GetInstance()
	{
		if (instance == null)
		{
			instance = new AdMob();
		}
		return instance;
	}

	/// <summary>
	/// Gets the banner client (made on the first call, reused afterwards), sets up the bottom
	/// banner view, requests an ad into it and shows it.
	/// </summary>
	public void EnableAdsAndShow()
	{
		if (BannerClient == null)
		{
			BannerClient = GoogleMobileAdsClientFactory.GetGoogleMobileAdsBannerClient(this);
		}
		BannerClient.CreateBannerView(BannerAdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
		BannerClient.LoadAd(new AdRequest.Builder().Build());
		BannerClient.ShowBannerView();
	}

	public void FireAdLoaded()
	{
		DebugHelpers.Log("AdMob: ad loaded");
	}

	public void FireAdFailedToLoad(string message)
	{
		DebugHelpers.Log("AdMob: ad failed to load: " + message);
	}

	public void FireAdOpened()
	{
		DebugHelpers.Log("AdMob: ad opened");
	}

	public void FireAdClosing()
	{
		DebugHelpers.Log("AdMob: ad closing");
	}

	public void FireAdClosed()
	{
		DebugHelpers.Log("AdMob: ad closed");
	}

	public void FireAdLeftApplication()
	{
		DebugHelpers.Log("AdMob: ad left application");
	}
}
