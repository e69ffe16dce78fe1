namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// Constants shared by the add-in.
    /// </summary>
    public static class CommonConstant
    {
        /// <summary>
        /// Separator of the parts of an instrumentation value.
        /// </summary>
        public const string SEMICOLON = ";";
    }
}
