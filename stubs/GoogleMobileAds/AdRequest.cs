// Stand-in for the ad service's AdRequest, written for this project. It carries no targeting.
namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		private AdRequest ()
		{
		}

		public class Builder
		{
			public AdRequest Build ()
			{
				return new AdRequest ();
			}
		}
	}
}
