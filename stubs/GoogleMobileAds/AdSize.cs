// Stand-in for the ad service's AdSize, written for this project.
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		/// <summary>
		/// A banner as wide as the screen.
		/// </summary>
		public static readonly AdSize SmartBanner = new AdSize ();
	}
}
