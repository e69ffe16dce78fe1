/*
 * Backs the Outlook ribbon's pinned-items button by answering its visibility, label and
 * toggle-state callbacks from the window context Office passes in. Each callback gives up with
 * false or a zero label for a null control or context and for an explorer window. It also does so
 * when the inspector's current item is not a MailItem. The callbacks share m_OutlookApp, filled
 * lazily from the first context's Application property, and m_pinnedItemsPerWindow, a per-context
 * count cache that only the label callback writes. COM objects taken from the context are released
 * with Marshal.ReleaseComObject once their values have been read.
 */
namespace Telbeno.Zalsatia.Outlook
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using Telbeno.Zalsatia.Client;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Diagnostics;
    using Telbeno.Zalsatia.Ribbon;
    using Microsoft.Office.Core;

    /// <summary>
    /// Partial class created for pinned items operations.
    /// </summary>
    public partial class OutlookRibbon
    {
        #region Public Methods and Operators

        /// <summary>
        ///   This method controls the visibility of the 'Pinned Items' button.
        /// </summary>
        /// <param name="ctrl">Microsoft Office control.</param>
        /// <returns><c>True</c> if it should be visible, or <c>false</c> otherwise:</returns>
        public bool GetPinnedItemVisible(IRibbonControl ctrl)
        {
            // Starts true and only becomes false when the current item is not a mail item; the
            // catch below only logs, so a caught service exception still returns true.
            bool retValue = true;

            if (ctrl == null)
            {
                return false;
            }

            if (ctrl.Context == null)
            {
                return false;
            }

            try
            {
                // The main explorer window never shows the button, so only the remaining contexts,
                // expected to be inspectors, go on.
                var explorer = ctrl.Context as Microsoft.Office.Interop.Outlook.Explorer;
                if (explorer != null)
                {
                    return false;
                }

                object controlContext = ctrl.Context;

                // Cached once through a late-bound Application lookup on the context; the label
                // callback later passes this cached value to GuidExists.
                if (this.m_OutlookApp == null)
                {
                    this.m_OutlookApp = ((dynamic)controlContext).Application;
                }

                var inspector = (Microsoft.Office.Interop.Outlook.Inspector)controlContext;
                var mailItem = inspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;

                if (mailItem == null)
                {
                    // Only the inspector exists on this path, so it alone is released before
                    // hiding the button.
                    if (inspector != null && Marshal.IsComObject(inspector)) Marshal.ReleaseComObject(inspector);
                    retValue = false;
                }
                else
                {
                    if (mailItem != null && Marshal.IsComObject(mailItem)) Marshal.ReleaseComObject(mailItem);
                    if (inspector != null && Marshal.IsComObject(inspector)) Marshal.ReleaseComObject(inspector);
                }

                inspector = null;
                mailItem = null;
            }
            catch (Telbeno.Zalsatia.ExceptionHandler.TelbenoServiceException ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                Telbeno.Zalsatia.Diagnostics.Instrumentation.Current.InstrumentError
                    (Telbeno.Zalsatia.Helper.InstrumentationHelper.PrepareFunctionalityErrorData
                    (ErrorCategory.FileIO.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Outlook.ToString()));
            }

            return retValue;
        }

        /// <summary>
        ///   Retrieves the current number of pinned documents for the active mail item
        /// </summary>
        public string GetPinnedItemLabel(IRibbonControl ctrl)
        {
            if (ctrl == null || ctrl.Context == null)
            {
                return "Pinned Items: 0";
            }

            string retValue = "Pinned Items: ";
            // Declared outside the try so the finally block can release whatever was obtained,
            // whether the method returns early, completes or throws.
            Microsoft.Office.Interop.Outlook.Inspector localInspector = null;
            Microsoft.Office.Interop.Outlook.MailItem localMailItem = null;
            Microsoft.Office.Interop.Outlook.PropertyAccessor localAccessor = null;

            try
            {
                var explorer = ctrl.Context as Microsoft.Office.Interop.Outlook.Explorer;

                if (explorer != null)
                {
                    return "Pinned Items: 0";
                }

                // Whether the manager knows an office window for this context decides which of the
                // two count sources below is used.
                IOfficeWindow officeWindow = Manager.HaveOfficeWindow(ctrl.Context);
                int pinnedItemCount = 0;

                object controlContext = ctrl.Context;
                if (this.m_OutlookApp == null)
                {
                    this.m_OutlookApp = ((dynamic)controlContext).Application;
                }

                localInspector = controlContext as Microsoft.Office.Interop.Outlook.Inspector;

                if (localInspector == null)
                {
                    return "Pinned Items: 0";
                }

                localMailItem = localInspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;
				if (localMailItem == null)
				{
                    return "Pinned Items: 0";
				}

                // The accessor reads and writes OutlookIdProperty, a Guid string that identifies
                // this mail item to the pin storage.
                localAccessor = localMailItem.PropertyAccessor;

                if(officeWindow != null)				
				{
                    Guid checkid;
                    // With no stored id, a new Guid is written in "D" format, for example
                    // 8-4-4-4-12 hex digits with hyphens, so later calls read the same value back
                    // instead of creating another.
                    if (!GuidExists(this.m_OutlookApp))
                    {
                        checkid = Guid.NewGuid();
                        localAccessor.SetProperty(OutlookIdProperty, checkid.ToString("D", CultureInfo.CurrentCulture));
                    }
                    else
                    {
                        string value = (string)localAccessor.GetProperty(OutlookIdProperty);
                        checkid = new Guid(value);
                    }

                    // The count comes from user storage keyed by the item's Guid, with an empty
                    // second argument; a negative result is treated as unknown and shown as N/A.
                    pinnedItemCount = Manager.ClientFacade.UserStorageArea.GetPinCount(checkid, String.Empty);

                    if (pinnedItemCount < 0)
                    {
                        return "Pinned Items: N/A";
                    }

                    // This branch only refreshes an existing cache entry; entries are created in
                    // the else branch.
                    if (m_pinnedItemsPerWindow.ContainsKey(controlContext))
                    {
                        m_pinnedItemsPerWindow[controlContext] = pinnedItemCount;
                    }
                }
                else
				{						
                    // Registers the context with a count of 0, so a window without a stored id is
                    // still tracked and its label reads "Pinned Items: 0".
                    if (!m_pinnedItemsPerWindow.ContainsKey(controlContext))
                    {
                        m_pinnedItemsPerWindow.Add(controlContext, pinnedItemCount);
                    }

                    // An item that already has an id gets its count from the manager's pinned-item
                    // list. A null list means the count is unknown and gives N/A without touching
                    // the cache.
                    if(GuidExists(this.m_OutlookApp))
                    { 
                        string value = (string)localAccessor.GetProperty(OutlookIdProperty);
                        var checkid = new Guid(value);
                        var items = Manager.GetPinnedItems(checkid);
                        if (items != null)
                        {
                          pinnedItemCount = items.Count;
                        }
                        else
                        {
                          return "Pinned Items: N/A";
                        }

                        m_pinnedItemsPerWindow[controlContext] = pinnedItemCount;
                    }
				}

								
                // For example, three pinned items give "Pinned Items: 3".
                retValue += pinnedItemCount.ToString("G", CultureInfo.CurrentCulture);
            }
            catch (Telbeno.Zalsatia.ExceptionHandler.TelbenoServiceException ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                Telbeno.Zalsatia.Diagnostics.Instrumentation.Current.InstrumentError
                    (Telbeno.Zalsatia.Helper.InstrumentationHelper.PrepareFunctionalityErrorData
                    (ErrorCategory.FileIO.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Outlook.ToString()));
                retValue = "Pinned Items: N/A";
            }
            catch (SystemException systemException)
            {
                // Catches COM and conversion failures, such as new Guid throwing FormatException
                // on a malformed stored value, and labels the button N/A after logging.
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(systemException);
                Telbeno.Zalsatia.Diagnostics.Instrumentation.Current.InstrumentError
                    (Telbeno.Zalsatia.Helper.InstrumentationHelper.PrepareFunctionalityErrorData
                    (ErrorCategory.FileIO.ToString(), systemException.Message, systemException.StackTrace, OfficeAppType.Outlook.ToString()));
                retValue = "Pinned Items: N/A";
            }
            finally
            {
                // Released in reverse order of acquisition: accessor, then mail item, then
                // inspector.
                if (localAccessor != null)
                {
                    if (localAccessor != null && Marshal.IsComObject(localAccessor)) Marshal.ReleaseComObject(localAccessor);
                }

                if (localMailItem != null)
                {
                    if (localMailItem != null && Marshal.IsComObject(localMailItem)) Marshal.ReleaseComObject(localMailItem);
                }

                if (localInspector != null)
                {
                    if (localInspector != null && Marshal.IsComObject(localInspector)) Marshal.ReleaseComObject(localInspector);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Method to handle state of toggle button
        /// </summary>
        public bool GetPinnedItemToggle(IRibbonControl ctrl)
        {
            if (string.IsNullOrEmpty(this.ToString()))
            {
                return false;
            }

            if (ctrl == null)
            {
                return false;
            }

            try
            {
                // Checked before any COM access, because the window lookup below goes through the
                // static Manager.
                if (Telbeno.Zalsatia.Ribbon.AbstractRibbon.Manager == null)
                {
                    return false;
                }

                if (ctrl == null || ctrl.Context == null)
                {
                    return false;
                }

                var explorer = ctrl.Context as Microsoft.Office.Interop.Outlook.Explorer;
                if (explorer != null)
                {
                    return false;
                }

                object controlContext = ctrl.Context;
                if (this.m_OutlookApp == null)
                {
                    this.m_OutlookApp = ((dynamic)controlContext).Application;
                }

                var inspector = (Microsoft.Office.Interop.Outlook.Inspector)controlContext;
                var mailItem = inspector.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;

                if (mailItem == null)
                {
                    if (inspector != null && Marshal.IsComObject(inspector)) Marshal.ReleaseComObject(inspector);
                    return false;
                }

                // The pressed state lives on the IOfficeWindow, so a context without a known
                // window reports the button as not pressed.
                IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);

                if (window == null)
                {
                    if (mailItem != null && Marshal.IsComObject(mailItem)) Marshal.ReleaseComObject(mailItem);
                    if (inspector != null && Marshal.IsComObject(inspector)) Marshal.ReleaseComObject(inspector);
                    return false;
                }

                // Both COM objects are released before returning, since the result comes from the
                // window object alone.
                if (mailItem != null && Marshal.IsComObject(mailItem)) Marshal.ReleaseComObject(mailItem);
                if (inspector != null && Marshal.IsComObject(inspector)) Marshal.ReleaseComObject(inspector);
                return window.IsPinnedItemsPressed;
            }
            catch (Telbeno.Zalsatia.ExceptionHandler.TelbenoServiceException ex)
            {
                // Unlike the other callbacks, this one only logs the failure and records no
                // instrumentation error before reporting the button as not pressed.
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
                return false;
            }
        }
        #endregion
    }
}
