/*
 * Answers Outlook ribbon callbacks that decide whether WordRake controls show and whether a
 * suggestion is selected. Tab and context-menu visibility depend only on the user's entitlement
 * list. The selection check caches the Outlook application from the control's context, resolves
 * the active wrapper item and office window, then asks the WordRake Outlook manager.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Outlook.Wrappers;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Services;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Telbeno.Zalsatia.Outlook
{
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
   {
        /// <summary>
        /// Static, so every ribbon instance shares this one flag; it starts false.
        /// </summary>
        public static bool IsConvertAttachmentsVisible = false;

		public bool IsSuggestionSelected(IRibbonControl ctrl)
		{
			try
			{
			// Cached on the first callback so later calls reuse the same application object.
			if (m_OutlookApp == null)
			{
				m_OutlookApp = ctrl.Context.Application;
			}

			// Called only for its effect; the returned wrapper is discarded.
			GetActiveOutlookWrapperItem(ctrl.Context);

			IOfficeWindow officeWindow = AbstractRibbon.Manager.GetOfficeWindow(ctrl.Context);

                var mgr = WROutlookManager.Current;
                // If either the manager or the window is missing, control falls through to return
                // false.
                if (mgr != null && officeWindow != null) 
				return WROutlookManager.Current.IsSuggestionSelected(officeWindow);
               
			}
			catch (System.Exception e)
			{
				// The exception is logged and swallowed, so the callback reports false instead of
				// throwing.
				AddInTrace.WriteException(e);
			}

			return false;
		}

      
		#region Get WordRake Tab visibility
		/// <summary>
		/// Returns Visible property for WordRake tab according to Entitlement
		/// </summary>
		/// <param name="ctrl"></param>
		/// <returns>true if the user is entitled to WordRake</returns>
		public override bool GetWordRakeVisible(IRibbonControl ctrl)
		{
				if (ctrl == null)
					return false;
					// Either entitlement name is enough to show the tab; a null control always
					// hides it.
					if ((UserEntitlement.Contains("WordRake") || UserEntitlement.Contains("OutlkRakeOn")))
						return true;
			return false;
		}
		#endregion

		#region Get Visibility for ContextMenu
		/// <summary>
		/// Returns Visible property for WordRake context menu according to Entitlement
		/// </summary>
		/// <param name="ctrl"></param>
		/// <returns>true if the user is entitled to WordRake</returns>
		public override bool GetContextMenuWordRakeVisibility(IRibbonControl ctrl)
		{
				if (ctrl == null)
					return false;
                    // Uses the same entitlement rule as the tab, so the menu and the tab appear
                    // together.
                    if ((UserEntitlement.Contains("WordRake") || UserEntitlement.Contains("OutlkRakeOn")))
						return true;
			return false;
		}
		#endregion

		private static bool IsActiveExplorer(ExplorerWrapper explorer)
		{
			// Compares the wrapped explorer by reference with the explorer Outlook currently
			// reports as active.
			return explorer.Explorer == Globals.OutlookAddIn.Application.ActiveExplorer();
		}

		private static bool IsActiveInspector(InspectorWrapper inspector)
		{
			return inspector.Inspector == Globals.OutlookAddIn.Application.ActiveInspector();
		}

		private static bool IsCurrentVersion(string version)
		{
			// Ordinal, case-sensitive string equality, so null matches only a null Version.
			return version == Version;
		}

   }
}
