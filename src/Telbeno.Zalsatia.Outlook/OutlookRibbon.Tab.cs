/*
 * Supports the Outlook add-in ribbon: it wraps citation lookup, runs tab-selection initialization
 * in the background, and reports doc-tools group visibility. When a tab is selected in a window
 * that has a context and no init worker is stored, a background worker waits for the office window
 * manager to initialize. It then checks the active inspector for pending WordRake suggestions. On
 * completion it flags the window and invalidates the WordRake buttons. The shared _initTabWorker
 * field is checked for null before starting and cleared when the worker finishes, so a new
 * initialization can only start after the previous one ends.
 */
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Outlook;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Word = Microsoft.Office.Interop.Word;
using Exception = System.Exception;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;


namespace Telbeno.Zalsatia.Outlook
{
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<DTCitations> GetDTCitations(dynamic wordDocumentInstance, dynamic telbenoDocument, DocumentOperation operation, ProgressFormViewModel progressScreen, Range selectedRange)
        {
            try
            {
                return FindDTCitations(wordDocumentInstance, telbenoDocument, operation, progressScreen, selectedRange);
            }
            catch (TelbenoAuthenticationException)
            {
                // A new authentication exception is thrown instead of the caught one, so callers
                // get the type but not the original stack trace.
                throw new TelbenoAuthenticationException();
            }
            catch (JobSubmissionServerException exception)
            {
                // Job-submission failures reach the caller rather than falling into the general
                // handler below.
                throw exception;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                // For any other failure callers must cope with a null list, not an empty one.
                return null;
            }
        }//GetDTCitations()

        [SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods")]
        public override bool TabSelected(IRibbonControl ctrl)
        {
            try
            {
                // A control without a context starts no background work and goes straight to the
                // base handling.
                bool isOutlookWindow = ctrl != null && ctrl.Context != null;
                if (isOutlookWindow && _initTabWorker == null)
                {
                    AsyncUtilities.CreateNewBackgroundWorker(ref _initTabWorker);
                    _initTabWorker.DoWork += new DoWorkEventHandler(InitTabBackgroundWorker_DoWork);
                    _initTabWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(InitTabBackgroundWorker_RunWorkerCompleted);
                    _initTabWorker.RunWorkerAsync(ctrl);
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                // On an exception the base tab-selection logic is skipped and false is returned.
                return false;
            }
            return base.TabSelected(ctrl);
        }

        private void InitTabBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            IRibbonControl ctrl = e.Argument as IRibbonControl;
            bool hasWordRakeSuggestions = false;
            dynamic inspector = ctrl.Context;

            ///Wait in the background until OfficeWindowManager.Current.IsInitialized is true.
            ///The thread yields, or sleeps for 10ms when no other thread is ready to run, and then checks again.
            while (!OfficeWindowManager.Current.IsInitialized)
            {
                if (Thread.Yield())
                {
                    continue;
                }
                Thread.Sleep(10);
            }

            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == Adaptation.FORMBUILDER_ADAPTATION
                || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == Adaptation.MEDLAW_ADAPTATION)
            {
                if (m_OutlookApp == null)
                {
                    // The Outlook application is taken from the inspector on first use and cached
                    // in the field for later selections.
                    this.m_OutlookApp = inspector.Application;
                }
                Inspector activeInspectorWhenChanged = m_OutlookApp.Application.ActiveInspector();

                if (activeInspectorWhenChanged != null)
                {
                    hasWordRakeSuggestions = this.HasPendingWordRakeSuggestion(activeInspectorWhenChanged);

                }
            }
            // The completed handler reads this anonymous object through dynamic, so these property
            // names must match the names it reads.
            e.Result = new { Ctrl = ctrl, WordRakeHasSuggestions = hasWordRakeSuggestions };
        }

        private void InitTabBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker field is still cleared on error, so the next tab selection can start a
            // fresh worker.
            if (e.Error != null)
            {
                AddInTrace.WriteException(e.Error);
                AsyncUtilities.ClearBackgroundWorker(ref _initTabWorker);
                return;
            }
            dynamic result = e.Result;
            IRibbonControl ctrl = result.Ctrl as IRibbonControl;
            bool hasWordRakeSuggestions = result.WordRakeHasSuggestions;

            IOfficeWindow customWindow = OfficeWindowManager.Current.GetOfficeWindow(Manager, ctrl.Context, false);
            // Only a positive result updates the window, so a false result leaves any earlier
            // WordRake flag as it was.
            if (hasWordRakeSuggestions && customWindow != null)
            {
                customWindow.IsWordRakeClicked = hasWordRakeSuggestions;
                this.InvalidateWordRakeButtons();
            }
            // Clearing the field here lets a later tab selection pass the null check and start
            // another initialization.
            AsyncUtilities.ClearBackgroundWorker(ref _initTabWorker);
        }

        public bool GetDocToolsGroupVisibility(IRibbonControl ctrl)
        {
            try
            {
                if (ctrl == null)
                    return false;

                // For a non-null control, visibility follows the DocTools entitlement, and any
                // exception hides the group by falling through to false.
                return Preferences.Current.TelbenoUserEntitlement.DocTools;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
            return false;
        }
    }//class
}//namespace
