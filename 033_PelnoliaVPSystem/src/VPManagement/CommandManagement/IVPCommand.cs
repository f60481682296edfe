namespace Pelnolia.VPSystem.VPManagement.CommandManagement
{
    using System;
    using System.Windows.Input;
    using Pelnolia.VPSystem.VPObjects;
    using Pelnolia.VPSystem.VPTypes.Interfaces;
    using System.ComponentModel;

    /// <summary>
    /// Used int the <see cref="IVPSystemCommandExecuter"/> method <see cref="IVPSystemCommandExecuter.GetCommandByDataContext"/>
    /// </summary>
    public enum EVPSystemCommandIdentifier
    {

        #region Basic  commands (ID range: -1000 to -1099)

        /// <summary>                   (ID: -1000)  </summary>
        New = -1000,
        /// <summary>                   (ID: -1001)  </summary>
        Open = -1001,
        /// <summary>                   (ID: -1002)  </summary>
        Save = -1002,
        /// <summary>                   (ID: -1003)  </summary>
        Close = -1003,
        /// <summary>                   (ID: -1004)  </summary>
        CloseProject = -1004,
        /// <summary>                   (ID: -1005)  </summary>
        DeleteProject = -1005,
        /// <summary>                   (ID: -1006)  </summary>
        ImportProject = -1006,
        /// <summary>                   (ID: -1007)  </summary>
        SaveAs = -1007,
        /// <summary>                   (ID: -1008)  </summary>
        ConsistencyCheck = -1008,
        /// <summary>                   (ID: -1009)  </summary>
        MultiExportProject = -1009,
        /// <summary>                   (ID: -1010)  </summary>
        StartPage = -1010,
        /// <summary>                   (ID: -1011)  </summary>
        ProjectSolution = -1011,
        /// <summary>                   (ID: -1012)  </summary>
        MainCatalog = -1012,
        /// <summary>                   (ID: -1013)  </summary>
        OutputWindow = -1013,
        /// <summary>                   (ID: -1014)  </summary>
        ProjectHistory = -1014,
        /// <summary>                   (ID: -1015) </summary>
        SearchAndReplace = -1015,
        /// <summary>                   (ID: -1016) </summary>
        ShowSvgProperties = -1016,
        /// <summary>                   (ID: -1019) </summary>
        HmiTypedRepresentation = -1019,
        /// <summary>                   (ID: -1023) </summary>
        ShowCpuTrendView = -1023,
        /// <summary>                   (ID: -1024) </summary>
        ShowCpuControlPanel = -1024,
        /// <summary>                   (ID: -1050) </summary>
        CommunicationOutputWindow = -1050,
        /// <summary>                   (ID: -1051) </summary>
        ProgrammingEnvironmentOutputWindow = -1051,   
        /// <summary>                   (ID: -1052) </summary>
        MainProjectHistory = -1052,
        /// <summary>                   (ID: -1053) </summary>
        ConsistencyOutputWindow = -1053,

        /// <summary>                   (ID -1017) </summary>
        InstallNewGsdFile = -1017,
        /// <summary>                   (ID -1018) </summary>
        InstallNewEsiFile = -1018,
        /// <summary>                   (ID -1017) </summary>
        InstallNewGsdmlFile = -1017,
        /// <summary>                   (ID -100010) </summary>
        InstallNewS7Library = -100010,

        /// <summary>                   (ID -1020) </summary>
        StartPlcSimulation = -1020,
        /// <summary>                   (ID -1021) </summary>
        StopPlcSimulation = -1021,
        /// <summary>                   (ID -1022) </summary>
        PlcSimulationSettings = -1022,

        /// <summary>                   (ID -1025) </summary>
        ThemeItem  =-1025,

        /// <summary>                   (ID -1026) </summary>
        LoadStandardLayout = -1026,
        /// <summary>                   (ID -1027) </summary>
        SwitchAllToolWindows = -1027,
        /// <summary>                   (ID -1028) </summary>
        CloseAllDocuments = -1028,
        /// <summary>                   (ID -1080) </summary>
        Help = -1080,
        /// <summary>                   (ID -1081) </summary>
        About = -1081,
        /// <summary>                   (ID -1085) </summary>
        Settings = -1085,
        #endregion

        #region Debug commands (ID range: -1100 to -1199)
        /// <summary>                   (ID -1100) </summary>
        ShowSymbolCache = -1100,
        /// <summary>                   (ID -1101) </summary>
        ShowDebugFUP = -1101,
        /// <summary>                   (ID -1102) </summary>
        ShowSCLCompileDebuger = -1102,
        /// <summary>                   (ID -1103) </summary>
        ShowObjectGraphDebugger = -1103,
        /// <summary>                   (ID -1104) </summary>
        ShowInputBindings = -1104,
        /// <summary>                   (ID -1110) </summary>
        ShowDebugEventCache = -1110,
        /// <summary>                   (ID -1120) </summary>
        ShowEditEhernetDevices = -1120,
        #endregion

        #region Reporting commands (ID range: -1200 to -1299)
        /// <summary>                   (ID -1200) </summary>
        Reporting = -1200,
        /// <summary>                   (ID -1201) </summary>
        PrintReport = -1201,
        /// <summary>                   (ID -1202) </summary>
        CreateReport = -1202,
        /// <summary>                   (ID -1203) </summary>
        PreviewReport = -1203,
        /// <summary>                   (ID -1204) </summary>
        PrintSingleReport = -1204,
        /// <summary>                   (ID -1210) </summary>
        CreateCoverSheet = -1210,
        /// <summary>                   (ID -1211) </summary>
        OpenCoverSheet = -1211,
        /// <summary>                   (ID -1212) </summary>
        CreateSheetFrame = -1212,
        /// <summary>                   (ID -1213) </summary>
        OpenSheetFrame = -1213,
        #endregion

        #region Hidden commands (ID range: -10000 to -10999)
        /// <summary>                   (ID -10000) </summary>
        HiddenCommandShowError = -10000,
        /// <summary>                   (ID -10001) </summary>
        HiddenCommandShowUserRequest = -10001,
        /// <summary>                   (ID -10002) </summary>
        HiddenCommandShowUserDefined = -10002,
        /// <summary>                   (ID -10003) </summary>
        HiddenCommandShowLoginDialog = -10003,
        #endregion

        #region: Tree/Toolbar Management (ID range: -11000 to -11999)
        /// <summary>                   (ID -11000) </summary>
        HiddenCommandProjectTreeNodeRename = -11000,
        #endregion

        #region Names the command executers use for the commands above
        #endregion

        #region Further basic commands of the command executers (ID range: -1029 to -1049)
        CreateProject = -1029,
        ExportProject = -1030,
        GsdmlFileInstall = -1031,
        VpwzFileInstall = -1032,
        AddLanguageDependentObject = -1033,
        RenameLanguageDependentObject = -1034,
        DeleteLanguageDependentObject = -1035,
        // The executers also handle the id just below, which no command carries any more.
        GlobalLanguageLibrariesInstall = -1040,
        #endregion

        #region Caption and key gesture text ids of the command executers
        CaptionHelpMenu = 100000100,
        CaptionWindowMenu = 100000101,
        CaptionWindowsLayoutNormal = 100000102,
        CaptionWindowsToolwindowSwitch = 100000103,
        CaptionWindowsHideAll = 100000104,
        CaptionMenuPrintExecute = 100000105,
        CaptionMenuReportingVersionCreate = 100000106,
        KeyGestureF1 = 100000107,
        #endregion
    }

    /// <summary>
    /// Used int the <see cref="IVPSystemCommandExecuter"/> method <see cref="IVPSystemCommandExecuter.GetCommandGroupByContext"/>
    /// </summary>
    public enum EVPCommandGroupIdentifier
    {
        #region Main Command Groups (ID range: 1 to 99)
        /// <summary>                    (ID: 1) </summary>
        FILE = 1,
        /// <summary>                    (ID: 2) </summary>
        VIEW = 2,
        /// <summary>                    (ID: 3) </summary>
        LANGUAGE = 3,
        /// <summary>                    (ID: 4) </summary>
        WINDOW = 4,
        /// <summary>                    (ID: 5) </summary>
        HELP = 5,
        /// <summary>                    (ID: 6) </summary>
        THEME = 6,
        /// <summary>                    (ID: 7) </summary>
        EXTRA = 7,
        /// <summary>                    (ID: 8) </summary>
        REPORTING = 8,
        /// <summary>                    (ID: 15) </summary>
        MNEMONIC = 15,
        #endregion

        #region Sub Command Groups (ID range: 100 to 199)          

        /// <summary>                    (ID: 100) </summary>
        PROJECT = 100,
        /// <summary>                    (ID: 101) </summary>
        MODULE = 101,
        /// <summary>                    (ID: 102) </summary>
        HW_CONFIGUARTION = 102,
        /// <summary>                    (ID: 103) </summary>
        S7_PROJECT = 103,
        /// <summary>                    (ID: 105) </summary>
        AG = 105,
        /// <summary>                    (ID: 106) </summary>
        S7_BLOCK = 106,
        /// <summary>                    (ID: 107) </summary>
        S7_NETWORK = 107,
        /// <summary>                    (ID: 108) </summary>
        SIMULATION = 108,   

        /// <summary>                    (ID: 109) </summary>
        RECENT_PROJECTS = 109,
        #endregion

        #region Fictive Command Groups (ID range: above 200)   

        /// <summary>                    (ID: 201) </summary>
        DISPLAY = 201,
        /// <summary>                    (ID: 202) </summary>
        OpcUaPlugin = 202,
        #endregion

    }

    /// <summary>
    /// Used int the <see cref="IVPSystemCommandExecuter"/> method <see cref="IVPSystemCommandExecuter.GetCommandByDataContext"/>
    /// </summary>
    public enum EVPCommandContext
    {
        /// <summary>
        /// Zero is the default value of this enum, so an unset context reads as Unknown.
        /// </summary>
        Unknown = 0,
        CommonViewModel = 1,
        Item = 2,
        ExternalViewModel = 3
    }

    /// <summary>
    /// Parameter for the Command <see cref="IVPCommand.Parameter"/>.
    /// </summary>
    public struct SVPCommandParameterConstants
    {
        /// <summary>
        /// CmdPrintPreview holds "createReport", not a preview string; CmdPreview holds
        /// "previewReport".
        /// </summary>
        public const string CmdPrintReport = "printReport";
        public const string CmdPrintPreview = "createReport";
        public const string CmdPreview = "previewReport";
        public const string CmdPrintSingle = "printSingle";
        public const string CmdCreateCoverSheet = "createCoverSheet";
        public const string CmdOpenCoverSheet = "openCoverSheet";
        public const string CmdCreateSheetFrame = "createSheetFrame";
        public const string CmdOpenSheetFrame = "openSheetFrame";
    }

    /// <summary>
    /// The command interface.
    /// </summary>
    public interface IVPCommand : IVPCommandPropertyChanged, IVPRequeriableCommand, ICommand, IDisposable
    {

        #region Public properties

        /// <summary>
        /// Represents the Command in the backend
        /// </summary>
        IVPCommandIdentifier Identifier { get; set; }

        /// <summary> Represents the description  
        /// </summary>
        IVPCommandTitle Title { get; set; }

        /// <summary>
        /// Represents the place to use the command
        /// </summary>
        IVPCommandUiPlacement UiPlacement { get; set; }

        /// <summary>
        /// Represents the different states of the command
        /// </summary>
        IVPCommandUiStates UiStates { get; set; }

        /// <summary>
        /// Represents the key binding of the command
        /// </summary>
        IVPCommandKeyBinding InputBinding { get; set; }

        /// <summary>
        /// The command parameter.
        /// </summary>
        [Obsolete("use the class Identifier and member Name")]
        string Parameter { get; set; }

        /// <summary>
        /// Gets or sets the active parameters which are userd when the command is executed.
        /// </summary>
        object ActivParameters { get; set; }

        /// <summary>
        /// Context in relation to the business object
        /// </summary>
        IVPItem BusinessObject { get; set; }

        /// <summary>
        /// Optionaler command executer
        /// When this property is not set use <see cref="IVPCommandManager.CommandProvider"/>
        /// </summary>
        IVPCommandExecuteProvider CommandExecuter { get; set; }

        /// <summary>
        /// For toggle commands
        /// "Editor" : Toggle is only for the editor - no external command. 
        /// </summary>
        [Obsolete]
        string CommandToggleContext { get; set; }

        /// <summary>
        /// Name of the command if command is a compile sequence
        /// </summary>
        string NextCommand { get; set; }

        /// <summary>
        /// Parameter for the next command if commend is a compile sequence
        /// </summary>
        string NextCommandParameter { get; set; }

        /// <summary>
        /// Target for the next command if commend is a compile sequence
        /// </summary>
        string NextCommandTarget { get; set; }
        /// <summary>
        /// Separate flag from CanExecute, which also takes the executer into account.
        /// </summary>
        bool Enable { get; set; }

        #endregion

        #region Public  metohodes

        /// <summary>
        /// Reloads the texts of the command after the UI language changes.
        /// </summary>
        void UpdateLanguage();

        /// <summary>
        /// Clones the instance as new instance.
        /// </summary>
        IVPCommand Clone(bool withoutActiveParameter);

        /// <summary>
        /// Parameterless variants of the ICommand members, using ActivParameters.
        /// </summary>
        bool CanExecute();

        void Execute();

        /// <summary>
        /// Disables the command for good, not only for the current state.
        /// </summary>
        void DisableComplete();
        #endregion
    }

    /// <summary>
    /// Display texts are looked up by the id members; the string members are obsolete.
    /// </summary>
    public interface IVPCommandTitle : IVPCommandPropertyChanged
    {
        /// <summary> Represents the description which is displayed in the UI  
        /// </summary>
        [Obsolete("use the CaptionId member")]
        string Caption { get; set; }

        /// <summary>
        /// The id for the text mapping in the language reasource mangment system
        /// </summary>
        int CaptionId { get; set; }

        /// <summary> 
        /// Represents the description which is displayed as a tooltip
        /// </summary>
        [Obsolete("use the ToolTipId member")]
        string TooltipText { get; set; }

        /// <summary>
        /// The id for the tooltip text mapping in the language reasource mangment system
        /// </summary>
        int ToolTipId { get; set; }

        /// <summary>
        /// Used when the command is used for a toolbar button
        /// </summary>
        [Obsolete("use the ImageId member")]
        string ImagePath { get; set; }

        /// <summary>
        /// The id for a stock image
        /// </summary>
        int ImageId { get; set; }

        /// <summary>
        /// Determines whether the command UI Element has a label 
        /// </summary>
        bool HasLabel { get; set; }
    }

    public interface IVPCommandKeyBinding
    {
        /// <summary>
        /// <see cref="KeyBinding"/>  which bind a <see cref="InputGesture"/> with this command
        /// </summary>
        InputBinding KeyBinding { get; }

        /// <summary>
        /// Optionaler Gesture to bing the command to  keyborad shorcut
        /// </summary>
        KeyGesture InputGesture { get; set; }

        /// <summary>
        /// Test string for gesture to display
        /// </summary>
        [Obsolete("use the InputGestureTextId memeber")]
        string InputGestureText { get;  }

        /// <summary>
        /// Test id for gesture to display
        /// </summary>
        int InputGestureTextId { get; set; }

        /// <summary>
        /// IsGlobalKeyBinding
        /// </summary>
        bool IsGlobalKeyBinding { get; set; }
    }

    public interface IVPCommandUiPlacement : IVPCommandPropertyChanged
    {
        /// <summary>
        /// When the command should place in the main menu , this property should be set.
        /// </summary>
        bool IsMainMenu { get; set; }

        /// <summary>
        /// When the command should place in the main menu with quick access
        /// </summary>
        bool IsMainQuickCommand { get; set; }

        /// <summary>
        /// When the command should immage and should have a entry in the tree context menu
        /// </summary>
        bool IsTree { get; set; }

        /// <summary>
        /// When the command should have a entry in the context menu
        /// </summary>
        bool IsContextMenu { get; set; }

        /// <summary>
        /// When the command should placed in the main toolbar this property should be set.
        /// </summary>
        bool IsProjectToolbarCommand { get; set; }

        /// <summary>
        /// When the command should placed in the catalog toolbar this property should be set.
        /// </summary>
        bool IsCatalogToolbarCommand { get; set; }

        /// <summary>
        /// When the command should placed in the quick command area in toolbar this property should be set.
        /// </summary>
        bool IsQuickCommand { get; set; }

        /// <summary>
        /// When the command should placed in the property tree toolbar this property should be set.
        /// </summary>
        bool IsPropertyTreeToolbarCommand { get; set; }
    }

    public interface IVPCommandUiStates : IVPCommandPropertyChanged
    {
        /// <summary> Determines whether this instance  has checkamrk
        /// </summary>
        bool IsCheckable { get; set; }

        /// <summary>
        /// This property represents the check state when a command is a toggle command
        /// </summary>
        bool IsChecked { get; set; }

        /// <summary> 
        /// In possible from the some project situtation not possible commands should be hide
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// Determines whether this instance command should have multi selection 
        /// </summary>
        bool IsMultiSelect { get; set; }
    }

    /// <summary>
    /// Lets implementations raise PropertyChanged for a named property from outside.
    /// </summary>
    public interface IVPCommandPropertyChanged : System.ComponentModel.INotifyPropertyChanged
    {
        void RaisePropertyChanged(string propertyName);
    }

    public interface IVPCommandIdentifier
    {
        /// <summary>
        /// Unieque id within a <see cref="EVPCommandContext"/>
        /// </summary>
        int Id { get; set; }
        /// <summary>
        /// Name of the command for <see cref="IVPCommand.Parameter"/>
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Context <see cref="EVPCommandContext"/>
        /// </summary>
        EVPCommandContext Context { get; set; }

        /// <summary>
        /// Determine whenever a command should be processed to the toplevel command executer
        /// </summary>
        bool IsMainCommand { get; set; }

        /// <summary>
        /// Class of the command
        /// </summary>
        string Class { get; set; }

        /// <summary>
        /// Type of the command use.
        /// </summary>
        string Type { get; set; }

        /// <summary>
        /// Base type of command for extend for this <see cref="Type"/>
        /// </summary>
        string BaseType { get; set; }

        /// <summary>
        /// Category of the command 
        /// </summary>
        string Category { get; set; }

        /// <summary>
        /// Group in category
        /// </summary>
        string Group { get; set; }

        /// <summary>
        /// Order in group
        /// </summary>
        string Sort { get; set; }
    }

    /// <summary>
    /// For commands shown as a custom control in the toolbar rather than a button.
    /// </summary>
    public interface IVPUserControlCommand
    {
        System.Windows.UIElement ToolbarControl { get; }
    }
}
