/*
 * Reports whether a ribbon toggle button should be shown pressed by reading a flag from the window
 * state that matches the clicked control's context. Each known button Id maps to one boolean
 * property on the IOfficeWindow that Manager.HaveOfficeWindow returns for ctrl.Context. Every path
 * that cannot reach such a flag yields false: a null control, a null context, no matching window,
 * an unknown Id or an exception. Exceptions are logged through AddInTrace and are not rethrown to
 * the caller.
 */
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Microsoft.Office.Core;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Windows;
using System.Windows.Forms;
using Telbeno.Zalsatia.Ribbon;

namespace Telbeno.Zalsatia.Outlook
{
    /// <summary>
    /// Outlook ribbon UI
    /// </summary>
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        #region GetPressed
        /// <summary>
        /// Get the ribbon pressed
        /// </summary>
        /// <param name="ctrl">ribbon control</param>
        public override bool GetPressed(IRibbonControl ctrl)
        {
            // A null control or a null context returns false before any lookup, because the window
            // lookup below is keyed on ctrl.Context.
            if (ctrl == null)      return false;
            if (ctrl.Context == null)   return false;

            // The try covers both the window lookup and the flag reads, so a failure in either one
            // becomes a logged false result.
            try
            {
                // The C# string switch matches Ids exactly and is case-sensitive. For example,
                // "btnfindall" would not match and would fall to the default branch.
                switch (ctrl.Id)
                {
                    case "btnShowCitedCases":
                        {
                            // When no window is found for this context, the case falls out of its
                            // block to return false, so the button appears unpressed.
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsCitedCasesPressed;
                        }
                        return false;

                    // This Id reads the same IsCitedCasesPressed flag as btnShowCitedCases, so
                    // both buttons always show the same state for one window.
                    case "btnShowCitedCasesForNonDT":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsCitedCasesPressed;
                        }
                        return false;

                    // btnAnalyze is backed by IsBackgroundClicked, not by a flag named after the
                    // button.
                    case "btnAnalyze":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsBackgroundClicked;
                        }
                        return false;

                    // btnFindAll is backed by IsHighlightAllClicked.
                    case "btnFindAll":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsHighlightAllClicked;
                        }
                        return false;

                    case "btnCompanies":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsHighlightCompaniesClicked;
                        }
                        return false;

                    case "btnLawyers":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsHighlightLawyersClicked;
                        }
                        return false;

                    // The Id and the property both use the spelling "Legislationtitles", so any
                    // rename has to keep them matched.
                    case "btnLegislationtitles":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsLegislationtitlesClicked;
                        }
                        return false;

                    case "btnLegalTerms":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsHighlightLegalTermsClicked;
                        }
                        return false;

                    case "btnLinkShepSignals":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsLinkShepSignalsClicked;
                        }
                        return false;

                    case "btnAttorneys":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsAttorneysClicked;
                        }
                        return false;

                    case "btnLawfirms":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsLawFirmsClicked;
                        }
                        return false;

                    case "btnOrganizations":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsOrganizationsClicked;
                        }
                        return false;

                    case "btnJudges":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsJudgesClicked;
                        }
                        return false;

                    case "btnWordRake":
                        {
                            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
                            if (window != null) return window.IsWordRakeClicked;
                        }
                        return false;

                    // This toggle is reported unpressed whatever the window's state, and it needs
                    // no window lookup.
                    case "togglbtnPracticeAdvice":
                        return false;

                    // Unlisted Ids break out of the switch and reach the final return false.
                    default:
                        break;
                }
            }

            catch (Exception exception)
            {
                // The exception is logged and false is returned, so the method never throws to its
                // caller.
                AddInTrace.WriteException(exception);
                return false;
            }
            // This line is reached only through the default branch. Every listed case returns from
            // inside the switch.
            return false;
        }
        #endregion
    }
}
