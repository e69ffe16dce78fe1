namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The product adaptations (editions) the add-in can run as; chosen by the Adaptation element of
    /// TelbenoConfiguration.xml.
    /// </summary>
    public enum TelbenoAdaptation
    {
        /// <summary>The standard product.</summary>
        Telbeno,
        /// <summary>Case law edition.</summary>
        Case,
        /// <summary>Code (legislation) edition.</summary>
        Code,
        /// <summary>Drafting edition.</summary>
        Drafting,
        /// <summary>Legal subscription edition.</summary>
        LegalSubscription,
        /// <summary>Lois legal edition.</summary>
        LoisLegal,
        /// <summary>Parliamentary edition.</summary>
        Parliamentary,
        /// <summary>Practical guidance edition.</summary>
        PracticalGuidance,
        /// <summary>Syteza edition.</summary>
        TelbenoSytezaAdaptation,
        /// <summary>Form builder edition.</summary>
        FormBuilder,
        /// <summary>Medical law edition.</summary>
        MedLaw
    }

    /// <summary>
    /// Named adaptations compared against TelbenoConfiguration.Adaptation.
    /// </summary>
    public static class Adaptation
    {
        /// <summary>The form builder adaptation.</summary>
        public const TelbenoAdaptation FORMBUILDER_ADAPTATION = TelbenoAdaptation.FormBuilder;

        /// <summary>The medical law adaptation.</summary>
        public const TelbenoAdaptation MEDLAW_ADAPTATION = TelbenoAdaptation.MedLaw;
    }
}
