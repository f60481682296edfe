/*
 * Declares the contracts, enums and one constants class shared across the management layer: HMI
 * simulation, XML data access, language, logging, device communication, the output window, project
 * items, settings, themes, links to an external engineering tool, units of work and the project
 * item tree. In the output window, an IVPOutputManager keeps IVPOutputController instances keyed
 * by Guid, each controller holds IVPOutputEntry records, and each entry carries IVPActionItem
 * objects whose Action is a predicate over an EVPActionTypes value and that entry. The tool link
 * runs as a chain: plugin, then connector, then data provider, then project, then device, then
 * IVPDataType lists, then nested IVPVariableDefinition trees. Engineering-system objects stay
 * typed as object and are reached through PropertyInfo, MethodInfo and Type lookups. Setting ids
 * and names are held as const values in VPSettingsConst, and the settings and view-settings
 * contracts address entries by uint ids and Guids.
 */
namespace Pelnolia.VPSystem.VPManagement.Hmi.HmiLocalWebServer
{
    using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
    using Pelnolia.VPSystem.VPObjects.VPElements.Hmi;

    /// <summary>
    /// Starting has two overloads, one with no argument and one that takes an IVPHmiDisplay. The
    /// running state is read through the WebServerStarted method, and the selected project and
    /// browser are settable properties.
    /// </summary>
    public interface IVPHmiSimulationManager
    {
        IVPHmiComponent HmiComponent { get; }

        IVPHmiWebProject SelectedHmiProject { get; set; }

        IVPLocWebBrowser SelectedWebBrowser { get; set; }

        void Start();

        void Start(IVPHmiDisplay display);

        /// <summary>
        /// webProject is optional and defaults to null, so Stop() and Stop(project) bind to this
        /// one member. The compiler copies an optional parameter's default into each calling
        /// assembly, so changing the default here means those callers must be rebuilt.
        /// </summary>
        void Stop(IVPHmiWebProject webProject = null);

        bool WebServerStarted();
    }

    /// <summary>
    /// Open takes no argument and OpenDisplay takes one IVPHmiDisplay; an instance of this type is
    /// what IVPHmiSimulationManager.SelectedWebBrowser holds.
    /// </summary>
    public interface IVPLocWebBrowser
    {
        void Open();

        void OpenDisplay(IVPHmiDisplay display);

        string Name { get; set; }
    }
}

namespace Pelnolia.VPSystem.VPManagement.Hmi.HmiMovicon
{
    /// <summary>
    /// The three status flags and ErrorMessage are all settable and independent at the type level,
    /// so any holder can overwrite one without touching the others.
    /// </summary>
    public interface IVPHmiMoviconProjectService
    {
        bool ExecutionSucceded { get; set; }

        bool ProjectCreated { get; set; }

        bool PanelCreated { get; set; }

        string ErrorMessage { get; set; }
    }
}

namespace Pelnolia.VPSystem.VPManagement.Interface
{
    using System.Xml.Linq;

    using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;

    /// <summary>
    /// SourcePath is settable, but Storage and Parser are get-only. A caller can therefore change
    /// the path but cannot swap the XDocument or parser instance through this contract.
    /// </summary>
    public interface IVPXmlDataContext
    {
        string SourcePath { get; set; }

        XDocument Storage { get; }

        IVPXmlParser Parser { get; }
    }
}

namespace Pelnolia.VPSystem.VPManagement.Language
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Because this extends INotifyPropertyChanged, bindings can subscribe to PropertyChanged. Text
    /// is looked up by an int id in three ways: the indexer returns a VPLanguageTextItem, GetText
    /// returns a string, and the two-argument GetText takes a fallback text.
    /// </summary>
    public interface IVPLanguageManager : INotifyPropertyChanged
    {
        CultureInfo ActiveCulture { get; }

        Collection<VPLanguageItem> Languages { get; }

        VPLanguageItem ActiveLanguageKey { get; set; }

        VPLanguageTextItem this[int id] { get; }

        string GetText(int id);

        string GetText(int id, string defaultText);

        string GetTextExplicit(int id);
    }
}

namespace Pelnolia.VPSystem.VPManagement.Logging
{
    using System;
    using System.Xml.Linq;

    public interface IVPLogEntry
    {
        string Level { get; set; }

        string Message { get; set; }

        /// <summary>
        /// The uint type limits Number to 0 through 4294967295 and rules out negative values.
        /// </summary>
        uint Number { get; set; }

        DateTime Time { get; set; }

        string TimeFormat { get; }

        /// <summary>
        /// Every class already inherits a public ToString from object, so an implementer meets this
        /// member even without overriding it. Without an override, the text is the type name rather
        /// than entry content.
        /// </summary>
        string ToString();

        XElement ToStringXml();

        string User { get; set; }
    }
}

namespace Pelnolia.VPSystem.VPManagement.Logicanalyzer
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    using Pelnolia.VPSystem.VPObjects.VPModuls;

    /// <summary>
    /// TVar has no constraint, so the compiler accepts any type for the variable and list methods;
    /// type mismatches can only be detected at run time. The two XML members mirror each other per
    /// IVPCpuDevice: one consumes an XElement and the other produces one.
    /// </summary>
    public interface IVPLogicAnalyzerVariableProcessing
    {
        bool CheckIfAnyDevices();

        bool CheckForInvalidTypes<TVar>(TVar variable, string newValue);

        void AddVariables<TVar>(List<TVar> copyList);

        void RemoveVariables<TVar>(List<TVar> removeList);

        void GetCollectionFromXml(IVPCpuDevice cpuDevice, XElement signalItemCollectionXml);

        XElement GetXmlFromSignalItemCollection(IVPCpuDevice cpuDevice);
    }
}

namespace Pelnolia.VPSystem.VPManagement.OnlineManagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq.Expressions;

    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;
    using Pelnolia.VPSystem.VPTypes.BaseTypes;
    using Pelnolia.VPSystem.VPTypes.Interfaces;
    using Pelnolia.VPSystem.VPTypes.Interfaces.Server;

    /// <summary>
    /// Ports, port types and adapters are ObservableCollection instances, so bound views see items
    /// added or removed. Baudrates is a plain Collection and raises no change notifications. The
    /// two events use EventHandler and EventHandler&lt;EventArgs&gt;, which have the same
    /// signature.
    /// </summary>
    public interface IVPCommunicationConnector
    {
        Collection<VPBaudrate> Baudrates { get; }

        ObservableCollection<ushort> ComPorts { get; }

        ObservableCollection<VPOnlineManagerPortType> PortTypes { get; }

        ObservableCollection<VPAdapterItem> NetworkAdapters { get; }

        ObservableCollection<VPAdapterItem> SimulationAdapters { get; }

        IVPExceptionManager ExceptionManager { get; set; }

        event EventHandler ComPortsUpdatedEvent;

        event EventHandler<EventArgs> NetworkAddressChangeEvent;

        void RefreshNetworkAdapters();

        VPOnlineManagerPortType ParsePortType(string port);

        void Disconnect(object item);

        IVPCommunicationObject ConnectAndGetCommands(object item);

        /// <summary>
        /// The new() constraint lets an implementation construct T with new T(). The non-generic
        /// overload takes only the item.
        /// </summary>
        IVPCommunicationObject ConnectAndGetCommands<T>(object item)
            where T : IVPCommunicationObject, new();

        void RegisterComPorts();

        void DisconnectAll();

        /// <summary>
        /// criteria defaults to null and is an expression tree rather than a delegate. An
        /// implementation can inspect it or call Compile() to get a runnable Func before filtering.
        /// </summary>
        IEnumerable<IVPCommunicationObject> GetCommunicationObjects(Expression<Func<IVPCommunicationObject, bool>> criteria = null);

        IVPDeviceCommunicationManager CreateDeviceCommunicationManager(IVPDevice ownerDevice);

        void Initialize();
    }

    /// <summary>
    /// Identifier is a byte and holds 0 to 255, while SubDeviceIndex and CurrentJobId are ushort
    /// and hold 0 to 65535. In C#'s default unchecked context, adding 1 to a ushort at 65535 wraps
    /// it to 0.
    /// </summary>
    public interface IVPCommunicationObject
    {
        object ItemOwner { get; set; }

        void Initialize();

        void Close();

        Guid ConnectionId { get; set; }

        byte Identifier { get; set; }

        ushort SubDeviceIndex { get; set; }

        ushort CurrentJobId { get; set; }
    }

    public interface IVPCustomError
    {
        void OnError();
    }
}

namespace Pelnolia.VPSystem.VPManagement.OutputManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Windows.Controls;

    using Pelnolia.VPSystem.VPManagement.CommandManagement;
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPObjects.VPActionObjects;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
    using Pelnolia.VPSystem.VPTypes.BaseTypes;
    using Pelnolia.VPSystem.VPTypes.Enumeration;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    /// <summary>
    /// The ushort backing numbers the members in order: Manual is 0, Automatic 1, SemiAutomatic 2,
    /// and so on up to MostOutput at 7. default(EVPActionAutomationType) is therefore Manual.
    /// </summary>
    public enum EVPActionAutomationType : ushort
    {
        Manual,

        Automatic,

        SemiAutomatic,

        // Further kinds the S7 system's consistency actions name; only SemiAutomatic changes how an action runs.
        UndoAutomated,

        PrivilegedAccess,

        Extended,

        MainAction,

        MostOutput,

        /// <summary>
        /// None and Semi are aliases that share the values 0 and 2 with Manual and SemiAutomatic.
        /// Enum.ToString and Enum.GetName may return either name for a shared value, so compare
        /// values rather than text.
        /// </summary>
        None = Manual,

        Semi = SemiAutomatic
    }

    /// <summary>
    /// Members count up from OpenContext = 0 with a uint backing, ending at FixProblem_SymbolFix =
    /// 28. Inserting a member anywhere in this run shifts every later value by one. UserAction1 is
    /// pinned at 0x100, so the user actions do not move unless this run grows past 255.
    /// </summary>
    public enum EVPActionTypes : uint
    {
        OpenContext = 0,

        ConfirmError,

        HeaderConfiguration,

        InterfaceRelation,

        InterfaceTimestamp,

        VariableRelation,

        VariableBlockReferenceRelation,

        CompileRequirement,

        JumpToContextNetworkCodeLine,

        CreateCodeUnit,

        SymbolicChanged,

        ManualSyncCallParametersInCallingBlock,

        AutomaticSyncCallParametersInCallingBlock,

        ManualFunctionCallParameterErrorInCallingBlock,

        ManualRepairInvalidSymbolic,

        /// <summary>
        /// None sits at 15, not 0. An uninitialized field or default(EVPActionTypes) therefore
        /// reads as OpenContext, not None.
        /// </summary>
        None,

        Open,

        GoTo,

        GotoObject,

        Public,

        ShowProperties,

        CopyToClipBoard,

        CompileCodeUnit,

        OpenConsistencySource,

        MultiLevelNavigation,

        DeclareUpdatingSymbolUsageRequired,

        ConsistencyResolveNameErrorCode,

        ConsistencyUsageResolveError,

        FixProblem_SymbolFix,

        /// <summary>
        /// 0x100 is 256, so UserAction1 through UserAction10 take 256 through 265.
        /// </summary>
        UserAction1 = 0x100,

        UserAction2,

        UserAction3,

        UserAction4,

        UserAction5,

        UserAction6,

        UserAction7,

        UserAction8,

        UserAction9,

        UserAction10,

        /// <summary>
        /// 0xFFFF is 65535. The uint backing holds larger values too; for example,
        /// (EVPActionTypes)(0xFFFF + 1) is 65536, which no member names, so Enum.IsDefined returns
        /// false for it.
        /// </summary>
        DynamicUserActionStart = 0xFFFF
    }

    /// <summary>
    /// Register is 0, Activate 1 and Remove 2.
    /// </summary>
    public enum EVPOutputControllerEventType
    {
        Register,

        Activate,

        Remove
    }

    /// <summary>
    /// Action is an expression tree over an action type and an entry that yields bool, so running
    /// it needs Compile(). IVPOutputManager.CreateDefaultActionItem takes a plain Func instead. The
    /// compiler cannot turn a delegate value into an expression tree, so filling Action from it
    /// needs a lambda that calls the delegate. Being IDisposable, an item can be released with
    /// using.
    /// </summary>
    public interface IVPActionItem : IVPTreeItemTooltipOwner, IVPGlobalEventCacheOwner, IDisposable
    {
        Expression<Func<EVPActionTypes, IVPOutputEntry, bool>> Action { get; }

        EVPActionTypes ActionType { get; }

        bool IsMainActionCommand { get; set; }

        string ImageSource { get; set; }

        string UICaption { get; set; }

        int Sequence { get; set; }

        EVPActionAutomationType AutomationType { get; set; }

        void SetTooltipInfo(string header, string message, string description = "", string remark = "");

        /// <summary>
        /// The argument has the same type as Action's second parameter, so the same entry can be
        /// passed to both the predicate and the execution.
        /// </summary>
        void OnExecuteAction(IVPOutputEntry param);
    }

    /// <summary>
    /// The int LineNumber and ColumnNumber here differ from the uint Line and Column on
    /// IVPOutputEntry. An unchecked cast of -1 to uint gives 4294967295, so a negative value must
    /// be handled before copying it across.
    /// </summary>
    public interface IVPDisplayErrorCodePosition
    {
        string BlockName { get; set; }

        int NetworkNumber { get; set; }

        object CodeElement { get; set; }

        int LineNumber { get; set; }

        int ColumnNumber { get; set; }

        int ErrorCode { get; set; }
    }

    /// <summary>
    /// This adds CodePositionDetail, and IVPOutputEntryGraphical carries the same pair of
    /// CodeElement and CodePositionDetail.
    /// </summary>
    public interface IVPDisplayErrorCodePositionGraphical : IVPDisplayErrorCodePosition
    {
        EVPGraphicalCodePosition CodePositionDetail { get; set; }
    }

    public interface IVPErrorType
    {
        /// <summary>
        /// ImageObject is a WPF Image element. WPF elements must be used on the thread that created
        /// them and can have only one visual parent at a time, so one instance cannot appear in two
        /// places at once.
        /// </summary>
        Image ImageObject { get; set; }

        string ImageSource { get; set; }

        string UICaption { get; }

        EVPErrorTypes ErrorType { get; }
    }

    /// <summary>
    /// ControllerId is get-only and has the Guid type used as the key of
    /// IVPOutputManager.Controllers. AddEntries takes an array, and CreateOutputEntry hands out new
    /// entries from the controller.
    /// </summary>
    public interface IVPOutputController
    {
        object View { get; set; }

        string ImageSource { get; set; }

        string Title { get; set; }

        string ViewName { get; set; }

        VPCommand Command { get; set; }

        Guid ControllerId { get; }

        string UICaption { get; }

        bool IsTraceOutSuspended { get; set; }

        IEnumerable<IVPOutputEntry> GetOutputList();

        void AddEntry(IVPOutputEntry entry);

        void AddEntries(IVPOutputEntry[] entries);

        /// <summary>
        /// criteria defaults to null and is an expression tree, so implementations can compile or
        /// inspect it to pick the entries to clear.
        /// </summary>
        void ClearOutput(Expression<Func<IVPOutputEntry, bool>> criteria = null);

        IVPOutputEntry CreateOutputEntry();
    }

    /// <summary>
    /// Entries nest through SubItems, which holds entries of the same type. Identifier and
    /// TimeStamp are get-only, while Column, Index and Line are uint and cannot hold negative
    /// values.
    /// </summary>
    public interface IVPOutputEntry
    {
        object Identifier { get; }

        string Source { get; set; }

        IVPErrorType ErrorType { get; set; }

        IEnumerable<IVPActionItem> Actions { get; }

        IVPProject Project { get; set; }

        uint Column { get; set; }

        uint Index { get; set; }

        uint Line { get; set; }

        string Message { get; set; }

        object MessageObject { get; set; }

        DateTime TimeStamp { get; }

        string MessageDetail { get; set; }

        int ErrorCode { get; set; }

        IEnumerable<IVPOutputEntry> SubItems { get; }

        IVPDevice Device { get; set; }

        string DeviceName { get; }

        /// <summary>
        /// Clone takes an entry as its argument and returns an IVPOutputEntry.
        /// </summary>
        IVPOutputEntry Clone(IVPOutputEntry entry);

        bool Deleted { get; set; }
    }

    /// <summary>
    /// Network is uint, and ModelSource links the entry to an IVPItem in the project item tree.
    /// </summary>
    public interface IVPOutputEntryExt : IVPOutputEntry
    {
        uint Network { get; set; }

        IVPItem ModelSource { get; set; }
    }

    public interface IVPOutputEntryGraphical : IVPOutputEntryExt
    {
        object CodeElement { get; set; }

        EVPGraphicalCodePosition CodePositionDetail { get; set; }
    }

    /// <summary>
    /// Controllers maps Guid to controller. Its indexer throws KeyNotFoundException for an absent
    /// id, while TryGetValue returns false instead. ClearList has one overload for a single
    /// controller and one without arguments. ControllerEventHandler uses
    /// VPOutputControllerEventArgs.
    /// </summary>
    public interface IVPOutputManager
    {
        event EventHandler<VPOutputControllerEventArgs> ControllerEventHandler;

        Dictionary<Guid, IVPOutputController> Controllers { get; }

        IVPActionItem CreateDefaultActionItem(Func<EVPActionTypes, IVPOutputEntry, bool> action);

        IVPOutputEntry CreateDefaultOutputEntry(Guid controllerId);

        IVPErrorType CreateErrorType(EVPErrorTypes errorType);

        /// <summary>
        /// caption defaults to null when omitted.
        /// </summary>
        IVPOutputController CreateOutputController(Guid controllerId, string caption = null);

        void RaiseEvent(IVPOutputEntry entry, Guid controllerId);

        void ClearList(Guid controllerId);

        void ClearList();

        void RegisterOutputController(IVPOutputController controller);

        void UnregisterOutputController(IVPOutputController controller);

        void ActivateOutputController(Guid controllerId);
    }

    public interface IVPOutputOwner
    {
        string Caption { get; set; }
    }
}

namespace Pelnolia.VPSystem.VPManagement.ProjectManagement
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
    using Pelnolia.VPSystem.VPTypes.Interfaces.Server;

    public interface IVPProjectItemHasChanges
    {
        bool HasChanges();
    }

    /// <summary>
    /// This combines IVPExchangeable and IVPServerConfigurationOptions. Both operations return
    /// Task, so an exception thrown inside an async implementation is stored in the task and
    /// surfaces only when the caller awaits it.
    /// </summary>
    public interface IVPProjectItemOpcUa : IVPExchangeable, IVPServerConfigurationOptions
    {
        string Name { get; }

        IEnumerable<IVPDownloadObject> OpcUaDownloadObjects { get; set; }

        int ConfigurationNumber { get; }

        /// <summary>
        /// withDialogResult defaults to false.
        /// </summary>
        Task ExportOpcUaProjectToTarFileAsync(string path, bool withDialogResult = false);

        Task TriggerOpcUaProjectCreationAsync();
    }
}

namespace Pelnolia.VPSystem.VPManagement.SettingsManagement
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// Symbolic is 0, so default(EVPAddressingType) is Symbolic.
    /// </summary>
    public enum EVPAddressingType
    {
        Symbolic,

        Absolute
    }

    /// <summary>
    /// CustomPrefix is 0 and is the default(EVPSymbolicFormat) value.
    /// </summary>
    public enum EVPSymbolicFormat
    {
        CustomPrefix,

        HungarianNotation,

        RegularPrefix
    }

    /// <summary>
    /// Storage is addressed by project Guids. ReadViewSetting returns synchronously, while both
    /// WriteViewSetting overloads return Task and must be awaited to observe failures. Added
    /// setting sources are handled by a register, remove-from-storage and clear trio.
    /// </summary>
    public interface IVPProjectViewSettingsManager : IDisposable
    {
        VPApplicationViewPropertiesSettings ReadViewSetting(IVPViewSettingsOwner settingsOwner);

        Task WriteViewSetting(IVPViewSettingsOwner settingsOwner);

        Task WriteViewSetting(IVPSettingSource settingsource);

        void ClearSettings();

        void ProjectSettingsFolderDelete(Guid projectId);

        void MoveSettingsStorage(Guid originalProjectId, Guid newProjectId);

        void CopySettingToStorage(Guid originalProjectId, Guid newProjectId);

        void CopySettingSourceToStorage(Guid sourceRootSettingId, Guid sourceSettingId, Guid targetRootSettingId, Guid targetSettingId);

        /// <summary>
        /// All three ids are nullable Guid, so null is a legal argument for each.
        /// </summary>
        void RemoveSettingFromStorage(Guid? projectId, Guid? settingsOwner, Guid? containerId);

        void RemoveAddedSettingSourceFromStorage();

        void RegisterAddedSettingSource(IVPSettingSource source);

        void ClearAddedSettingSources();
    }

    /// <summary>
    /// SettingId is settable but RootSettingId is get-only. CopySettingSourceToStorage takes both
    /// kinds of id for the source and for the target.
    /// </summary>
    public interface IVPSettingSource
    {
        Guid SettingId { get; set; }

        Guid RootSettingId { get; }
    }

    /// <summary>
    /// The indexer returns object, so callers cast the result. The new() constraint on
    /// GetOrCreateSetting lets an implementation build a TV when none exists for the id.
    /// </summary>
    public interface IVPSettingsManager
    {
        object this[uint settingId] { get; set; }

        IVPProjectViewSettingsManager ViewSettingsManager { get; }

        TV GetOrCreateSetting<TV>(uint settingId, string settingName) where TV : VPSettingNodeBase, new();

        void Save();
    }

    /// <summary>
    /// ViewPropertyId is uint and ViewPropertyName is string, the same two types as the id and name
    /// constants in VPSettingsConst.
    /// </summary>
    public interface IVPViewSettingsOwner
    {
        bool IsSettingsChanged { get; set; }

        VPApplicationViewPropertiesSettings ViewSettings { get; }

        Guid ProjectRootId { get; }

        Guid SettingId { get; }

        uint ViewPropertyId { get; }

        string ViewPropertyName { get; }
    }

    /// <summary>
    /// These are const fields. C# copies const values into every assembly that reads them at
    /// compile time, so changing one means rebuilding those assemblies. Ids and names come in pairs
    /// by member name, such as ViewIdZoomRatio and ViewZoomRatio.
    /// </summary>
    public static class VPSettingsConst
    {
        public const uint LanguageUI = 0x00000001;

        public const uint LanguageMnemonic = 0x00000002;

        public const uint AddressingType = 0x000003E9;

        public const uint SymbolicAddressingPrefix = 0x000003EA;

        public const uint IsDialogSupportActive = 0x000003EB;

        public const uint SymbolicFormat = 0x000003EC;

        public const uint IsTypeSafetyForOperandsActive = 0x0000044D;

        public const uint IsOperandInfoVisible = 0x000004B1;

        public const uint StartScreen = 0x00000515;

        public const uint ApplicationTop = 0x00000516;

        public const uint ApplicationLeft = 0x00000517;

        public const uint ApplicationWidth = 0x00000518;

        public const uint ApplicationHeight = 0x00000519;

        public const uint ApplicationIsMaximized = 0x0000051A;

        public const uint ApplicationLoadLastProjectOptionId = 0x0000051E;

        public const uint ApplicationLastProjectId = 0x0000051F;

        public const uint ViewIdWatchTable = 0x00002711;

        public const uint ViewIdSymbolTable = 0x00002712;

        public const uint ViewIdProgramEditor = 0x0000271A;

        public const uint ViewIdDataEditor = 0x0000271B;

        public const uint GridColumnSettings = 0x70000001;

        public const uint GridColumnGroupingSetting = 0x70000100;

        public const uint ExpertModeSetting = 0x70001000;

        public const uint ViewGeneralSettings = 0x70010000;

        public const uint ViewAreaRangeSetting = 0x70010001;

        public const uint ViewIdExpandState = 0x70010002;

        public const uint ViewIdActiveState = 0x70010003;

        public const uint ViewIdTitleVisible = 0x70010004;

        public const uint ViewIdCommentVisible = 0x70010005;

        public const uint ViewIdHistoryVisible = 0x70010006;

        public const uint ViewIdOptionVisible = 0x70010007;

        public const uint ViewIdAdditionalInfoVisible = 0x70010008;

        public const uint ViewIdZoomRatio = 0x70010009;

        public const uint ViewIdProgramNetwork = 0x70010020;

        public const uint ViewIdProgramNetworkMonitoringMarginPosition = 0x70010021;

        public const uint ViewIdProgramNetworkMonitoringMarginAlignment = 0x70010022;

        public const uint ViewIdTableEditors = 0x70010030;

        public const uint ViewIdProjectTreeviewNodeStates = 0x70010050;

        public const string ViewTableEditors = "Editor.View.Variable.Table";

        public const string ViewNameWatchTable = "watch table";

        public const string ViewNameSymbolTable = "symbol table";

        public const string ControlDatagrid = "Data table";

        public const string ControlHistoryGrid = "History table";

        public const string ViewExpertMode = "Expert Mode";

        public const string ViewNameProgramEditor = "program editor";

        public const string ViewNameProgramEditorNetworks = "program editor network container";

        public const string ViewNameProgramEditorNetwork = "program editor network";

        public const string ViewNameDataEditor = "data editor";

        public const string ViewGeneralProperties = "view properties container";

        public const string ViewAreaSplitRatio = "view split ratio";

        public const string ViewProgramNetwork = "view program network";

        public const string ViewExpandState = "view expand state";

        public const string ViewActiveState = "view active state";

        public const string ViewTitleVisible = "view title visible";

        public const string ViewCommentVisible = "view comment visible";

        public const string ViewHistoryVisible = "view history visible";

        public const string ViewOptionVisible = "view options visible";

        public const string ViewAdditionalInfoVisible = "view info visible";

        public const string ViewZoomRatio = "view zoom ratio";

        public const string ViewProgramNetworkMonitoringMarginPosition = "network monitoring margin position";

        public const string ViewProgramNetworkMonitoringMarginAlignment = "network monitoring margin alignment";

        public const string ApplicationLoadLastProjectOptionName = "Application.Startup.Option.LastProject";

        public const string ApplicationLastProjectName = "Application.Startup.Option.LastProject.Id";

        public const string ViewProjectTreeviewNodeStates = "Application.Project.Treeview.Node.State.Id";

        /// <summary>
        /// Both folder values are braced uppercase GUID text held as strings. Guid.ToString("B")
        /// yields lowercase hex, so an ordinal string comparison with these fails; Guid.Parse or a
        /// case-insensitive comparison does not.
        /// </summary>
        public const string LocalComponentsFolder = "{45FB8BE0-05FA-425B-9E0F-7FDD528E31FD}";

        public const string DezentralComponentsFolder = "{8DE4F6E8-C4F4-4C1B-B9C6-FD890355AC2C}";
    }
}

namespace Pelnolia.VPSystem.VPManagement.Themes
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// The current theme can be assigned directly or chosen by a XAML URI string through
    /// SetCurrentThemeByUri. Themes has a setter, so the whole collection can be replaced.
    /// </summary>
    public interface IVPThemeManager
    {
        Collection<VPTheme> Themes { get; set; }

        VPTheme CurrentTheme { get; set; }

        void SetCurrentThemeByUri(string xamlUri);
    }
}

namespace Pelnolia.VPSystem.VPManagement.ToolJunction
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;

    using Pelnolia.VPSystem.VPManagement.Language;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
    using Pelnolia.VPSystem.VPTypes.BaseTypes;
    using Pelnolia.VPSystem.VPTypes.Enumeration;

    /// <summary>
    /// The enum has no [Flags] attribute and takes the values 0, 1 and 2. WithDefaults |
    /// WithReadOnly would give 3, which no member names.
    /// </summary>
    public enum EVPExportOptions
    {
        None,

        WithDefaults,

        WithReadOnly
    }

    /// <summary>
    /// The Description attribute texts are separate from the member names and are read through
    /// reflection. Renaming a member therefore leaves its display text unchanged, and editing the
    /// text leaves the identifier unchanged.
    /// </summary>
    public enum EVPThirdPartyTool
    {
        [Description("Siemens TIA Portal")]
        SiemensTiaPortal,

        [Description("STEP 7 ")]
        Step7,

        [Description("Unknow")]
        Unknown
    }

    /// <summary>
    /// Four get-only Is flags classify the type, and VariableDefinitions holds its members.
    /// AsciiStream and ExportedFile are settable, so their text and file can be set after the type
    /// is built.
    /// </summary>
    public interface IVPDataType
    {
        List<IVPVariableDefinition> VariableDefinitions { get; }

        string Name { get; }

        string ReferenceTypeName { get; set; }

        bool IsUserDefinedType { get; }

        bool IsDataBlock { get; }

        bool IsInstanceDataBlock { get; }

        bool IsFunctionalBlock { get; }

        string TypeName { get; set; }

        int DataTypeNumber { get; }

        string UserDefinedTypeRealName { get; }

        string AsciiStream { get; set; }

        FileInfo ExportedFile { get; set; }
    }

    /// <summary>
    /// If the dictionary uses the default string comparer, lookups are ordinal and case-sensitive,
    /// so a tool type name must match its key's casing exactly.
    /// </summary>
    public interface IVPDataTypeMapping
    {
        Dictionary<string, string> ToolTypeToS7VariableTypeMappingTable { get; }
    }

    public interface IVPDeviceToolData
    {
        IVPToolProject Project { get; }

        IVPToolDevice Device { get; }
    }

    public interface IVPEsApiAssemblyObjects
    {
        IVPEsProperties Properties { get; }

        IVPEsTypes Types { get; }

        IVPEsMethods Methods { get; }
    }

    /// <summary>
    /// EsEntryPoint is typed as object and EsApiAssembly as Assembly, so callers reach the
    /// engineering system through reflection. AssemblyObjects supplies the PropertyInfo, Type and
    /// MethodInfo lookups for this. Connecting and disconnecting are separate calls.
    /// </summary>
    public interface IVPEsApiWrapper
    {
        object EsEntryPoint { get; }

        IVPEsApiAssemblyObjects AssemblyObjects { get; }

        IVPEsDeviceItemCommunicationSettings CommunicationSettings { get; set; }

        void DisconnectFromEngineeringSystem();

        void ConnectToEngineeringSystem();

        string IdentifyAndGetApiAssemblyFullName(string engineeringSystemSchemaPath);

        Assembly EsApiAssembly { get; }
    }

    public interface IVPEsDevice
    {
        IReadOnlyCollection<IVPEsDeviceItem> DeviceItems { get; }

        string Name { get; }
    }

    /// <summary>
    /// Device items form a tree through DeviceItems, so reaching every item needs a recursive walk.
    /// EsDeviceItemObject and GetAttribute return object and need casting.
    /// </summary>
    public interface IVPEsDeviceItem
    {
        IVPEsDeviceItemCommunicationSettings DeviceItemCommunicationSettings { get; }

        IReadOnlyCollection<IVPEsDeviceItem> DeviceItems { get; }

        object EsDeviceItemObject { get; }

        string Name { get; }

        object GetAttribute(string attributeName);

        IVPEsSoftwareContainer GetSoftwareContainer();
    }

    /// <summary>
    /// The four addresses are plain strings, so their type does no format checking.
    /// </summary>
    public interface IVPEsDeviceItemCommunicationSettings
    {
        string IpAddressCp { get; set; }

        string IpAddressProfinetController { get; set; }

        string SubnetMaskIpAddress { get; set; }

        string RouterAddress { get; set; }
    }

    /// <summary>
    /// The key is typed as the Enum base class, so a value of any enum type is accepted. The
    /// returned MethodInfo is run with Invoke, passing a target instance (or null for static
    /// methods) and an object array of arguments.
    /// </summary>
    public interface IVPEsMethods
    {
        MethodInfo Get(Type typeToGetTheMethod, Enum methodToGet);
    }

    public interface IVPEsPlcBlock
    {
        string Name { get; }

        string PlcBlockTypeName { get; }

        void Export(FileInfo fileToExport, EVPExportOptions exportOptions);
    }

    /// <summary>
    /// SystemBlockGroups and Groups both return the same nested group type. Collecting every block
    /// means reading Blocks at each level and recursing into the groups.
    /// </summary>
    public interface IVPEsPlcBlockSystemGroup
    {
        IEnumerable<IVPEsPlcSystemBlockGroup> SystemBlockGroups { get; }

        IEnumerable<IVPEsPlcBlock> Blocks { get; }

        IEnumerable<IVPEsPlcSystemBlockGroup> Groups { get; }
    }

    public interface IVPEsPlcSoftware
    {
        IVPEsPlcBlockSystemGroup BlockGroup { get; }

        IVPEsPlcTagTableGroup TagTableGroup { get; }

        IVPEsPlcTypeSystemGroup TypeGroup { get; }
    }

    public interface IVPEsPlcSystemBlockGroup
    {
        IEnumerable<IVPEsPlcBlock> Blocks { get; }

        IEnumerable<IVPEsPlcSystemBlockGroup> Groups { get; }
    }

    public interface IVPEsPlcTag
    {
        string DataTypeName { get; }

        string LogicalAddress { get; }

        string Name { get; }
    }

    /// <summary>
    /// Tag table groups nest through Groups, and Parent is typed as object.
    /// </summary>
    public interface IVPEsPlcTagTableGroup
    {
        IEnumerable<IVPEsPlcTagTableGroup> Groups { get; }

        string Name { get; }

        object Parent { get; }

        IEnumerable<IVPEsTagTable> TagTables { get; }
    }

    public interface IVPEsPlcType
    {
        string Name { get; }

        string PlcTypeTypeName { get; }

        void Export(FileInfo fileToExport, EVPExportOptions exportOptions);
    }

    public interface IVPEsPlcTypeSystemGroup
    {
        IEnumerable<IVPEsPlcTypeSystemGroup> Groups { get; }

        IEnumerable<IVPEsPlcType> Types { get; }
    }

    public interface IVPEsProject
    {
        IEnumerable<IVPEsDevice> Devices { get; }

        string Name { get; }
    }

    public interface IVPEsProperties
    {
        PropertyInfo Get(Type typeToGetTheProperty, Enum propertyToGet);
    }

    public interface IVPEsSoftwareContainer
    {
        IVPEsPlcSoftware PlcSoftware { get; }
    }

    public interface IVPEsTagTable
    {
        string Name { get; }

        IEnumerable<IVPEsPlcTag> Tags { get; }
    }

    public interface IVPEsType
    {
        Type Type { get; }

        string TypeFullName { get; }
    }

    /// <summary>
    /// Get resolves a Type by full name, and Types exposes a read-only list of the wrapped types.
    /// </summary>
    public interface IVPEsTypes
    {
        Assembly InputAssembly { get; }

        System.Collections.ObjectModel.ReadOnlyCollection<IVPEsType> Types { get; }

        Type Get(string typeFullNameToGet);
    }

    /// <summary>
    /// Four List properties group the data types by kind. InvalidDataTypes maps a string key to a
    /// list, with AddInvalidDataType taking a string block type and one unsupported variable type.
    /// </summary>
    public interface IVPProjectData
    {
        string ExportPathAwlSources { get; }

        List<IVPDataType> VariableTables { get; }

        List<IVPDataType> DataBlocks { get; }

        List<IVPDataType> FunctionalBlocks { get; }

        List<IVPDataType> UserDefinedTypes { get; }

        Dictionary<string, List<VPNotSupportedVariableType>> InvalidDataTypes { get; }

        void AddInvalidDataType(string blockType, VPNotSupportedVariableType notSupportedVariableType);
    }

    /// <summary>
    /// Connect takes a schema path string, and DataProvider exposes the data source that the chain
    /// reads from.
    /// </summary>
    public interface IVPToolConnector
    {
        IVPToolDataProvider DataProvider { get; }

        void Connect(string tciDataSchemaPath);

        void Disconnect();
    }

    public interface IVPToolDataProvider
    {
        IVPEsApiWrapper EsApiWrapper { get; }

        IVPToolProject GetProject();

        IVPDataTypeMapping DataTypeMapping { get; }

        IVPEsDeviceItemCommunicationSettings GetCommunicationSettings();

        object EngineeringSystemEntryObject { get; set; }
    }

    /// <summary>
    /// All four getters take the same IVPProjectData and return List&lt;IVPDataType&gt;.
    /// </summary>
    public interface IVPToolDevice
    {
        string Name { get; }

        string ParentStationName { get; }

        List<IVPDataType> GetVariableTables(IVPProjectData projectData);

        List<IVPDataType> GetUserDefinedDataTypes(IVPProjectData projectData);

        List<IVPDataType> GetDataBlocks(IVPProjectData projectData);

        List<IVPDataType> GetFunctionalBlocks(IVPProjectData projectData);
    }

    /// <summary>
    /// GenerateProjectStructure and GetData return Task, so exceptions from async implementations
    /// surface only when the task is awaited. The other operations are synchronous.
    /// </summary>
    public interface IVPToolJunctionBase
    {
        IVPToolConnector ToolConnector { get; }

        void CheckDeviceToolMutex();

        Task GenerateProjectStructure();

        Task<IVPDeviceToolData> GetData();

        void OpenDeviceTool();

        void SaveProjectAsXml(IVPProject itemData);

        void TakeLanguageFromExternalTool();

        string EncryptedProjectDataFileName { get; }

        string SavedProjectDataFileFulleName { get; set; }

        IVPToolJunctionDataProviderPlugin ToolJunctionDataProviderPlugin { get; set; }
    }

    /// <summary>
    /// A plugin describes itself through three strings and creates its IVPToolConnector through
    /// GetConnector.
    /// </summary>
    public interface IVPToolJunctionDataProviderPlugin
    {
        string DataSource { get; }

        string DllName { get; }

        string PluginFullQualifiedName { get; }

        IVPToolConnector GetConnector();
    }

    public interface IVPToolProject
    {
        string Name { get; }

        /// <summary>
        /// apiWrapper is optional and defaults to null.
        /// </summary>
        IVPToolDevice GetDeviceByName(string deviceName, IVPEsApiWrapper apiWrapper = null);
    }

    public interface IVPToolProjectBaseParameter
    {
        EVPThirdPartyTool ThirdPartyTool { get; set; }

        string ToolDisplayName { get; }

        string PlcName { get; set; }

        string IdentNumber { get; set; }

        string Language { get; set; }

        int SelectedEntryPoint { get; set; }

        string ProjectRelatedPath { get; set; }

        string SchemaPath { get; set; }

        string PlcId { get; set; }

        string DeviceId { get; set; }

        string VendorId { get; set; }
    }

    /// <summary>
    /// VariableDefinitions holds definitions of the same type, so structures and arrays of user
    /// types form a tree that needs a recursive walk. Only DataType, Name and that list are
    /// settable.
    /// </summary>
    public interface IVPVariableDefinition
    {
        string DataType { get; set; }

        string Name { get; set; }

        bool IsNameSymbolic { get; }

        bool IsUserDefined { get; }

        bool IsStructure { get; }

        bool IsArray { get; }

        bool IsArrayOfUdt { get; }

        string LogicalAddress { get; }

        string OwnerName { get; }

        string VariableGroup { get; }

        List<IVPVariableDefinition> VariableDefinitions { get; set; }
    }
}

namespace Pelnolia.VPSystem.VPManagement.UnitOfWork
{
    using System;

    /// <summary>
    /// Being IDisposable, a unit of work fits a using block, whose Dispose runs even when an
    /// exception leaves the block. IsStarted is read-only, with Start, Finish and Rollback as
    /// separate calls.
    /// </summary>
    public interface IVPUnitOfWork : IDisposable
    {
        bool IsStarted { get; }

        void Start();

        void Finish();

        void Rollback();
    }
}

namespace Pelnolia.VPSystem.VPObjects
{
    using System.Collections.Generic;
    using System.Linq.Expressions;

    using Pelnolia.VPSystem.VPObjects.VPCollections;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    public interface IVPDiagnosticalExtension
    {
        string DiagnosticObjectTypeName { get; }

        string DiagnosticObjectName { get; }

        string DiagnosticObjectOwnerName { get; }
    }

    /// <summary>
    /// Items form a tree, with SubItems going down and the get-only ItemOwner pointing back up.
    /// TestAddItem takes the same data argument as AddItem but returns bool instead of the new
    /// IVPItem. The second AddItem overload also takes a name.
    /// </summary>
    public interface IVPItem : IVPGlobalEventCacheOwner
    {
        string Name { get; set; }

        IVPItem ItemOwner { get; }

        IVPProject OwnerProject { get; set; }

        IVPItemDataObject ItemData { get; }

        VPItemCollection SubItems { get; }

        bool IsObjectChangeNotificationSuspended { get; }

        bool TestAddItem(IVPItemDataObject data);

        IVPItem AddItem(IVPItemDataObject data);

        IVPItem AddItem(IVPItemDataObject data, string name);

        void Close();
    }
}
