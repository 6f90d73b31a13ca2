// Stand-in for the ad service's AdSize, written for this project.
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		/// <summary>
		/// A banner as wide as the screen; width and height 0 mean "decided by the screen".
		/// </summary>
		public static readonly AdSize SmartBanner = new AdSize (0, 0, true);
		public static readonly AdSize Banner = new AdSize (320, 50);

		public int Width { get; private set; }
		public int Height { get; private set; }
		public bool IsSmartBanner { get; private set; }

		public AdSize (int width, int height) : this (width, height, false)
		{
		}

		private AdSize (int width, int height, bool isSmartBanner)
		{
			Width = width;
			Height = height;
			IsSmartBanner = isSmartBanner;
		}
	}
}
