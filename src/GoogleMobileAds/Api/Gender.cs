namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Targeting options for gender.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Values are fixed explicitly, so Unknown stays 0, the enum's default.
        /// </summary>
        Unknown = 0, Male = 1, Female = 2
    }
}
