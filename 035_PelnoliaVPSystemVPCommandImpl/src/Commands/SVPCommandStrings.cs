/*
 * Groups string constants that name commands: tool and document windows, layout actions, project
 * lifecycle dialogs, device and HMI dialogs, and property and overview pages. The struct has no
 * instance state and only serves as a container for these values. Because they are const, each
 * referencing assembly embeds the literal at compile time, so changing a value means rebuilding
 * those assemblies.
 */
namespace Pelnolia.VPSystem.VPCommandImpl.Commands {
    public struct SVPCommandStrings {
        /// <summary>
        /// Values in this block are PascalCase, while the project and dialog values further down
        /// are camelCase.
        /// </summary>
        public const string SHOW_START_PAGE = "ShowStartPage";
        public const string SHOW_PROJECT_SOLUTION = "ShowProjectSolution";
        public const string SHOW_MAIN_CATALOG = "ShowMainCatalog";
        public const string SHOW_SEARCH_IN_BLOCK = "ShowSearchInBlock";
        public const string SHOW_OUTPUT_WINDOW = "ShowOutputWindow";
        public const string SHOW_MAIN_PROJECT_HISTORY = "ShowMainProjectHistory";
        public const string SHOW_SVG_PROPERTIES = "ShowSvgProperties";
        public const string SHOW_HMI_TYPEDREPRESENTATION = "ShowHmiTypedRepresentation";
        public const string SHOW_CATALOG_PROPERTIES = "ShowCatalogProperties";
        public const string SHOW_ERROR_LIST = "ShowErrorList";
        public const string SHOW_COMMUNICATION_ERRORS = "ShowCommunicationErrors";
        public const string SHOW_CPU_CONTROL_PANEL = "ShowCpuControlPanel";
        public const string SHOW_CPU_TREND_VIEW = "ShowCpuTrendView";
        public const string SWITCH_ALL_TOOL_WINDOWS = "SwitchAllToolWindows";
        /// <summary>
        /// The value says Default, not Standard, so code matching on the string must use
        /// LoadDefaultLayout.
        /// </summary>
        public const string LOAD_STANDARD_LAYOUT = "LoadDefaultLayout";
        public const string CLOSE_ALL_DOCUMENTS = "CloseAllDocuments";
        /// <summary>
        /// These two values contain spaces, unlike every other value here.
        /// </summary>
        public const string GENERATE_DEVELOPMENT_PROJECT = "Generate Development Project";
        public const string GENERATE_DEVELOPMENT_PROFIBUS_PROJECT = "Generate Development Profibus Project";
        public const string SHOW_CONSISTENCY_WINDOW = "ShowConsistencyWindow";

        public const string OPEN_NEW_PROJECT_DIALOG = "newProject";
        public const string OPEN_OPEN_PROJECT_DIALOG = "openProject";
        public const string CLOSE_PROJECT = "closeProject";
        public const string OPEN_DELETE_PROJECT_DIALOG = "deleteProject";
        public const string SAVE_PROJECT = "saveProject";
        public const string OPEN_SAVEAS_PROJECT_DIALOG = "saveAsProject";
        public const string IMPORT_PROJECT = "importProject";

        public const string CLOSE = "close";

        public const string OPEN_ADD_DEVICE_DIALOG = "addDevice";

        public const string OPEN_HMI_MOVICON_SETTINGS = "hmiMoviconSettings";
        public const string OPEN_HMI_MOVICON_CONNECT = "hmiMoviconConnect";
        public const string OPEN_HMI_MOVICON_CREATE = "hmiMoviconCreate";
        public const string OPEN_HMI_MOVICON_SUMMARY = "hmiMoviconSummary";
        /// <summary>
        /// These two values are bare words with no Show prefix, even though their constant names
        /// start with SHOW_.
        /// </summary>
        public const string SHOW_PROPERTY_PAGE = "property";
        public const string SHOW_PROJECT_OVERVIEW = "overview";
        public const string OPEN_CONSISTENCY_REPAIR_DIALOG = "openConsistencyRepairDialog";
    }
}
