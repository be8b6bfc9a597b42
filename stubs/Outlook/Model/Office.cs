// Stand-in for the Office interop object model (Microsoft.Office.Core from office.dll,
// Extensibility, stdole): the types and members the add-in uses, with the real names, namespaces,
// signatures and enum values. The in-memory behaviour is in OutlookStandIn (CommandBars.cs).
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public enum MsoAppLanguageID { msoLanguageIDUI = 2 }
    public enum MsoBarPosition { msoBarTop = 1 }
    public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }

    // The values are the Windows language ids (LCIDs).
    public enum MsoLanguageID
    {
        msoLanguageIDGerman = 1031,
        msoLanguageIDEnglishUS = 1033,
        msoLanguageIDSpanish = 1034,
        msoLanguageIDFrench = 1036,
        msoLanguageIDItalian = 1040,
        msoLanguageIDSimplifiedChinese = 2052,
        msoLanguageIDChineseHongKongSAR = 3076,
        msoLanguageIDSpanishModernSort = 3082,
        msoLanguageIDChineseSingapore = 4100,
        msoLanguageIDSpanishGuatemala = 4106,
        msoLanguageIDChineseMacaoSAR = 5124,
        msoLanguageIDSpanishCostaRica = 5130,
        msoLanguageIDSpanishPanama = 6154,
        msoLanguageIDSpanishDominicanRepublic = 7178,
        msoLanguageIDSpanishVenezuela = 8202,
        msoLanguageIDSpanishColombia = 9226,
        msoLanguageIDSpanishArgentina = 11274,
        msoLanguageIDSpanishEcuador = 12298,
        msoLanguageIDSpanishChile = 13322,
        msoLanguageIDSpanishUruguay = 14346,
        msoLanguageIDSpanishParaguay = 15370,
        msoLanguageIDSpanishBolivia = 16394,
        msoLanguageIDSpanishElSalvador = 17418,
        msoLanguageIDSpanishHonduras = 18442,
        msoLanguageIDSpanishNicaragua = 19466,
        msoLanguageIDSpanishPuertoRico = 20490
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>
    /// Only InvalidateControl is declared, while Office's IRibbonUI also has Invalidate and
    /// tab-activation methods, so add-in code that calls those does not compile against this stub.
    /// </summary>
    public interface IRibbonUI
    {
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    /// <summary>
    /// This stub declares no members, unlike Office's COMAddIn, which exposes ProgId, Description,
    /// Guid, Connect and Object.
    /// </summary>
    public interface COMAddIn { }

    public interface LanguageSettings
    {
        // The indexed property LanguageID[Id] as the interop assembly exposes it to C#.
        int get_LanguageID(MsoAppLanguageID Id);
    }

    public interface CommandBars
    {
        CommandBar Add([Optional] object Name, [Optional] object Position, [Optional] object MenuBar, [Optional] object Temporary);
    }

    public interface CommandBar
    {
        CommandBarControls Controls { get; }
        bool Visible { get; set; }
    }

    /// <summary>
    /// Only Add is declared; Office's CommandBarControls also has Count and an indexer over its
    /// controls.
    /// </summary>
    public interface CommandBarControls
    {
        CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary);
    }

    public interface CommandBarControl
    {
        string Caption { get; set; }
        string DescriptionText { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        string Tag { get; set; }
        string TooltipText { get; set; }
        int Index { get; }
        void Delete([Optional] object Temporary);
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface _CommandBarButton : CommandBarControl
    {
        stdole.IPictureDisp Picture { get; set; }
        MsoButtonStyle Style { get; set; }
    }
    public interface _CommandBarButtonEvents_Event
    {
        event _CommandBarButtonEvents_ClickEventHandler Click;
    }
    public interface CommandBarButton : _CommandBarButton, _CommandBarButtonEvents_Event { }

    public interface CommandBarPopup : CommandBarControl
    {
        CommandBarControls Controls { get; }
    }
}

namespace Extensibility
{
    public enum ext_ConnectMode { ext_cm_AfterStartup = 0, ext_cm_Startup = 1 }
    public enum ext_DisconnectMode { ext_dm_HostShutdown = 0, ext_dm_UserClosed = 1 }

    public interface IDTExtensibility2
    {
        void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref System.Array custom);
        void OnDisconnection(ext_DisconnectMode RemoveMode, ref System.Array custom);
        void OnAddInsUpdate(ref System.Array custom);
        void OnStartupComplete(ref System.Array custom);
        void OnBeginShutdown(ref System.Array custom);
    }
}

namespace stdole
{
    // A COM interface: AxHost.GetIPictureDispFromPicture returns a COM object cast to it.
    [ComImport, Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPictureDisp { }
}
