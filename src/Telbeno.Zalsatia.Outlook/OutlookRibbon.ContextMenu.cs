/*
 * Provides Outlook ribbon context-menu callbacks. One callback decides whether a PDF-conversion
 * entry is shown for selected attachments, and another runs the conversion workflow. A helper
 * writes a numbered file-list text file, and two callbacks enable text entries based on the Word
 * editor selection in the active inspector. The visibility callback stores its results in the
 * shared members IsPdfContextMenuVisible and m_FileFromContextMenu. The click handler validates
 * forms, logs instrumentation, prepares the temp folder, checks the converter, saves attachments
 * and then opens the conversion dialog. The progress-bar handlers pass an object carrying
 * Researcher and IsPressed from DoWork to WorkCompleted, and they detach themselves when done.
 */
using Microsoft.Office.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Threading;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Common;
using  Telbeno.Zalsatia.Ribbon;
using  Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Logger;
using Office = Microsoft.Office.Core;

namespace Telbeno.Zalsatia.Outlook
{
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        /// <summary>
        /// Ribbon getVisible callback. It returns true only when ctrl is non-null, every selected
        /// attachment name ends in "pdf" (case-insensitive), and UserEntitlement is not exactly
        /// "Law School". As a side effect, a single selected PDF is copied to the temp folder.
        /// </summary>
        public bool ContextMenuAttachmentGetVisible(Office.IRibbonControl ctrl)
        {
            
                if (ctrl != null)
                {
                    Microsoft.Office.Interop.Outlook.AttachmentSelection objAttachmentSelection = ctrl.Context as Microsoft.Office.Interop.Outlook.AttachmentSelection;
                    if (objAttachmentSelection.Count < 1) { return false; }

                    // The temp folder is created on demand so that SaveAsFile below has a target
                    // directory.
                    string sTempPdfFolder = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + @"TempPdfFiles\";

                    if (!File.Exists(sTempPdfFolder))
                    {
                        Directory.CreateDirectory(sTempPdfFolder);
                    }


                    // Outlook collections are 1-based, so indexing runs from 1 to Count. The first
                    // non-PDF attachment returns false at once. The extension is the last segment
                    // after splitting on '.': "report.final.PDF" gives "PDF", which lowercases to
                    // "pdf" and passes, while "README" has only one segment, "readme", and fails.
                    for (int i = 1; i <= objAttachmentSelection.Count; i++)
                    {
                        Microsoft.Office.Interop.Outlook.Attachment objAttachment = objAttachmentSelection[i];
                        string sTempFileName = objAttachment.FileName;
                        if (string.IsNullOrEmpty(sTempFileName))
                        { return false; }

                        string[] filesplit = sTempFileName.Split('.');
                        int splitlength = filesplit.Length;
                        if (filesplit[splitlength - 1].ToLower(CultureInfo.CurrentCulture) != "pdf")
                        {
                            IsPdfContextMenuVisible = false;
                            // Each attachment's COM reference is released inside the iteration, so
                            // no Outlook object is held after the callback.
                            if (objAttachment != null && Marshal.IsComObject(objAttachment)) Marshal.ReleaseComObject(objAttachment);
                            objAttachment = null; return false;
                        }


                        // The flag is set true on every PDF, so after the loop it is true only if
                        // all attachments passed.
                        IsPdfContextMenuVisible = true;
                        if (objAttachment != null && Marshal.IsComObject(objAttachment)) Marshal.ReleaseComObject(objAttachment);
                        objAttachment = null;

                    }

                    // With exactly one attachment, the check repeats and the file is saved.
                    // m_FileFromContextMenu ends up holding the temp copy's full path, for example
                    // the user folder path followed by TempPdfFiles\a.pdf.
                    if (objAttachmentSelection.Count == 1)
                    {
                        m_FileFromContextMenu = objAttachmentSelection[1].FileName;
                        string[] filesplit = m_FileFromContextMenu.Split('.');
                        int splitlength = filesplit.Length;
                        if (filesplit[splitlength - 1].ToLower(CultureInfo.CurrentCulture) != "pdf")
                        {
                            IsPdfContextMenuVisible = false;
                            if (objAttachmentSelection != null && Marshal.IsComObject(objAttachmentSelection)) Marshal.ReleaseComObject(objAttachmentSelection);
                            objAttachmentSelection = null;
                            return false;
                        }
                        IsPdfContextMenuVisible = true;

                        // Path.GetFileName strips any directory part from the attachment name
                        // before it is combined with the temp folder.
                        string sAttachmentFileName = Path.GetFileName(objAttachmentSelection[1].FileName);
                        m_FileFromContextMenu = Path.Combine(sTempPdfFolder, sAttachmentFileName);
                        // The copy is written every time Outlook evaluates visibility, overwriting
                        // any earlier copy with the same name.
                        objAttachmentSelection[1].SaveAsFile(m_FileFromContextMenu);

                    }

                    // The selection's COM reference is released on the success path.
                    if (objAttachmentSelection != null && Marshal.IsComObject(objAttachmentSelection)) Marshal.ReleaseComObject(objAttachmentSelection);
                    objAttachmentSelection = null;
                }
                    // This null check runs after the block, so a null ctrl skips all work and
                    // yields false.
                    if (ctrl == null)
                    { return false; }
                    if (UserEntitlement == "Law School")
                    { return false; }
                    // When ctrl is non-null and nothing returned earlier, the flag reflects this
                    // call's checks.
                    return IsPdfContextMenuVisible;
                
                }



        /// <summary>
        /// Click handler. It returns early on a null ctrl or when ValidateAndOpenForms reports
        /// failure.
        /// </summary>
        public void OnMenuPdfConvertClick(Office.IRibbonControl ctrl)
        {
            if (ctrl == null) { return; }
            // Only these three exception types are caught and shown in message boxes; any other
            // exception propagates to the caller.
            try
            {
                if (!Client.Facade.ValidateAndOpenForms())
                {
                    return;
                }

                Diagnostics.Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ResearchwithTelbeno.ToString(), InstrumentationCategory.PDFconversion.ToString(), OfficeAppType.Outlook.ToString(), null));


                // The temp folder is prepared before SaveAttachmentsToTempFolder writes into it,
                // and before the converter check.
                this.CreateOrCleanTempPdfFilesFolder();


                // A missing converter shows an error and stops; otherwise the converter is
                // activated before any files are handled.
                if (!PDFManager.IsPdfConverterInstalled())
                {
                    MessageBox.Show(
                        "Pdf converter is not installed on your system.",
                        TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }
                else
                {
                    PDFManager.Activate();
                }

                // A null result ends the handler silently, while an empty array falls through to
                // the NoPdfSelected message.
                string[] attachedFiles = this.SaveAttachmentsToTempFolder(ctrl);

                if (attachedFiles == null)
                    return;
                List<string> pdfFiles = new List<string>();

                foreach (string fileName in attachedFiles)
                {
                    pdfFiles.Add(fileName);
                }
                if (pdfFiles.Count > 0)
                {
                    // The dialog receives the saved paths plus the add-in's AttachedFileNames.
                    // ShowDialog is modal, so the handler returns only after the dialog closes.
                    ConvertPdfsToMSWord pdfWin = new ConvertPdfsToMSWord(pdfFiles);

                    pdfWin.FileNames = Globals.OutlookAddIn.AttachedFileNames;
                    pdfWin.ShowDialog();
                }
                else
                {
                    MessageBox.Show(
                        Telbeno.Zalsatia.Ribbon.Resources.NoPdfSelected,
                        Telbeno.Zalsatia.Ribbon.Resources.ZalsaRenCaption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                }

            }
            catch (InvalidOperationException ioe)
            { MessageBox.Show("Error: Process failed to start. Original error: " + ioe.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("Telbeno"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
            catch (FileNotFoundException fnfe)
            { MessageBox.Show("Error: Could not read file from disk. Original error: " + fnfe.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("Telbeno"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
            catch (System.Security.SecurityException se)
            { MessageBox.Show("Error: Use do not have appropriate permission. Original error: " + se.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("Telbeno"), MessageBoxButtons.OK, MessageBoxIcon.Error); }
            }

        /// <summary>
        /// Writes filelist.txt in Windows-1252 encoding: a [FILES] header, Count, Delete=1, then
        /// one numbered, quoted path per file. For example, activeDir "C:\t\" and files
        /// {"a.pdf","b.pdf"} give Count=2, 1="C:\t\a.pdf" and 2="C:\t\b.pdf". Null files or a blank
        /// activeDir write nothing.
        /// </summary>
        public void createTxtFile(string[] files, string activeDir)
        {
            if (files == null || string.IsNullOrWhiteSpace(activeDir))
                return;
            var count = files.Length;
            if (File.Exists(activeDir + @"\filelist.txt"))
                File.Delete(activeDir + @"\filelist.txt");
            // Paths are built by plain concatenation, so activeDir needs a trailing separator. The
            // false append flag overwrites any existing file.
            using (var sw = new StreamWriter(activeDir + @"filelist.txt", false, Encoding.GetEncoding(1252)))
            {
                sw.WriteLine("[FILES]");
                sw.WriteLine("Count=" + count);
                sw.WriteLine("Delete=1");
                int i = 1;
                foreach (var uri in files)
                {
                    sw.WriteLine(i + "=\"" + activeDir + uri + "\"");
                    i++;
                }
                sw.Flush();
            }
        }

       

        /// <summary>
        /// Enabled callback. It returns false for explorer contexts, an empty selection (Start
        /// equals End), a one-character selection when inline shapes exist, or null range text.
        /// Only TelbenoServiceException is caught; it is logged and treated as disabled.
        /// </summary>
        public bool ContextMenuGetEnabled(Office.IRibbonControl ctrl)
        {
            object context = ctrl.Context;
            if (context == null)
                return false;
            try
            {
                var isEnable = true;
                var explorer = context as Microsoft.Office.Interop.Outlook.Explorer;
                if (explorer != null)
                {
                    return false;
                }

				// m_OutlookApp is fetched once through late binding from the first non-explorer
				// context and is reused by later calls.
				if (m_OutlookApp == null)
					m_OutlookApp = ((dynamic)context).Application;

                // The active inspector's WordEditor is the Word document of the item being edited.
                var oDocItem = m_OutlookApp.ActiveInspector().WordEditor as Microsoft.Office.Interop.Word.Document;
                if (oDocItem.Application.Selection.Start == oDocItem.Application.Selection.End)
                {
                    isEnable = false;
                }
                if (oDocItem.Application.Selection.InlineShapes.Count != 0 && oDocItem.Application.Selection.Characters.Count == 1)
                {
                    isEnable = false;
                }
                // Because this check is document-wide, a one-character selection disables the
                // entry whenever the document contains any inline shape.
                if (oDocItem.Application.Selection.Document.InlineShapes.Count != 0 && oDocItem.Application.Selection.Characters.Count == 1)
                {
                    isEnable = false;
                }
                if (oDocItem.Application.Selection.Range.Text == null)
                {
                    isEnable = false;
                }
                return isEnable;
            }
            catch(TelbenoServiceException se)
            {
                //log only service exception without crashing word application
                AddInTrace.WriteException(se);
                return false;
            }
            
        }

        /// <summary>
        /// Applies the same checks as ContextMenuGetEnabled, and additionally disables the entry
        /// when the "Outlook.Application" ProgID is not registered.
        /// </summary>
        public bool ContextMenuFeedbackGetEnabled(Office.IRibbonControl ctrl)
        {
            object context = ctrl.Context;
            if (context == null)
                return false;
            try
            {
                var isEnable = true;
                var explorer = context as Microsoft.Office.Interop.Outlook.Explorer;
                if (explorer != null)
                {
                    return false;
                }

                if (m_OutlookApp == null)
                    m_OutlookApp = ((dynamic)context).Application;

                var oDocItem = m_OutlookApp.ActiveInspector().WordEditor as Microsoft.Office.Interop.Word.Document;
                if (oDocItem.Application.Selection.Start == oDocItem.Application.Selection.End)
                {
                    isEnable = false;
                }
                if (oDocItem.Application.Selection.InlineShapes.Count != 0 && oDocItem.Application.Selection.Characters.Count == 1)
                {
                    isEnable = false;
                }
                if (oDocItem.Application.Selection.Document.InlineShapes.Count != 0 && oDocItem.Application.Selection.Characters.Count == 1)
                {
                    isEnable = false;
                }
                if (oDocItem.Application.Selection.Range.Text == null)
                {
                    isEnable = false;
                }

                // The single-argument GetTypeFromProgID returns null, rather than throwing, when
                // the ProgID is unknown.
                Type objClassType = Type.GetTypeFromProgID("Outlook.Application");
                if (objClassType == null)
                {
                    isEnable = false;
                }

                return isEnable;
            }
            catch (TelbenoServiceException se)
            {
                //log only service exception without crashing word application
                AddInTrace.WriteException(se);
                return false;
            }

        }



        /// <summary>
        /// Background-work handler. It reads Researcher and IsPressed from the dynamic argument,
        /// runs ExecuteAnalyze with the bar's worker, and returns the same values in e.Result for
        /// WorkCompleted to read.
        /// </summary>
        private void ProgressBar_DoWork(object sender, DoWorkEventArgs e)
        {
            MarqueeProgressBar worker = (MarqueeProgressBar)sender;
            dynamic dContext = e.Argument;
            Client.OfficeWindow officeWindow = dContext.Researcher;

            bool isPressed = dContext.IsPressed;

            Client.RibbonHelper.ExecuteAnalyze(officeWindow, true, worker.worker, null);
            e.Result = new
                { Researcher = officeWindow, IsPressed = isPressed };
        }


        private void ProgressBar_WorkCompleted(object sender, RunWorkerCompletedEventArgs
            e)
        {
            MarqueeProgressBar progressBar = null;
            // RunWorkerCompletedEventArgs.Result throws when Error is set or the work was
            // cancelled, so in those cases the context is read from the progress bar's Argument
            // instead.
            dynamic dContext = e.Error != null || e.Cancelled ? ((MarqueeProgressBar)sender).Argument : e.Result;
            Client.OfficeWindow officeWindow = dContext.Researcher;
            try
            {
                progressBar = (MarqueeProgressBar)sender;
                //If there has been some exception, rethrow it
                if (e.Error != null)
                {
                    // The error is rethrown with its message and inner exception; the finally
                    // block still runs before it propagates.
                    throw new Exception(e.Error.Message, e.Error.InnerException);
                }

                // Check to see if the background process was stopped
                if (e.Cancelled || progressBar.CancelToken.IsCancellationRequested)
                {
                    // After a cancellation, the window's cancel and background flags are reset
                    // only when the notifier recorded a cancel click.
                    if (officeWindow.Notifier.IsCancelClicked)
                        {
                            officeWindow.Notifier.IsCancelClicked = false;
                            officeWindow.IsBackgroundClicked = false;
                        }

                }
            }
            finally
            {
                // On every path, both handlers are detached and the bar is closed, so this bar
                // instance cannot invoke them again.
                progressBar.DoWork -= new
                    MarqueeProgressBar.DoWorkEventHandler(ProgressBar_DoWork);
                progressBar.WorkCompleted -= new
                    MarqueeProgressBar.RunWorkerCompletedEventHandler(ProgressBar_WorkCompleted);
                progressBar.Close();
            }
        }
    }
}
