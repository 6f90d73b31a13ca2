namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Positions for an adView.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Screen anchors for a banner view.
        /// </summary>
        Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight
    }
}
