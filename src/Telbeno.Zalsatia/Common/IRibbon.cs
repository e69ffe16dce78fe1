using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The add-in's ribbon as the client framework sees it: the updates the client pushes to it after
    /// sign-in or a change of the user's settings.
    /// </summary>
    public interface IRibbon
    {
        /// <summary>
        /// Redraws every control of the ribbon.
        /// </summary>
        void Invalidate();

        /// <summary>
        /// Shows the user's new client id.
        /// </summary>
        /// <param name="updatedValue">The client id.</param>
        void UpdateClientIdValue(string updatedValue);

        /// <summary>
        /// Applies the user's new entitlement.
        /// </summary>
        /// <param name="updatedValue">The entitlement value.</param>
        void UpdateEntitlement(string updatedValue);

        /// <summary>
        /// Applies the user's new preferences.
        /// </summary>
        /// <param name="prefResponse">The preferences the service returned.</param>
        void UpdatePreferences(UserPreferenceDataResponse prefResponse);
    }
}
