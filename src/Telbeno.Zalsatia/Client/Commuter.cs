namespace Telbeno.Zalsatia.Client
{
    using System.Collections.Generic;
    using Telbeno.Zalsatia.Logger;

    /// <summary>
    /// The registry of the services the add-in offers to the task pane process, by name.
    /// </summary>
    public class Commuter
    {
        /// <summary>
        /// The services by name.
        /// </summary>
        private readonly Dictionary<string, object> m_providers = new Dictionary<string, object>();

        /// <summary>
        /// Registers a service.
        /// </summary>
        /// <param name="name">The name of the service.</param>
        /// <param name="provider">The object providing it.</param>
        public void RegisterServiceProvider(string name, object provider)
        {
            lock (m_providers)
            {
                m_providers[name] = provider;
            }
        }

        /// <summary>
        /// Unregisters a service, e.g. when the add-in shuts down.
        /// </summary>
        /// <param name="name">The name of the service.</param>
        public void UnregisterServiceProvider(string name)
        {
            lock (m_providers)
            {
                if (m_providers.Remove(name))
                {
                    AddInTrace.WriteLine("Service provider " + name + " unregistered");
                }
            }
        }
    }
}
