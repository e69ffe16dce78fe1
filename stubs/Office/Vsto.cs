// Stand-in for the Office host: the VSTO runtime (add-in base class, factory, custom task panes) as
// plain in-memory managed objects. Not the real Microsoft.Office.Tools / VSTO runtime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>Marks the add-in class VSTO starts.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { Index = index; }
        public int Index { get; }
    }

    public interface IHostItemProvider
    {
        object GetHostObject(Type primaryType, string primaryCookie);
    }
}

namespace Microsoft.Office.Tools
{
    /// <summary>Data a document caches; an Outlook add-in's host gives none unless its service provider has one.</summary>
    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }

    public interface Factory
    {
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider hostContext, IHostItemProvider hostItemProvider,
            string primaryCookie, string identifier, object containerComponent);
    }

    /// <summary>The add-in's task panes; a new pane goes to the window that is active (or the one given).</summary>
    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, ISupportInitialize, IDisposable
    {
        private readonly Func<object> activeWindow;
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        public CustomTaskPaneCollection(Func<object> activeWindow) { this.activeWindow = activeWindow; }

        public CustomTaskPane Add(UserControl control, string title) => Add(control, title, activeWindow?.Invoke());

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var pane = new CustomTaskPane(control ?? throw new ArgumentNullException(nameof(control)), title, window);
            panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane pane) => panes.Remove(pane);

        public void BeginInit() { }   // nothing to defer: panes live in memory
        public void EndInit() { }

        /// <summary>The panes go with their windows (no VisibleChanged).</summary>
        public void Dispose() => panes.Clear();

        public IEnumerator<CustomTaskPane> GetEnumerator() => panes.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CustomTaskPane
    {
        private bool visible;

        internal CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
        }

        public UserControl Control { get; }
        public string Title { get; }
        /// <summary>The Explorer or Inspector the pane belongs to.</summary>
        public object Window { get; }

        public bool Visible
        {
            get => visible;
            set
            {
                // This stub only keeps the flag and raises VisibleChanged, whereas Office also
                // shows or hides the pane in its window.
                if (visible == value) return;
                visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler VisibleChanged;
    }
}

namespace Microsoft.Office.Tools.Word
{
    /// <summary>VSTO's view of a Word document.</summary>
    public interface Document { }
}

namespace Microsoft.Office.Tools.Ribbon
{
    /// <summary>Makes the Ribbon designer namespace that the add-in imports exist; nothing in it is used.</summary>
    public interface RibbonFactory { }
}

namespace Microsoft.Office.Tools.Outlook
{
    using OutlookApplication = Microsoft.Office.Interop.Outlook.Application;

    public interface Factory : Microsoft.Office.Tools.Factory { }

    /// <summary>Host side: the factory a host hands to the add-in's constructor.</summary>
    public class OutlookFactory : Factory
    {
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider hostContext, IHostItemProvider hostItemProvider,
            string primaryCookie, string identifier, object containerComponent) =>
            new CustomTaskPaneCollection(() => (containerComponent as OutlookAddInBase)?.Application?.ActiveWindow());
    }

    /// <summary>
    /// The base of an Outlook add-in. The host runs its life as VSTO does: Load() (Initialize,
    /// InitializeDataBindings, the ribbon and automation objects Office asks for, FinishInitialization
    /// which raises Startup), then Unload() (OnShutdown, which raises Shutdown) — also run when
    /// the Outlook Application quits.
    /// </summary>
    public abstract class OutlookAddInBase
    {
        private readonly IServiceProvider serviceProvider;
        private bool loaded, unloaded;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
            Application = GetHostItem<OutlookApplication>(typeof(OutlookApplication), "Application");
        }

        /// <summary>The Outlook the add-in is loaded into (the host's service provider gives it).</summary>
        public OutlookApplication Application { get; protected set; }

        public CustomTaskPaneCollection CustomTaskPanes { get; protected set; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>Host side: what Office's CreateRibbonExtensibilityObject call returned during Load.</summary>
        public IRibbonExtensibility RibbonExtensibility { get; private set; }

        /// <summary>Host side: what RequestComAddInAutomationService returned during Load (COMAddIn.Object).</summary>
        public object AutomationObject { get; private set; }

        /// <summary>Host side: loads the add-in as VSTO does.</summary>
        public void Load()
        {
            if (loaded) return;
            loaded = true;
            Initialize();
            InitializeDataBindings();
            RibbonExtensibility = CreateRibbonExtensibilityObject();
            AutomationObject = RequestComAddInAutomationService();
            Application?.AfterQuit.Add(Unload);
            FinishInitialization();
        }

        /// <summary>Host side: unloads the add-in (once) as VSTO does when Outlook closes.</summary>
        public void Unload()
        {
            if (!loaded || unloaded) return;
            unloaded = true;
            OnShutdown();
        }

        protected ICachedDataProvider DataHost => serviceProvider?.GetService(typeof(ICachedDataProvider)) as ICachedDataProvider;

        /// <summary>The host object of this type from the host's service provider (an IHostItemProvider, or the service itself).</summary>
        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            var provider = serviceProvider?.GetService(typeof(IHostItemProvider)) as IHostItemProvider;
            return (T)(provider?.GetHostObject(type, primaryCookie) ?? serviceProvider?.GetService(type));
        }

        public void BeginInit() { }   // nothing to defer: the add-in lives in memory
        public void EndInit() { }

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() => OnStartup();
        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);
        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;
        protected virtual object RequestComAddInAutomationService() => null;
    }
}
