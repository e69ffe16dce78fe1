/*
 * Supplies the Outlook ribbon's startup hooks. The constructors mark the instance as an Outlook
 * ribbon and clear the context-menu file path. GetCustomUI gives Office the ribbon markup chosen
 * from the user's licensing information. RibbonLoad keeps the IRibbonUI that Office passes back in
 * m_ribbon, which the Ribbon property also reads and writes.
 */
using System;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.ExceptionHandler;
using WordDocument = Microsoft.Office.Interop.Word.Document;
using Exception = System.Exception;


namespace Telbeno.Zalsatia.Outlook
{
    public partial class OutlookRibbon
    {
        #region Properties
        /// <summary>
        /// Shares the m_ribbon field that RibbonLoad fills, so setting it replaces the handle
        /// stored at load.
        /// </summary>
        public IRibbonUI Ribbon
        {
            get
            {
                return m_ribbon;
            }
            set
            {
                m_ribbon = value;
            }
        }
        #endregion
        public OutlookRibbon()
        {
            m_FileFromContextMenu = string.Empty;
            CurAppType = OfficeAppType.Outlook;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one passes the Outlook app type through the
        /// base constructor. It then also assigns the version string to Version after the base
        /// call.
        /// </summary>
        public OutlookRibbon(string version)
            : base(version, OfficeAppType.Outlook)
        {
            m_FileFromContextMenu = string.Empty;
            Version = version;
        }

        #region IRibbonExtensibility members
        /// <summary>
        /// This method is called by Office during initialization.
        /// It returns custom UI markup to create the LMO Ribbon.
        /// </summary>
        public string GetCustomUI(string RibbonID)
        {
            try
            {
                CurAppType = OfficeAppType.Outlook;

                #region Ribbon XML
                string licensingInformation = GetUserLicensingInformation();

                // The licensing string is the only input to GetResourceText, so the markup
                // returned depends on what GetUserLicensingInformation reports.
                return GetResourceText(licensingInformation);

                #endregion


            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // Any failure is logged and null is returned in place of markup, so the exception
                // does not reach Office.
                return null;
            }
        }

        /// <summary>
        /// This method is called when ribbon is loaded.
        /// This is stored in m_ribbon with added functionality of invalidation
        /// </summary>
        public void RibbonLoad(IRibbonUI ribbonUI)
        {
            try
            {
                AddInTrace.WriteInfo("Ribbon is Loaded");
                // There is no null check, so whatever Office passes is kept as the ribbon handle.
                m_ribbon = ribbonUI;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion
    }
}
