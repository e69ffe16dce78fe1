namespace Telbeno.Zalsatia.Diagnostics.Service
{
    /// <summary>
    /// The instrumentation as the files using the Diagnostics.Service namespace reach it: the same single
    /// Telbeno.Zalsatia.Diagnostics.Instrumentation instance.
    /// </summary>
    public static class Instrumentation
    {
        /// <summary>
        /// Gets the single instrumentation instance.
        /// </summary>
        public static Telbeno.Zalsatia.Diagnostics.Instrumentation Current
        {
            get { return Telbeno.Zalsatia.Diagnostics.Instrumentation.Current; }
        }
    }
}
