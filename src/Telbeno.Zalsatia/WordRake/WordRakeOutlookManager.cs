namespace Telbeno.Zalsatia.WordRake
{
    /// <summary>
    /// The WordRake manager under the name the ribbon's accept/reject handlers use. It is the same rake as
    /// <see cref="WROutlookManager"/>: <see cref="Current"/> is <see cref="WROutlookManager.Current"/>, and every
    /// instance works on the add-in's one rake.
    /// </summary>
    public class WordRakeOutlookManager : WROutlookManager
    {
        /// <summary>
        /// Gets the add-in's WordRake manager (the same instance as <see cref="WROutlookManager.Current"/>).
        /// </summary>
        public static new WordRakeOutlookManager Current
        {
            get { return (WordRakeOutlookManager)WROutlookManager.Current; }
        }
    }
}
