using System;
using System.Linq;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The features the signed-in user is entitled to, read from the entitlement value the sign-in returns
    /// (entitlement names separated by ';', ',' or '|', e.g. "doctools;lpa;WordRakeOutlook").
    /// An empty value entitles to nothing.
    /// </summary>
    public sealed class UserEntitlement
    {
        private readonly string[] m_names;

        /// <summary>
        /// Creates the entitlement from its value.
        /// </summary>
        /// <param name="value">The entitlement value; null or empty for no entitlement.</param>
        public UserEntitlement(string value)
        {
            Value = value ?? string.Empty;
            m_names = Value.Split(new[] { ';', ',', '|' }, StringSplitOptions.RemoveEmptyEntries)
                           .Select(name => name.Trim())
                           .Where(name => name.Length > 0)
                           .ToArray();
        }

        /// <summary>
        /// Gets the entitlement value as the sign-in returned it.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Gets whether the user is entitled to the document tools (Shepardize, background analysis, cited cases).
        /// </summary>
        public bool DocTools
        {
            get { return Has("doctools"); }
        }

        /// <summary>
        /// Gets whether the user is entitled to practice advice.
        /// </summary>
        public bool LPA
        {
            get { return Has("lpa"); }
        }

        /// <summary>
        /// Gets whether the user is entitled to search in practice advice.
        /// </summary>
        public bool LPASearch
        {
            get { return Has("lpasearch"); }
        }

        /// <summary>
        /// Gives the entitlement value where the code reads the entitlement as text.
        /// </summary>
        /// <param name="entitlement">The entitlement.</param>
        public static implicit operator string(UserEntitlement entitlement)
        {
            return entitlement == null ? null : entitlement.Value;
        }

        /// <summary>
        /// Returns the entitlement value.
        /// </summary>
        /// <returns>The entitlement value.</returns>
        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// Checks whether the value names an entitlement (case-insensitive).
        /// </summary>
        private bool Has(string name)
        {
            return m_names.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
