namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The user's preferences as the service (or the preference form) returns them.
    /// </summary>
    public class UserPreferenceDataResponse
    {
        /// <summary>
        /// Creates the response with the default preferences.
        /// </summary>
        public UserPreferenceDataResponse()
        {
            IncludeHyperlinkinGCD = true;
        }

        /// <summary>
        /// Gets or sets whether the cited documents list shows only negative signals.
        /// </summary>
        public bool OnlyShowNegativeSignalsGCD { get; set; }

        /// <summary>
        /// Gets or sets whether the cited documents list shows no signals.
        /// </summary>
        public bool DoNotShowSignalsGCD { get; set; }

        /// <summary>
        /// Gets or sets whether the cited documents list links each document.
        /// </summary>
        public bool IncludeHyperlinkinGCD { get; set; }
    }
}
