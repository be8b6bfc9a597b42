// Stand-in for Office's command bars, ribbon objects and language settings: in-memory
// implementations of the interfaces in Office.cs. The host program shows the bars and clicks
// buttons through the public members the interfaces do not have (Bars, Items, Execute, ...).
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Office.Core;

namespace OutlookStandIn
{
    public class OfficeLanguageSettings : LanguageSettings
    {
        private readonly int m_UILanguage;

        public OfficeLanguageSettings(int uiLanguage)
        {
            m_UILanguage = uiLanguage;
        }

        public int get_LanguageID(MsoAppLanguageID Id)
        {
            return m_UILanguage;
        }
    }

    public class CommandBarSet : CommandBars
    {
        private readonly List<ToolBar> m_Bars = new List<ToolBar>();

        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            ToolBar bar = new ToolBar(Name as string ?? "");
            m_Bars.Add(bar);
            return bar;
        }

        public IList<ToolBar> Bars { get { return m_Bars.AsReadOnly(); } }
    }

    public class ToolBar : CommandBar
    {
        private readonly string m_Name;
        private readonly ToolControls m_Controls = new ToolControls(null);

        internal ToolBar(string name)
        {
            m_Name = name;
        }

        public string Name { get { return m_Name; } }
        public bool Visible { get; set; }
        public CommandBarControls Controls { get { return m_Controls; } }
        public IList<ToolControl> Items { get { return m_Controls.m_List.AsReadOnly(); } }
    }

    public class ToolControls : CommandBarControls
    {
        private readonly ToolPopup m_Owner;
        internal readonly List<ToolControl> m_List = new List<ToolControl>();

        internal ToolControls(ToolPopup owner)
        {
            m_Owner = owner;
        }

        internal ToolPopup Owner { get { return m_Owner; } }

        // Type is a button unless given; Before is the 1-based place to insert at, else the end.
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            MsoControlType type = Type == null || Type is Missing ? MsoControlType.msoControlButton : (MsoControlType)Convert.ToInt32(Type);
            ToolControl control;
            if (type == MsoControlType.msoControlButton)
                control = new ToolButton(this);
            else if (type == MsoControlType.msoControlPopup)
                control = new ToolPopup(this);
            else
                throw new ArgumentException("Unsupported control type " + type);
            int at = Before == null || Before is Missing ? m_List.Count : Math.Max(0, Math.Min(m_List.Count, Convert.ToInt32(Before) - 1));
            m_List.Insert(at, control);
            return control;
        }
    }

    public abstract class ToolControl : CommandBarControl
    {
        private readonly ToolControls m_Parent;

        internal ToolControl(ToolControls parent)
        {
            m_Parent = parent;
            Enabled = true;
            Visible = true;
        }

        public string Caption { get; set; }
        public string DescriptionText { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public string Tag { get; set; }
        public string TooltipText { get; set; }
        public int Index { get { return m_Parent.m_List.IndexOf(this) + 1; } }

        public void Delete(object Temporary)
        {
            m_Parent.m_List.Remove(this);
        }

        /// <summary>Whether the user can reach it: it and every popup it is in are enabled and visible.</summary>
        public bool Reachable
        {
            get { return Enabled && Visible && (m_Parent.Owner == null || m_Parent.Owner.Reachable); }
        }
    }

    public class ToolButton : ToolControl, CommandBarButton
    {
        internal ToolButton(ToolControls parent) : base(parent) { }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public stdole.IPictureDisp Picture { get; set; }
        public MsoButtonStyle Style { get; set; }

        /// <summary>The user clicks the button: raises Click; false when it cannot be reached.</summary>
        public bool Execute()
        {
            if (!Reachable)
                return false;
            bool cancelDefault = false;
            if (Click != null)
                Click(this, ref cancelDefault);
            return true;
        }
    }

    public class ToolPopup : ToolControl, CommandBarPopup
    {
        private readonly ToolControls m_Controls;

        internal ToolPopup(ToolControls parent) : base(parent)
        {
            m_Controls = new ToolControls(this);
        }

        public CommandBarControls Controls { get { return m_Controls; } }
        public IList<ToolControl> Items { get { return m_Controls.m_List.AsReadOnly(); } }
    }

    /// <summary>The ribbon the host shows: records the controls the add-in invalidates.</summary>
    public class RibbonUI : IRibbonUI
    {
        private readonly List<string> m_Invalidated = new List<string>();

        public void InvalidateControl(string ControlID)
        {
            m_Invalidated.Add(ControlID);
        }

        public IList<string> Invalidated { get { return m_Invalidated; } }
    }

    /// <summary>The control a ribbon callback is made for; Context is the inspector window.</summary>
    public class RibbonControl : IRibbonControl
    {
        private readonly string m_Id;
        private readonly string m_Tag;
        private readonly object m_Context;

        public RibbonControl(string id, string tag, object context)
        {
            m_Id = id;
            m_Tag = tag;
            m_Context = context;
        }

        public string Id { get { return m_Id; } }
        public string Tag { get { return m_Tag; } }
        public object Context { get { return m_Context; } }
    }

    /// <summary>The add-in's instance object Outlook passes to OnConnection.</summary>
    public class AddInInstance : COMAddIn
    {
        public string ProgId { get; set; }
    }
}
