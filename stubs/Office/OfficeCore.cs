// Stand-in for the Office host: Office core (ribbon interfaces, command bars) as plain in-memory
// managed objects. Not the real Microsoft.Office.Core (office.dll).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.Office.Core
{
    // ---------------- ribbon ----------------

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        /// <summary>The window the control is in: an Explorer, an Inspector, or (context menus) e.g. an AttachmentSelection.</summary>
        dynamic Context { get; }
        string Tag { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    /// <summary>
    /// Host side: plays Office's part for a ribbon. Loads it (GetCustomUI, then the onLoad callback
    /// with this object as its IRibbonUI), calls callbacks by name as Office does, and records every
    /// invalidation in order ("*" for the whole ribbon).
    /// </summary>
    public class RibbonHost : IRibbonUI
    {
        public const string WholeRibbon = "*";

        public RibbonHost(IRibbonExtensibility ribbon) { Ribbon = ribbon; }

        public IRibbonExtensibility Ribbon { get; }
        public string CustomUI { get; private set; }
        public List<string> Invalidations { get; } = new List<string>();

        public void Invalidate() => Invalidations.Add(WholeRibbon);
        public void InvalidateControl(string ControlID) => Invalidations.Add(ControlID);

        /// <summary>Asks for the ribbon XML of ribbonId and calls its onLoad callback; returns the XML.</summary>
        public string Load(string ribbonId)
        {
            CustomUI = Ribbon.GetCustomUI(ribbonId);
            var onLoad = string.IsNullOrEmpty(CustomUI) ? null : XDocument.Parse(CustomUI).Root?.Attribute("onLoad")?.Value;
            if (!string.IsNullOrEmpty(onLoad)) Invoke(onLoad, this);
            return CustomUI;
        }

        /// <summary>A control as a callback receives it.</summary>
        public IRibbonControl Control(string id, object context, string tag = null) => new ControlInstance(id, context, tag);

        /// <summary>
        /// Calls the ribbon's public callback by name with these arguments (missing optional ones take their defaults);
        /// what the callback sets to a ref parameter (a repurposed command's cancelDefault) comes back in args.
        /// </summary>
        public object Invoke(string callback, params object[] args)
        {
            args = args ?? new object[0];
            var method = Ribbon.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == callback)
                .FirstOrDefault(m =>
                {
                    var ps = m.GetParameters();
                    return ps.Length >= args.Length && ps.Skip(args.Length).All(p => p.IsOptional);
                }) ?? throw new MissingMethodException(Ribbon.GetType().FullName, callback);
            var all = args.Concat(Enumerable.Repeat(Type.Missing, method.GetParameters().Length - args.Length)).ToArray();
            try
            {
                var result = method.Invoke(Ribbon, all);
                Array.Copy(all, args, args.Length);
                return result;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private sealed class ControlInstance : IRibbonControl
        {
            private readonly object context;

            public ControlInstance(string id, object context, string tag)
            {
                Id = id;
                this.context = context;
                Tag = tag;
            }

            public string Id { get; }
            public dynamic Context => context;
            public string Tag { get; }
        }
    }

    // ---------------- command bars (Outlook 2007 toolbars) ----------------

    public enum MsoControlType { msoControlButton = 1, msoControlEdit = 2, msoControlDropdown = 3 }
    public enum MsoButtonState { msoButtonUp = 0, msoButtonDown = -1 }
    public enum MsoBarPosition { msoBarTop = 1 }
    public enum MsoFillType { msoFillSolid = 1, msoFillBackground = 5 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);
    public delegate void _CommandBarComboBoxEvents_ChangeEventHandler(CommandBarComboBox Ctrl);

    /// <summary>The command bars of a window; by name or 1-based index.</summary>
    public class CommandBars : IEnumerable
    {
        private readonly List<CommandBar> bars = new List<CommandBar>();

        /// <summary>The bar with this name (or 1-based index); null when there is none.</summary>
        public CommandBar this[object Index] => Index is string name
            ? bars.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase))
            : bars[Convert.ToInt32(Index) - 1];

        public CommandBar Add(object Name = null, object Position = null, object MenuBar = null, object Temporary = null)
        {
            var name = StandIn.Given(Name) ? (string)Name : "Custom " + (bars.Count + 1);
            // This check relies on the stub's indexer giving null for an unknown name. Office's
            // CommandBars raises an error for an unknown name instead.
            if (this[name] != null) throw new ArgumentException("A command bar named '" + name + "' exists already.");
            var bar = new CommandBar(this, name, (MsoBarPosition)StandIn.ToInt(Position, (int)MsoBarPosition.msoBarTop));
            bars.Add(bar);
            return bar;
        }

        /// <summary>The first control of any bar that matches every criterion given (Type.Missing: any).</summary>
        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null) =>
            bars.Select(b => b.FindControl(Type, Id, Tag, Visible, true)).FirstOrDefault(c => c != null);

        public IEnumerator GetEnumerator() => bars.ToList().GetEnumerator();

        internal void Remove(CommandBar bar) => bars.Remove(bar);
    }

    public class CommandBar
    {
        private readonly CommandBars parent;

        internal CommandBar(CommandBars parent, string name, MsoBarPosition position)
        {
            this.parent = parent;
            Name = name;
            Position = position;
            Controls = new CommandBarControls(this);
        }

        public string Name { get; set; }
        public MsoBarPosition Position { get; set; }
        public bool Visible { get; set; }
        public CommandBarControls Controls { get; }

        /// <summary>The first control matching every criterion given; Visible true: visible controls only.</summary>
        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null) =>
            Controls.Cast<CommandBarControl>().FirstOrDefault(c =>
                (!StandIn.Given(Type) || (int)c.Type == Convert.ToInt32(Type)) &&
                (!StandIn.Given(Id) || c.Id == Convert.ToInt32(Id)) &&
                (!StandIn.Given(Tag) || c.Tag == (string)Tag) &&
                (!StandIn.ToBool(Visible, false) || c.Visible));

        public void Delete() => parent.Remove(this);
    }

    /// <summary>The controls of a bar, 1-based.</summary>
    public class CommandBarControls : IEnumerable
    {
        private readonly CommandBar parent;
        private readonly List<CommandBarControl> list = new List<CommandBarControl>();

        internal CommandBarControls(CommandBar parent) { this.parent = parent; }

        /// <summary>A button (msoControlButton) or a combo box (msoControlEdit, msoControlDropdown), before the 1-based Before or last.</summary>
        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            var type = (MsoControlType)StandIn.ToInt(Type, (int)MsoControlType.msoControlButton);
            CommandBarControl control;
            if (type == MsoControlType.msoControlButton) control = new CommandBarButton(parent);
            else control = new CommandBarComboBox(parent, type);
            control.Id = StandIn.ToInt(Id, 1);
            list.Insert(StandIn.Given(Before) ? Convert.ToInt32(Before) - 1 : list.Count, control);
            return control;
        }

        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

    }

    public abstract class CommandBarControl
    {
        internal CommandBarControl(CommandBar parent, MsoControlType type)
        {
            Parent = parent;
            Type = type;
        }

        public CommandBar Parent { get; }
        public MsoControlType Type { get; }
        public int Id { get; internal set; }
        public string Caption { get; set; } = string.Empty;
        public string Tag { get; set; } = string.Empty;
        public string TooltipText { get; set; } = string.Empty;
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public int Width { get; set; }

        /// <summary>The stand-in has no keyboard focus to give.</summary>
        public void SetFocus() { }

        /// <summary>Does what a click does; a disabled control cannot be run.</summary>
        public abstract void Execute();

        protected void EnsureEnabled()
        {
            if (!Enabled || !Visible) throw new InvalidOperationException("The control '" + Caption + "' is disabled or hidden.");
        }
    }

    public interface _CommandBarButton
    {
        MsoButtonState State { get; set; }
    }

    public class CommandBarButton : CommandBarControl, _CommandBarButton
    {
        internal CommandBarButton(CommandBar parent) : base(parent, MsoControlType.msoControlButton) { }

        public MsoButtonState State { get; set; }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>Raises Click, as a user's click does.</summary>
        public override void Execute()
        {
            EnsureEnabled();
            bool cancelDefault = false;
            Click?.Invoke(this, ref cancelDefault);
        }
    }

    public interface _CommandBarComboBox
    {
        string Text { get; set; }
    }

    /// <summary>A drop-down or edit box of a bar; its list is 1-based.</summary>
    public class CommandBarComboBox : CommandBarControl, _CommandBarComboBox
    {
        private readonly List<string> items = new List<string>();

        internal CommandBarComboBox(CommandBar parent, MsoControlType type) : base(parent, type) { }

        public string Text { get; set; } = string.Empty;
        public int DropDownWidth { get; set; }

        public event _CommandBarComboBoxEvents_ChangeEventHandler Change;

        public void AddItem(string Text, object Index = null) =>
            items.Insert(StandIn.Given(Index) ? Convert.ToInt32(Index) - 1 : items.Count, Text);

        /// <summary>Host side: the user types (edit box) or picks (drop-down: one of its items) this text; raises Change.</summary>
        public void EnterText(string text)
        {
            EnsureEnabled();
            if (Type == MsoControlType.msoControlDropdown && !items.Contains(text))
                throw new ArgumentException("'" + text + "' is not an item of the drop-down.");
            Text = text ?? string.Empty;
            Change?.Invoke(this);
        }

        /// <summary>Raises Change with the current text.</summary>
        public override void Execute() => EnterText(Text);
    }
}
