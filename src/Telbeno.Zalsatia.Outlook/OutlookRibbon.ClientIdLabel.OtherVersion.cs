/*
 * Decides whether a PDF-conversion ribbon control is enabled by checking the selected or open mail
 * item for an attachment whose name ends in .pdf, and updates two buttons on a CommandBar toolbar
 * of the active explorer. Both toolbar methods find their button the same way. They reuse or fetch
 * the running Outlook application into m_OutlookApp, get the toolbar by a caption read from
 * resources, and then search it for a tag read from TelbenoConfiguration.xml in the user folder.
 * The toolbar and the buttons found are kept in fields, and every failure is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Ribbon;
using LN.ZALSATIA.Shared.Contracts.Data;
using Microsoft.Office.Core;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Interop.Outlook;

namespace Telbeno.Zalsatia.Outlook
{
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        /// <summary>
        /// Determines whether the convert to PDF control is enabled, i.e. whether the current mail item has PDF attachments
        /// </summary>
        /// <param name="ctrl">: Represents the currently active IRibbonControl object </param>
        /// <returns> value as true or false </returns>
        public bool GetConvertAttachmentsEnabled(IRibbonControl ctrl)
        {
            // Reset on each call so a match from an earlier item never carries over; the field is
            // also the value returned on every successful path.
            IsConvertAttachmentsVisible = false;
            if (ctrl != null)
            {
                if (ctrl.Context is Explorer)
                {
                    try
                    {
                        // Attachments are checked only when GetReadingPane returns true and
                        // exactly one item is selected; otherwise the reset false is returned.
                        if (GetReadingPane(ctrl) && ((ctrl.Context as Explorer).Selection.Count == 1))
                        {
                            List<MailItem> mailItems = GetSelectedMailItemsInExplorerMode(ctrl);
                            // If the helper yields no mail items, the reset false is returned at
                            // once.
                            if (mailItems.Count <= 0)
                            {
                                return IsConvertAttachmentsVisible;
                            }

                            foreach (MailItem item in mailItems)
                            {
                                Attachments attchmnts = item.Attachments;
                                // Outlook collections are 1-based, so three attachments are read
                                // at indexes 1, 2 and 3.
                                for (int attachmentIndex = 1; attachmentIndex <= attchmnts.Count; attachmentIndex++)
                                {
                                    string extension = attchmnts[attachmentIndex].FileName;
                                    // The extension is upper-cased before comparing, so
                                    // "Report.pdf" gives ".PDF" and matches, while "scan.pdf.zip"
                                    // gives ".ZIP" and does not. A match only sets the flag; later
                                    // attachments cannot clear it.
                                    if (!string.IsNullOrEmpty(extension) && Path.GetExtension(extension).ToUpper(CultureInfo.CurrentCulture) == ".PDF")
                                    {
                                        IsConvertAttachmentsVisible = true;
                                    }
                                }

                                // The Attachments and MailItem runtime callable wrappers are
                                // released once each item has been scanned.
                                if (attchmnts != null && Marshal.IsComObject(attchmnts))
                                {
                                    Marshal.ReleaseComObject(attchmnts);
                                }

                                if (item != null)
                                {
                                    Marshal.ReleaseComObject(item);
                                }
                            }
                        }

                        return IsConvertAttachmentsVisible;
                    }
                    catch (NullReferenceException ex)
                    {
                        // Null or COM failures while reading the selection are logged, and the
                        // control is reported as disabled.
                        Zalsatia.Logger.AddInTrace.WriteException(ex);
                        return false;
                    }
                    catch (COMException ex)
                    {
                        Zalsatia.Logger.AddInTrace.WriteException(ex);
                        return false;
                    }
                }
                else if (ctrl.Context is Inspector)
                {
                    try
                    {
                        List<MailItem> mailItems = new List<MailItem>();
                        MailItem mailItem = null;
                        // Runs before the inspector's current item is read.
                        SetOutlookAppObjInInspectorMode(ctrl);
                        // Only a mail item can enable the control; any other kind of open item
                        // returns false.
                        if ((ctrl.Context as Inspector).CurrentItem is MailItem)
                        {
                            mailItem = (ctrl.Context as Inspector).CurrentItem as MailItem;
                        }
                        else
                        {
                            return false;
                        }

                        // The single open item goes into a one-element list and is scanned with
                        // the same loop as in the explorer branch.
                        mailItems.Add(mailItem);
                        foreach (MailItem item in mailItems)
                        {
                            Attachments attchmnts = item.Attachments;
                            for (int attachmentIndex = 1; attachmentIndex <= attchmnts.Count; attachmentIndex++)
                            {
                                string extension = attchmnts[attachmentIndex].FileName;
                                if (!string.IsNullOrEmpty(extension) && Path.GetExtension(extension).ToUpper(CultureInfo.CurrentCulture) == ".PDF")
                                {
                                    IsConvertAttachmentsVisible = true;
                                }
                            }

                            if (attchmnts != null && Marshal.IsComObject(attchmnts))
                            {
                                Marshal.ReleaseComObject(attchmnts);
                            }

                            if (item != null && Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
                        }
                    }
                    catch (NullReferenceException ex)
                    {
                        Zalsatia.Logger.AddInTrace.WriteException(ex);
                        return false;
                    }
                    catch (COMException ex)
                    {
                        Zalsatia.Logger.AddInTrace.WriteException(ex);
                        return false;
                    }
                }
            }

            // Reached when the inspector branch succeeds, or when ctrl is null or its context is
            // neither an Explorer nor an Inspector; the last two cases return the reset false.
            return IsConvertAttachmentsVisible;
        }

        public void UpdateClientIdLabel(string clientIdValue)
        {
            try
            {
                if (string.IsNullOrEmpty(clientIdValue) == false)
                {
                    string displayClientId = clientIdValue;
                    // Long values are cut to 10 characters plus "... ", so "ABCDEFGHIJKL" shows as
                    // "ABCDEFGHIJ... ". A value of exactly 10 characters is shown unchanged, and
                    // the tooltip keeps the full value.
                    if (displayClientId.Length > 10)
                    {
                        displayClientId = displayClientId.Substring(0, 10) + "... ";
                    }

                    if (m_OutlookApp == null)
                    {
                        // GetActiveObject throws a COMException when no Outlook instance is
                        // running, and the outer catch logs it.
                        m_OutlookApp = (Microsoft.Office.Interop.Outlook.Application)Marshal.GetActiveObject("Outlook.Application");
                    }

                    if (m_OutlookApp == null)
                    {
                        return;
                    }

                    Microsoft.Office.Core.CommandBars cbs = m_OutlookApp.ActiveExplorer().CommandBars;
                    // The toolbar is looked up by a caption stored in resources, and the result is
                    // kept in m_noahToolBar.
                    m_noahToolBar = (CommandBar)cbs[CommonFunctions.GetFromResource("ZalsaRenCaption")];
                    if (m_noahToolBar == null)
                    {
                        return;
                    }

                    // The search tag is the Caption attribute of the first ToolbarButtonClientId
                    // element, or an empty string if the element or attribute is missing. The
                    // folder path is joined to the file name directly, so it must end with a
                    // separator.
                    var parentToolbar = (from elem in XDocument.Load(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TelbenoConfiguration.xml").Descendants("ToolbarButtonClientId") select elem).FirstOrDefault();
                    string clientID = string.Empty;
                    if (parentToolbar != null && parentToolbar.Attribute("Caption") != null)
                    {
                        clientID = parentToolbar.Attribute("Caption").Value;
                    }

                    // The third argument is the Tag to match. The last two arguments limit the
                    // search to visible controls and make it include nested controls.
                    m_btnClientId = (CommandBarButton)m_noahToolBar.FindControl(MsoControlType.msoControlButton, Type.Missing, clientID, true, true);
                    m_btnClientId.Caption = displayClientId;
                    m_btnClientId.TooltipText = clientIdValue;
                }
                else
                {
                    // An empty value restores the default caption and tooltip on the button kept
                    // by an earlier call with a non-empty value; if there was none, the exception
                    // is logged.
                    m_btnClientId.TooltipText = "Click to Set Client";
                    m_btnClientId.Caption = "Client ID";
                }
            }
            catch (System.Exception ex)
            {
                Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Update Entitlement Handler
        /// for Check PDF-Converter entitlement
        /// </summary>
        /// <param name="entitlement">The UserEntitlement object </param>
        public void UpdateEntitlementForOutlook2007(UserEntitlement entitlement)
        {
            try
            {
                if (m_OutlookApp == null)
                {
                    m_OutlookApp = (Microsoft.Office.Interop.Outlook.Application)Marshal.GetActiveObject("Outlook.Application");
                }

                if (m_OutlookApp == null)
                {
                    return;
                }

                Microsoft.Office.Core.CommandBars cbs = m_OutlookApp.ActiveExplorer().CommandBars;
                m_noahToolBar = (CommandBar)cbs[CommonFunctions.GetFromResource("ZalsaRenCaption")];
                if (m_noahToolBar == null)
                {
                    return;
                }

                // The search tag for the PDF converter comes from the Tag attribute of the first
                // ToolbarButtonPdfConverter element.
                var parentToolbar = (from elem in XDocument.Load(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TelbenoConfiguration.xml").Descendants("ToolbarButtonPdfConverter") select elem).FirstOrDefault();
                string btnPDFConverterCaption = string.Empty;
                if (parentToolbar != null && parentToolbar.Attribute("Tag") != null)
                {
                    btnPDFConverterCaption = parentToolbar.Attribute("Tag").Value;
                }

                // Visible is false here, so the search also covers hidden controls. A button
                // hidden by an earlier call can therefore still be found and shown again.
                m_PdfConvertAttachment = (CommandBarButton)m_noahToolBar.FindControl(MsoControlType.msoControlButton, Type.Missing, btnPDFConverterCaption, false, true);
                if (m_PdfConvertAttachment == null)
                {
                    return;
                }

                // A null entitlement leaves visibility as it is. Otherwise the button is shown
                // only when the entitlement grants PDFImport and PDFManager reports that the
                // converter is installed.
                if (entitlement != null)
                {
                    m_PdfConvertAttachment.Visible = entitlement.PDFImport && PDFManager.IsPdfConverterInstalled();
                }
            }
            catch (System.Exception ex)
            {
                Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
        }
    }
}
