using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Diagnostics;
using Telbeno.Zalsatia.Dialogs;
using Microsoft.Office.Core;
using System.Linq;
using Microsoft.Office.Tools.Outlook;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Helper;
using System.Diagnostics;
using System.Collections.Generic;
using Telbeno.Zalsatia.Ribbon;

namespace Telbeno.Zalsatia.Outlook
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// Represents the application's outlook pane extensibility.
    /// </summary>
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        #region Pinned Add-In Event Methods

        /// <summary>
        /// Represents the event that will be raised when the btnPinnedItem is clicked.
        /// </summary>
        /// <param name="ctrl">Represents the Ribbon control (Button) used to trigger the fired event.</param>
        public void OnPinnedItemClick(IRibbonControl ctrl, bool isPressed)
        {
            // Declared outside the try so the finally block can release them on every exit.
            Outlook.Inspector activeInspector = null;
            Outlook.MailItem selItem = null;
            try
            {
                /* Ensure OTP process is running. If Not, Raise an exception and call the lCE service to restart the process. */
                Process[] processes = Helpers.GetProcessesByName("OfficeTaskPaneUIService");

                /* If OTP process Not Exist */
                if (processes.Length == 0)
                {
                    /* Remove all the Office windows from the collection and create a new window */
                    Manager.RemoveOfficeWindow(ctrl.Context, false);
                }

                /* Check OTP for process status and return control */
                if (!Facade.ValidateAndOpenForms())
                {
                    /* Invalidate the ribbon control's state */
                    Invalidate(ctrl.Id);
                    return;
                }

                // Logged only after the task pane check passes, so aborted clicks are not recorded
                // as button clicks.
                var instrumentationValue = InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PinnedItemsButtonClick.ToString(),
                    string.Empty, OfficeAppType.OUTLOOK.ToString(), string.Empty);
                Instrumentation.Current.InstrumentLog(instrumentationValue);

                int pinnedItemCount = 0;
                Guid documentsManagerGuid;
                Outlook.PropertyAccessor oPropertyAccessor;
                string sGuid;

                Collection<PinnedItem> currentPinItems = null;

                /* Check if Guid is applied in accessor */
                if (GuidExists(m_OutlookApp))
                {
                    pinnedItemCount = 0;
                    // The item is taken from Outlook's active inspector, not from ctrl.Context.
                    activeInspector = m_OutlookApp.ActiveInspector();
                    selItem = activeInspector.CurrentItem as Outlook.MailItem;

                    if (selItem != null)
                    {
                        oPropertyAccessor = selItem.PropertyAccessor;
                        // The property holds the id as a GUID string; new Guid throws
                        // FormatException if the text is not a GUID.
                        sGuid = oPropertyAccessor.GetProperty(OutlookIdProperty);

                        /* Restore Guid from PA value */
                        documentsManagerGuid = new Guid(sGuid);

                        /* Check if any pinned items are there for that particular email */
                        currentPinItems = Manager.GetPinnedItems(documentsManagerGuid);

                        /* Count the pinned items */
                        if (currentPinItems != null)
                        {
                            pinnedItemCount = currentPinItems.Count;
                        }

                        // A mail with an id but no pinned items shows a warning, logs an error and
                        // resets the button instead of opening an empty list.
                        if (pinnedItemCount == 0)
                        {
                            MessageBox.Show(Resources.NoPinnedItemsFoundMsg, Resources.TelbenoNexisCaption,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            var instrumentationError = InstrumentationHelper.PrepareFunctionalityErrorData(
                            ErrorCategory.PinnedItemsButtonClick.ToString(), Resources.NoPinnedItemsFoundMsg, string.Empty, OfficeAppType.OUTLOOK.ToString());
                            Instrumentation.Current.InstrumentError(instrumentationError);

                            /* Invalidate the ribbon control's state */
                            Invalidate(ctrl.Id);

                            if (selItem != null && Marshal.IsComObject(selItem)) Marshal.ReleaseComObject(selItem);
                            return;
                        }

                        /* Update in memory variable if there are pinned items in Outlook */
                        if (!string.IsNullOrEmpty(selItem.ConversationIndex) &&
                            !Globals.OutlookAddIn.PinnedItemGuidsByConversationIndex.ContainsKey(selItem.ConversationIndex))
                        {
                            Globals.OutlookAddIn.PinnedItemGuidsByConversationIndex.Add(selItem.ConversationIndex, selItem.ConversationIndex);
                        }

                        if (selItem != null && Marshal.IsComObject(selItem)) Marshal.ReleaseComObject(selItem);
                    }
                }
                else
                {
                    // Without a stored id the same warning is shown and the toggle is reset.
                    MessageBox.Show(Resources.NoPinnedItemsFoundMsg, Resources.TelbenoNexisCaption, 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    /* Invalidate the ribbon control's state */
                    Invalidate(ctrl.Id);

                    return;
                }

                /* Retrieve the office window of the current context */
                IOfficeWindow window = Manager.GetOfficeWindow(ctrl.Context);

                // With no office window for the context, the click only logs and changes nothing.
                if (window != null)
                {
                    // Stored so GetPinnedItemToggle reports the same state on the next ribbon
                    // refresh.
                    window.IsPinnedItemsPressed = isPressed;

                    /* To the pinned list and set the focus to pinned items in the taskpane */
                    if (isPressed)
                        RibbonHelper.ExecuteShowPinnedItemList(window, true);
                    else
                        window.Notifier.PaneControl.RemoveList(Notifier.PinnedItemsTab);
                }
            }
            catch (TelbenoServiceException exception)
            {
                AddInTrace.WriteException(exception);
                var instrumentationError = InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.PinnedItemsButtonClick.ToString(),
                    exception.Message, exception.StackTrace, OfficeAppType.OUTLOOK.ToString());
                Instrumentation.Current.InstrumentError(instrumentationError);
            }
            finally
            {
                if (selItem != null)
                {
                    if (selItem != null && Marshal.IsComObject(selItem)) Marshal.ReleaseComObject(selItem);
                }

                if (activeInspector != null)
                {
                    if (activeInspector != null && Marshal.IsComObject(activeInspector)) Marshal.ReleaseComObject(activeInspector);
                }
            }
        }

        /// <summary>
        /// Invalidates the pinned item ribbon control's state.
        /// </summary>
        public void InvalidatePinnedItem()
        {            
            // The null check makes calls while no ribbon is set do nothing.
            if (m_ribbon != null)
            {
                // The id must match the control id in the ribbon markup, or no control is
                // refreshed.
                m_ribbon.InvalidateControl("btnPinnedItems");
            }
        }

        #endregion

        #region IRibbonExtensibility Members
        #region AttachedFile's ActionEvent


        /// <summary>
        /// Checks whether the OTP process (OfficeTaskPaneUIService) is not running.
        /// </summary>
        /// <returns>true if the OTP process is not running, else false</returns>
        private static bool IsOTPProcessMissing()
        {
            /* Ensure OTP process is running. If Not, Raise an exception and call the lCE service to restart the process. */
            Process[] processes = Helpers.GetProcessesByName("OfficeTaskPaneUIService");

            /* If OTP process Not Exist */
            if (processes.Length == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// handles attacher event and saves the file in the particular folder
        /// </summary>
        /// <param name="ctrl">attachment control</param>
        public string[] SaveAttachmentsToTempFolder(IRibbonControl ctrl)
        {
            // A null control gives null, the same result as finding nothing to save.
            if (ctrl == null) return null;

            // The field is reset so the application is taken from this control's context, not from
            // an earlier callback.
            m_OutlookApp = null;

            /* Collection allows each member of collection to be stored and theses members are set as parallel access 
             * which means all the members can be accessed on a single operation */
            List<Outlook.Attachments> collAttachments = new List<Outlook.Attachments>();

            /* To hold the reference to the current inspector object. 
             * This object holds all the item specific properties, events and methods*/
            Outlook.Inspector activeInspector = null;

            /* The mail item to which the attachments are added */
            Outlook.MailItem selItem = null;

            /* We need explorer to access the items and send the selected attachments as output to this current method so as to
             * call the PDF convertor and proceed with the conversion */
            Outlook.Explorer explorer = null;

            /* the final array of string objects to be sent inside which the pdf files will be converted. */
            string[] saveAsFileNames = null;

            try
            {
                if (ctrl.Context.Application != null)
                {
                    #region Context specifics

                    m_OutlookApp = ctrl.Context.Application as Outlook.Application;

                    if (m_OutlookApp != null)
                    {
                        // ActiveWindow, not ctrl.Context, decides between inspector and explorer
                        // handling.
                        var activeWindow = m_OutlookApp.ActiveWindow();

                        /* If context comes from an Inspector window (opened mail item) */
                        if (activeWindow is Outlook.Inspector)
                        {
                            activeInspector = (Outlook.Inspector)activeWindow;
                            var currentItem = activeInspector.CurrentItem;

                            // An inspector on a non-mail item returns null before anything is
                            // saved.
                            if (currentItem is Outlook.MailItem)
                            {
                                selItem = (Outlook.MailItem)currentItem;
                                collAttachments.Add(selItem.Attachments);
                            }
                            else return null;
                        }
                        /* If context comes from Explorer window (Ex: Inbox, Archive, Deletedfolder)*/
                        else if (activeWindow is Outlook.Explorer)
                        {
                            explorer = (Outlook.Explorer)activeWindow;
                            Outlook.Selection selection = explorer.Selection;
                            // Only MailItem entries in the selection contribute; other item types
                            // are skipped.
                            foreach (var item in selection)
                            {
                                if (item is Outlook.MailItem)
                                {
                                    /* Add each item's attachments to the collection */
                                    if (selItem != null && Marshal.IsComObject(selItem)) Marshal.ReleaseComObject(selItem);
                                    selItem = (Outlook.MailItem)item;
                                    collAttachments.Add(selItem.Attachments);
                                }
                            }

                            if (selection != null && Marshal.IsComObject(selection)) Marshal.ReleaseComObject(selection);
                        }
                    }

                    #endregion
                    
                    // Two passes over the same collections: the first sizes the result array, the
                    // second saves. Both apply the same pdf test, so the index stays within the
                    // array.
                    if (collAttachments.Count > 0)
                    {
                        /* variable to count the pdf files inside the collection */
                        int count = 0;

                        #region Get the PDF file count in Attachment collection
                        for (int l = 0; l < collAttachments.Count; l++)
                        {
                            /* Get the attachments from each mail item */
                            var outLookAttachments = collAttachments[l];

                            
                            // Outlook attachment collections are 1-based, so i runs from 1 to
                            // Count inclusive.
                            for (int i = 1; i <= outLookAttachments.Count; i++)
                            {
                                /* Set this as variable basis which only getting filename in where condition is an expensive operation hence retrieve it 
                                 * only once and use it whenever it requires */
                                string strFileName = outLookAttachments[i].FileName;
                                
                                /* If the title of the mail has some value then proceed to check for PDF else return null */
                                if (string.IsNullOrEmpty(strFileName))
                                {
                                    /* Title should be nullable cannot be empty as we are checking for file extensions which is basically split by "." */
                                    return null;
                                }

                                /* Get the file extension by splitting the particular file name thathas title with extensions */
                                var strSplit = strFileName.Split('.');

                                /* Find the length of the string array */
                                int lengthsplitarray = strSplit.Length;

                                /* Use the length variable to get the last index element in the array which is nothing but file extension type */
                                if (strSplit[lengthsplitarray - 1].ToLower(System.Globalization.CultureInfo.CurrentCulture) == "pdf")
                                {
                                    /* Keep on incrementing with "if condition" actually found to have pdf type among the attachments
                                     * which will be used to further to count the attachments filetitle */
                                    count++;
                                }
                            }
                        }
                        #endregion
                        #region Remove all Pdf files present in the temp directory

                        // Cleaning happens after counting and before saving; files that fail to
                        // delete stay in the folder and are handled by the rename loop below.
                        string sTempPdfFilesFolderPath = CreateOrCleanTempPdfFilesFolder();

                             #endregion


                        /* Assign a new array with a known length and this array should only have filenames of that particular selected file type i.e., PDF;
                         * For example if there are 4 attachments out of which 3 files are PDF by type, the below array will initiate a size of array to 3 and
                         * this array has only the filename of each pdf type among the attachments*/
                        saveAsFileNames = new string[count];

                        /* Variable to hold the current index of array */
                        int indexOfSaveAsFiles = 0;
                        // counter is not reset per file, so suffixes keep rising across the whole
                        // call.
                        int counter = 1;
                        
                         

                        #region Get the Pdf files storage path, and save entire collection file type of pdf separately in the temp folder location

                        /* This for each saves each attachment in different mail to the permanent storage location.
                         * To ensure only pdf type attachment will be saved to storage, the below "if condition" could be used */
                        for (int l = 0; l < collAttachments.Count; l++)
                        {
                            

                            /* Get the attachments from each mail item */
                            var outLookAttachments = collAttachments[l];
                            for (int i = 1; i <= outLookAttachments.Count; i++)
                            {
                                /* Set this as variable basis which only getting filename in where condition is an expensive operation hence retrieve it 
                                 * only once and use it whenever it requires */
                                string strFileName = outLookAttachments[i].FileName;

                                /* Covers compile inspection check only; Ideally should not be null as it is already checked for null above. */
                                if (string.IsNullOrEmpty(strFileName))
                                {
                                    /* Title should be nullable cannot be empty as we are checking for file extensions which is basically split by "." */
                                    return null;
                                }

                                /* Get the file extension by splitting the particular file name thathas title with extensions */
                                var strSplit = strFileName.Split('.');

                                /* Find the length of the string array */
                                int lengthsplitarray = strSplit.Length;

                                /* Has two clauses, one is to have the file extension in lower case, and store that file extension value in a variable; strExtension */
                                var strExtension = strSplit[lengthsplitarray - 1].ToLower(System.Globalization.CultureInfo.CurrentCulture);

                                /* Constructing Full path which include the permanent temp folder path and attachment title with extension */
                                var strConstructSaveAsFilePath = string.Empty;

                                /* If condition to check if the current mail item has pdf as file type in attachment */
                                if (strExtension == "pdf")
                                {
                                    /* Keep only the name part of the attachment title so the file is saved inside the temp folder */
                                    strFileName = GetAttachmentFileName(strFileName);

                                    /* Convert the title with extension as full file path with full path mentioned */
                                    strConstructSaveAsFilePath = sTempPdfFilesFolderPath + strFileName;

                                    /* Assign the converted full path into an array with proper indexes just to ensure file save operation doesn't fail.*/
                                    saveAsFileNames[indexOfSaveAsFiles] = strFileName;

                                    /* Condition check for filename and counter*/
                                    while (System.IO.File.Exists(strConstructSaveAsFilePath))
                                    {
                                        /* This is to handle the already existing pdf check for the file path and read of this process/function.*/
                                        saveAsFileNames[indexOfSaveAsFiles] = strFileName.Substring(0, (strFileName.Length - (strExtension.Length + 1))) + counter.ToString() + "." + strExtension;
                                        // Example: if "Report.PDF" already exists it becomes
                                        // "Report1.pdf" (the extension is written lowercased); if
                                        // that exists too, "Report2.pdf".
                                        strConstructSaveAsFilePath = sTempPdfFilesFolderPath + saveAsFileNames[indexOfSaveAsFiles];
                                        counter++;
                                    }

                                    if (!string.IsNullOrWhiteSpace(strConstructSaveAsFilePath))
                                    {
                                        /* Save the attachment to file path sent as string parameter */
                                        outLookAttachments[i].SaveAsFile(strConstructSaveAsFilePath);
                                    }

                                    /* This variable increment has to be here because ONLY if there is any file in PDF format in the list this variable increments and that filepath should be loaded in the saveAsFileNames 
                                     * variable and finally as an output sent back to the Ribbon's Convert method. */
                                    indexOfSaveAsFiles++;
                                }
                            }
                           
                            /* Release all attachment collection */

                            if (outLookAttachments != null && Marshal.IsComObject(outLookAttachments)) Marshal.ReleaseComObject(outLookAttachments);
                        }

                        /* Before releasing the older set assign the selected file names to the current program assignable variable */
                        Globals.OutlookAddIn.AttachedFileNames = saveAsFileNames;

                        #endregion
                    }
                }
            }
            catch (COMException ex)
            {
                // On a COM failure the method returns null and AttachedFileNames keeps its
                // previous value.
                AddInTrace.WriteException(ex);
                saveAsFileNames = null;
            }
            finally
            {
                /*Release COM Objects */
                if (explorer != null)
                {
                    // In the explorer case selItem is the last selected mail; earlier ones were
                    // released in the loop.
                    if (explorer != null && Marshal.IsComObject(explorer)) Marshal.ReleaseComObject(explorer);
                    explorer = null;
                }

                if (selItem != null)
                {
                    if (selItem != null && Marshal.IsComObject(selItem)) Marshal.ReleaseComObject(selItem);
                    selItem = null;
                }

                if (activeInspector != null)
                {
                    if (activeInspector != null && Marshal.IsComObject(activeInspector)) Marshal.ReleaseComObject(activeInspector);
                    activeInspector = null;
                }
            }

            // Null when no mail item was found or on failure; an empty array when mails were found
            // but held no pdf attachments.
            return saveAsFileNames;
        }

        /// <summary>
        /// Returns the part of an attachment title that follows the last directory or drive separator.
        /// </summary>
        /// <param name="fileName">The attachment title.</param>
        /// <returns>The file name without any directory or drive part.</returns>
        private static string GetAttachmentFileName(string fileName)
        {
            // ':' is included so a drive prefix is removed too: "C:\x\a.pdf" and "C:a.pdf" both
            // give "a.pdf".
            int index = fileName.LastIndexOfAny(new[] { '\\', '/', ':' });
            return index >= 0 ? fileName.Substring(index + 1) : fileName;
        }

        /// <summary>
        /// This method creates a temp folder for pdf attachment files, if the folder already present with pdf attachments it serves a function to find the pdf files and remove all the files of that type.
        /// </summary>
        /// <returns>The string as output which will return the location value of the local temp pdf attachment folder.</returns>
        private string CreateOrCleanTempPdfFilesFolder()
        {
            #region Remove all the PDF files if exists in the TempPdfFiles Folder and recreate the folder to store the converting attachment PDFFiles.

            string sTempPdfFilesFolderPath = Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TempPdfFiles\\";

            // Only files whose last dot segment is "pdf" are deleted; anything else in the folder
            // is kept.
            if (System.IO.Directory.Exists(sTempPdfFilesFolderPath))
            {
                var files = System.IO.Directory.GetFiles(sTempPdfFilesFolderPath);
                foreach (var item in files)
                {
                    if (item.Split('.').Last().ToLower(System.Globalization.CultureInfo.CurrentCulture) == "pdf")
                    {
                        try
                        {
                            /* Set the file to normal before deleting so that it avoids chance of exceptions to be
                             * generated if the file was set to read only */
                            System.IO.File.SetAttributes(item, System.IO.FileAttributes.Normal);

                            /* Delete the file */
                            System.IO.File.Delete(item);
                        }
                        catch (System.IO.IOException ex)
                        {
                            // An IOException is logged per file and skipped, so one locked file
                            // does not stop the cleanup.
                            AddInTrace.WriteException(ex);
                        }
                    }
                } 
            }
            else
            {
                // CreateDirectory also creates any missing parent folders.
                System.IO.Directory.CreateDirectory(sTempPdfFilesFolderPath);
            }
            return sTempPdfFilesFolderPath;
            #endregion
        }


        #endregion
        #endregion
    }
}
