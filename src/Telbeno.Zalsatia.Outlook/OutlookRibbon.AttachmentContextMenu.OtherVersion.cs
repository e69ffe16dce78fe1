/*
 * Adds Outlook ribbon callbacks for PDF attachments and for selected text in the message editor.
 * OnMenuPdfConvertClick first checks forms, logging and the converter. It then calls
 * SaveAttachmentsToTempFolder, which clears the temp PDF folder through
 * CreateOrCleanTempPdfFilesFolder and writes each PDF attachment of the current message or
 * Explorer selection there. The saved names go to the ConvertPdfsToMSWord dialog. Shared state
 * includes m_OutlookApp, IsPdfContextMenuVisible, m_FileFromContextMenu and
 * Globals.OutlookAddIn.AttachedFileNames, which SaveAttachmentsToTempFolder fills and the click
 * handler reads back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Text;
using System.Windows.Forms;
using LN.LMO.Shared.Contracts;
using LN.LMO.Shared.Contracts.Utility;
using LN.LMO.Shared.Contracts.ViewModels;
using Telbeno.LMO.Manager;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon;
using Office = Microsoft.Office.Core;
using System.Resources;
using System.Linq;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using System.Globalization;

namespace Telbeno.Zalsatia.Outlook
{
    [ComVisible(true)]
    public partial class OutlookRibbon : AbstractRibbon, Office.IRibbonExtensibility, IRibbon, IDisposable
    {
        /// <summary>
        /// Collects Attachments collections from the open message (Inspector window) or from every
        /// MailItem in the Explorer selection, then saves each PDF into the temp folder and returns
        /// the saved file names without directories. Returns null when the control is null, no
        /// collection was found, the inspected item is not a MailItem, an attachment name is empty,
        /// the folder can't be prepared, or a COMException occurs. An array with no entries means
        /// mail items were found but none had a PDF attachment.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "filenames")]
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider")]
        public string[] SaveAttachmentsToTempFolder(Office.IRibbonControl ctrl)
        {
            if (ctrl == null) { return null; }
            // The field is reset so the application comes from this control's context;
            // ContextMenuGetEnabled reuses the same field when it is set.
            m_OutlookApp = null;
            List<Attachments> listAttachments = new List<Attachments>();
            Inspector itemInspector = null;
            MailItem itemIn = null;
            Explorer explorer = null;
            string[] filenames = null;
            try
            {
                if (ctrl.Context.Application != null)
                    m_OutlookApp = ctrl.Context.Application as Microsoft.Office.Interop.Outlook.Application;
                    
                if (m_OutlookApp != null)
                {
                    // ActiveWindow yields an Inspector for a single opened item or an Explorer for
                    // a folder view; any other window leaves the list empty, and the count check
                    // below returns null.
                    dynamic oWindow = m_OutlookApp.ActiveWindow();
                    if (oWindow is Inspector)
                    {
                        itemInspector = oWindow as Inspector;
                        var currentItem = itemInspector.CurrentItem;
                        if (currentItem is MailItem)
                        {
                            itemIn = (MailItem)currentItem;
                            listAttachments.Add(itemIn.Attachments);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (oWindow is Explorer)
                    {
                        explorer = oWindow as Explorer;
                        Microsoft.Office.Interop.Outlook.Selection selection = explorer.Selection;
                        // Only MailItem entries contribute; the previous itemIn is released before
                        // it is replaced, so only the last one is left for the finally block.
                        foreach (var currentItem in selection)
                        {
                            if (currentItem is MailItem)
                            {
                                if (itemIn != null && Marshal.IsComObject(itemIn)) Marshal.ReleaseComObject(itemIn);
                                itemIn = (MailItem)currentItem;
                                listAttachments.Add(itemIn.Attachments);
                            }
                        }
                        if (selection != null && Marshal.IsComObject(selection)) Marshal.ReleaseComObject(selection);
                    }
                }
                

                if (listAttachments.Count <= 0) { return null; }

                // The first pass only sizes the result array: attachments "a.pdf", "b.PDF" and
                // "c.docx" give a count of 2. A name with no dot, such as "readme", splits into
                // one element that is compared whole.
                int totalAttachmentCount = 0;

                foreach (var attachment in listAttachments)
                {
                    // Outlook Attachments collections are 1-based, so i runs from 1 to Count
                    // inclusive.
                    for (int i = 1; i <= attachment.Count; i++)
                    {
                        string filename = attachment[i].FileName;

                        if (string.IsNullOrEmpty(filename)) { return null; }

                        string[] fileArray = filename.Split('.');
                        int fileArrayLength = fileArray.Length;

                        if (fileArray[fileArrayLength - 1].ToLower(CultureInfo.CurrentCulture) == "pdf") { totalAttachmentCount++; }
                    }
                }

                filenames = new string[totalAttachmentCount];
                int pdfIndex = 0;
                // Existing PDFs in the folder are deleted here, so the collision loop below mostly
                // handles duplicate names within this batch or files that could not be deleted.
                string activeDir = CreateOrCleanTempPdfFilesFolder();
                if (activeDir == null) { return null; }

                // The suffix counter is shared by all attachments and never reset, so two "r.pdf"
                // followed by two "s.pdf" are saved as r.pdf, r1.pdf, s.pdf and s2.pdf.
                int sameNameCount = 1;

                foreach (var attachment in listAttachments)
                {
                    for (int i = 1; i <= attachment.Count; i++)
                    {
                        string filename = attachment[i].FileName;

                        if (string.IsNullOrEmpty(filename)) { return null; }

                        // Path.GetFileName strips any directory part so the file lands directly in
                        // activeDir.
                        filename = Path.GetFileName(filename);

                        if (string.IsNullOrEmpty(filename)) { return null; }

                        string[] fileArray = filename.Split('.');
                        int fileArrayLength = fileArray.Length;
                        string fileExtension = fileArray[fileArrayLength - 1].ToLower(CultureInfo.CurrentCulture);

                        string filePathOnDisk = string.Empty;

                        if (fileExtension == "pdf")
                        {
                            // activeDir already ends with a backslash, so plain concatenation
                            // forms the full path.
                            filePathOnDisk = activeDir + filename;

                            filenames[pdfIndex] = filename;

                            while (File.Exists(filePathOnDisk))
                            {
                                // Rebuilds the name from the base without its extension plus the
                                // counter, e.g. "report.pdf" with sameNameCount 1 becomes
                                // "report1.pdf"; the extension is written lowercase, and the loop
                                // repeats until the path is unused.
                                filenames[pdfIndex] = (filename.Substring(0, filename.Length - (fileExtension.Length + 1))) + sameNameCount + "." + fileExtension;
                                filePathOnDisk = activeDir + filenames[pdfIndex];
                                sameNameCount++;
                            }

                            if (!string.IsNullOrWhiteSpace(filePathOnDisk))
                            {
                                attachment[i].SaveAsFile(filePathOnDisk);
                            }
                            // pdfIndex advances with the same extension test as the counting pass,
                            // so both passes must see the same attachments for the array to be
                            // filled exactly.
                            pdfIndex++;
                        }
                    }

                    // Each Attachments collection is released once its PDFs are saved.
                    Marshal.ReleaseComObject(attachment);
                }

                // The same array is published on the add-in so the click handler can pass it to
                // the conversion dialog as FileNames.
                Globals.OutlookAddIn.AttachedFileNames = filenames;
            }
            catch (COMException exception)
            {
                // Only COM failures are logged and turned into a null result; other exception
                // types propagate to the caller.
                AddInTrace.WriteException(exception);
                filenames = null;
            }
            finally
            {
                // Releases the explorer, the last MailItem kept in itemIn and the inspector
                // obtained above.
                if (explorer != null)
                {
                    Marshal.ReleaseComObject(explorer);
                }
                if (itemIn != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(itemIn);
                }
                if (itemInspector != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(itemInspector);
                }
            }
            return filenames;
        }

        /// <summary>
        /// Returns the temp PDF folder path with a trailing backslash, creating the folder if
        /// absent, or else deleting every file whose last dot-separated part is "pdf" in any letter
        /// case. A file that fails with IOException is logged and left in place; any other
        /// exception is logged and makes the method return null.
        /// </summary>
        private static string CreateOrCleanTempPdfFilesFolder()
        {
            try
            {
                string activeDir = CommonFunctions.GetTempPdfLocation() + "\\";
                if (Directory.Exists(activeDir))
                {
                    string[] filenames = Directory.GetFiles(activeDir);

                    foreach (string file in filenames)
                    {
                        if (file.Split('.').Last().ToLower(CultureInfo.CurrentCulture) == "pdf")
                        {
                            try
                            {
                                // Resetting the attributes to Normal clears read-only, which would
                                // otherwise make File.Delete fail.
                                File.SetAttributes(file, FileAttributes.Normal);
                                File.Delete(file);
                            }
                            catch (IOException exception)
                            {
                                AddInTrace.WriteException(exception);
                            }
                        }
                    }
                }
                else
                {
                    Directory.CreateDirectory(activeDir);
                }

                return activeDir;
            }
            catch (System.Exception exception)
            {
                AddInTrace.WriteException(exception);
                return null;
            }
        }

        /// <summary>
        /// getVisible callback for the attachment context menu: it is visible only when every
        /// selected attachment's last dot-separated part is "pdf", the user's entitlement allows
        /// PDF import and the PDF converter is installed. IsPdfContextMenuVisible carries the
        /// selection result into the final try block.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "item")]
        public bool ContextMenuAttachmentGetVisible(Office.IRibbonControl ctrl)
        {
            if (ctrl != null)
            {
                AttachmentSelection att = ctrl.Context as AttachmentSelection;

                if (att.Count < 1) { return false; }

                string activeDir = CommonFunctions.GetTempPdfLocation() + "\\";
                if (!File.Exists(activeDir))
                {
                    Directory.CreateDirectory(activeDir);
                }

                // Returns false at the first empty or non-PDF name; each attachment is released
                // after it is checked, whether it passes or not.
                for (int i = 1; i <= att.Count; i++)
                {
                    Attachment attachmentInSelection = att[i];
                    string filename = attachmentInSelection.FileName;

                    if (string.IsNullOrEmpty(filename)) { return false; }

                    string[] fileArray = filename.Split('.');
                    int fileArrayLength = fileArray .Length;

                    if (fileArray[fileArrayLength - 1].ToLower(CultureInfo.CurrentCulture) != "pdf")
                    {

                        IsPdfContextMenuVisible = false;

                        System.Runtime.InteropServices.Marshal.ReleaseComObject(attachmentInSelection);
                        attachmentInSelection = null;
                        return false;
                    }

                    IsPdfContextMenuVisible = true;

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(attachmentInSelection);
                    attachmentInSelection = null;
                }

                if (att.Count == 1)
                {
                    // For a single selected attachment its name is kept in m_FileFromContextMenu
                    // for use by other members of the class.
                    m_FileFromContextMenu = att[1].FileName;

                    string[] fileArray = m_FileFromContextMenu.Split('.');
                    int fileArrayLength = fileArray.Length;

                    if (fileArray[fileArrayLength - 1].ToLower(CultureInfo.CurrentCulture) != "pdf")
                    {
                        IsPdfContextMenuVisible = false;

                        System.Runtime.InteropServices.Marshal.ReleaseComObject(att);
                        att = null;
                        return false;
                    }

                    IsPdfContextMenuVisible = true;
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(att);
                att = null;
            }

            try
            {
                // A null control skips the selection checks above and ends here with false.
                if (ctrl == null) { return false; }

                if (!Preferences.Current.TelbenoUserEntitlement.PDFImport || !PDFManager.IsPdfConverterInstalled())
                { return false; }

                return IsPdfContextMenuVisible;
            }
            catch (System.Exception exception)
            {
                AddInTrace.WriteException(exception);
                return false;
            }
        }

        /// <summary>
        /// Click handler for the PDF-to-Word menu item: it checks forms through Client.Facade, logs
        /// instrumentation, prepares the temp folder and confirms the converter is installed. After
        /// activating PDFManager it saves the PDF attachments and opens ConvertPdfsToMSWord with
        /// their names.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "ctrl")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void OnMenuPdfConvertClick(Office.IRibbonControl ctrl)
        {
            if (ctrl == null) { return; }

            try
            {
                if (!Client.Facade.ValidateAndOpenForms()) { return; }

                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(Common.InstrumentationFunctionality.ConvertPdfToMSWordContextMenuItem.ToString(), InstrumentationCategory.LmoFeatures.ToString(), OfficeAppType.OutlookAddIn.ToString(), null, null, null, null, null));

                // The returned path is not used here; SaveAttachmentsToTempFolder cleans the
                // folder again and takes the path itself.
                CreateOrCleanTempPdfFilesFolder();

                if (!PDFManager.IsPdfConverterInstalled())
                {

                    MessageBox.Show(CommonFunctions.GetFromResource("PdfConverterNotInstalledMsg"),
                         CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error,
                         MessageBoxDefaultButton.Button1, 0);
                    return;
                }

                PDFManager.Activate();

                string[] filenames = SaveAttachmentsToTempFolder(ctrl);

                // Null means no mail item or attachments, or a failure, and ends silently; an
                // empty array passes on to the warning below.
                if (filenames == null) { return; }

                var oFileDetails = new List<string>();

                foreach (var name in filenames)
                {
                    oFileDetails.Add(name);
                }

                if (oFileDetails.Count <= 0)
                {
                    MessageBox.Show(Resources.NoPdfSelected, CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                    return;
                }

                // FileNames is set from the add-in global, which SaveAttachmentsToTempFolder set
                // to the same array it just returned.
                new ConvertPdfsToMSWord(oFileDetails) { FileNames = Globals.OutlookAddIn.AttachedFileNames }.ShowDialog();

            }
            catch (InvalidOperationException invalidOpProcessEx)
            {
                // Only these three exception types are reported to the user; any other exception
                // leaves this handler.
                MessageBox.Show("Error: Process failed to start. Original error: " + invalidOpProcessEx.Message, "telbeno",
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            }
            catch (FileNotFoundException fileNotFoundEx)
            {
                MessageBox.Show("Error: Could not read file from disk. Original error: " + fileNotFoundEx.Message, "telbeno",
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            }
            catch (SecurityException securityEx)
            {
                MessageBox.Show("Error: Use do not have appropriate permission. Original error: " + securityEx.Message, "telbeno",
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            }
        }

        /// <summary>
        /// Writes filelist.txt in Windows-1252 with a [FILES] header, Count=n, Delete=1 and one
        /// numbered, quoted path per file. For files "a.pdf" and "b.pdf" in "C:\T\" the entries are
        /// 1="C:\T\a.pdf" and 2="C:\T\b.pdf". activeDir is joined to file names without a
        /// separator, so it needs a trailing backslash. Exceptions are logged and swallowed.
        /// </summary>
        public void createTxtFile(string[] files, string activeDir)
        {
            try
            {
                if (files == null || string.IsNullOrWhiteSpace(activeDir)) { return; }

                int count = files.Length;
                if (File.Exists(activeDir + "\\filelist.txt"))
                { File.Delete(activeDir + "\\filelist.txt"); }

                // append is false, so any existing list at this path is overwritten rather than
                // extended.
                using (StreamWriter textWriter = new StreamWriter(activeDir + "filelist.txt", false, Encoding.GetEncoding(1252)))
                {
                    textWriter.WriteLine("[FILES]");
                    textWriter.WriteLine("Count=" + count);
                    textWriter.WriteLine("Delete=1");
                    int counter = 1;
                    foreach (var file in files)
                    {
                        textWriter.WriteLine(counter + "=\"" + activeDir + file + "\"");
                        counter++;
                    }
                    textWriter.Flush();
                }

            }
            catch (System.Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// getEnabled callback: true only when the ribbon tab is selected and the Word editor
        /// selection is a non-empty range whose text is not null and is not a single-character
        /// selection in a document holding inline shapes. The document comes from the first
        /// selected mail item in Explorer mode, otherwise from the active inspector. Only
        /// TelbenoServiceException is caught.
        /// </summary>
        public bool ContextMenuGetEnabled(Office.IRibbonControl ctrl)
        {
            object objCtrl = ctrl.Context;

            Inspector inspector = null;

            if (objCtrl == null)
                return false;

            try
            {
                bool isEnabled = true;
                if (!AbstractRibbon.tabselected)
                    return false;

                Microsoft.Office.Interop.Outlook.Explorer activeExplorer = objCtrl as Microsoft.Office.Interop.Outlook.Explorer;

                List<MailItem> selectedMailItem = this.GetSelectedMailItemsInExplorerMode(ctrl);

                // An Explorer context with no selected mail items disables the control.
                if (activeExplorer != null && selectedMailItem == null)
                    return false;

                Microsoft.Office.Interop.Word.Document doc = null;
                if (selectedMailItem != null && selectedMailItem.Count > 0)
                {
                    inspector = (selectedMailItem.FirstOrDefault()).GetInspector;
                    doc = inspector.WordEditor as Microsoft.Office.Interop.Word.Document;
                }
                else
                {
                    // m_OutlookApp is reused when already set, for example by
                    // SaveAttachmentsToTempFolder; otherwise it is read late-bound from the
                    // context's Application property.
                    if (m_OutlookApp == null)
                        m_OutlookApp = ((Microsoft.Office.Interop.Outlook.Application)(((dynamic)objCtrl).Application));

                    doc = m_OutlookApp.ActiveInspector().WordEditor as Microsoft.Office.Interop.Word.Document;
                }
                // Start equal to End is a caret with nothing selected.
                if (doc.Application.Selection.Start == doc.Application.Selection.End)
                {
                    isEnabled = false;
                }
                if (doc.Application.Selection.InlineShapes.Count != 0 && doc.Application.Selection.Characters.Count == 1)
                {
                    isEnabled = false;
                }

                //to check if document contains inlineShape
                if (doc.Application.Selection.Document.InlineShapes.Count != 0 && doc.Application.Selection.Characters.Count == 1)
                {
                    isEnabled = false;
                }

                //if current selection contains updatable field whole field is selected (it excludes if selection has only inlineShape), doc.Application.Selection.Text can't be null
                if (doc.Application.Selection.Range.Text == null)
                {
                    isEnabled = false;
                }

                return isEnabled;
            }
            catch (TelbenoServiceException exception)
            {
                AddInTrace.WriteException(exception);
                return false;
            }
            finally
            {
                // Closes the inspector obtained through GetInspector for the first selected item,
                // discarding changes.
                if (inspector != null)
                {
                    inspector.Close(OlInspectorClose.olDiscard);
                    inspector = null;
                }
            }
        }
    }
}
