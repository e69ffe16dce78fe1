using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Diagnostics
{
    /// <summary>
    /// Records the add-in's usage and error instrumentation: each record goes to the trace and is kept in
    /// memory, where the code (and a test) can read it.
    /// </summary>
    public sealed class Instrumentation
    {
        private static readonly Instrumentation m_current = new Instrumentation();

        private readonly object m_lock = new object();
        private readonly List<string> m_logEntries = new List<string>();
        private readonly List<string> m_errorEntries = new List<string>();

        private Instrumentation()
        {
        }

        /// <summary>
        /// Gets the single instrumentation instance.
        /// </summary>
        public static Instrumentation Current
        {
            get { return m_current; }
        }

        /// <summary>
        /// Gets the usage records written so far (InstrumentationHelper.PrepareInstrumentationData values).
        /// </summary>
        public ReadOnlyCollection<string> LogEntries
        {
            get
            {
                lock (m_lock)
                {
                    return new List<string>(m_logEntries).AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Gets the error records written so far (InstrumentationHelper.PrepareFunctionalityErrorData values).
        /// </summary>
        public ReadOnlyCollection<string> ErrorEntries
        {
            get
            {
                lock (m_lock)
                {
                    return new List<string>(m_errorEntries).AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Records a usage of a functionality.
        /// </summary>
        /// <param name="instrumentationData">The record, made by InstrumentationHelper.PrepareInstrumentationData.</param>
        public void InstrumentLog(string instrumentationData)
        {
            if (string.IsNullOrEmpty(instrumentationData))
            {
                return;
            }

            lock (m_lock)
            {
                m_logEntries.Add(instrumentationData);
            }
            AddInTrace.WriteLine("Instrumentation: " + instrumentationData);
        }

        /// <summary>
        /// Records an error of a functionality.
        /// </summary>
        /// <param name="errorData">The record, made by InstrumentationHelper.PrepareFunctionalityErrorData.</param>
        public void InstrumentError(string errorData)
        {
            if (string.IsNullOrEmpty(errorData))
            {
                return;
            }

            lock (m_lock)
            {
                m_errorEntries.Add(errorData);
            }
            AddInTrace.WriteError("Instrumentation error: " + errorData);
        }
    }
}
