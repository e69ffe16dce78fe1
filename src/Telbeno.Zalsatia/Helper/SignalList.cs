using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The images of the Shepard's signals.
    /// </summary>
    public static class SignalList
    {
        /// <summary>
        /// Gets the image of a signal, relative to the installation folder.
        /// </summary>
        /// <param name="signal">The signal, a ShepardSignal number.</param>
        /// <returns>The image path, or an empty string when the signal has no image.</returns>
        public static string GetImageLocation(int signal)
        {
            switch ((ShepardSignal)signal)
            {
                case ShepardSignal.Warning:
                    return @"Images\Signals\Warning.png";
                case ShepardSignal.Questioned:
                    return @"Images\Signals\Questioned.png";
                case ShepardSignal.Caution:
                    return @"Images\Signals\Caution.png";
                case ShepardSignal.Positive:
                    return @"Images\Signals\Positive.png";
                case ShepardSignal.Neutral:
                    return @"Images\Signals\Neutral.png";
                case ShepardSignal.CitingReferences:
                    return @"Images\Signals\CitingReferences.png";
                default:
                    return string.Empty;
            }
        }
    }
}
