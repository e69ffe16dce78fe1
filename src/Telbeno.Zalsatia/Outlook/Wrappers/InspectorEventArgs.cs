using System;

namespace Telbeno.Zalsatia.Outlook.Wrappers
{
    /// <summary>
    /// The data of an inspector wrapper's event: the wrapper it concerns.
    /// </summary>
    public class InspectorEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data of a wrapper.
        /// </summary>
        /// <param name="inspectorWrapper">The wrapper the event concerns.</param>
        public InspectorEventArgs(InspectorWrapper inspectorWrapper)
        {
            // The handler gets this same wrapper as its sender, so it may read either.
            InspectorWrapper = inspectorWrapper;
        }

        /// <summary>
        /// Gets the wrapper the event concerns.
        /// </summary>
        public InspectorWrapper InspectorWrapper { get; private set; }
    }
}
