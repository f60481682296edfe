/*
 * Category names for tests; most are single words, the others slash-separated paths from a general
 * area down to a feature.
 */
namespace Pelnolia.VPSystem.VPTypes.Constants
{
    /// <summary>
    /// A static class of const strings, so they can be passed as attribute arguments, which accept
    /// only compile-time constants.
    /// </summary>
    public static class VPTestCategories
    {
        public const string SdbCreator = "SdbCreator";

        public const string SdbParser = "SdbParser";

        public const string UnitTest = "UnitTest";

        public const string IntegrationTest = "IntegrationTest";

        public const string CI = "CI";

        public const string VPSystem = "VPSystem";

        /// <summary>
        /// The Framework paths share the "Framework/" prefix, so a filter that matches by prefix
        /// picks up all three, while an exact match picks one.
        /// </summary>
        public const string FrameworkCatalog = "Framework/Catalog";

        public const string FrameworkLicenceManagement = "Framework/LicenceManagement";

        public const string FrameworkFeatureToogle = "Framework/FeatureToogle";

        public const string FieldbusDiagnosticData = "Fieldbus/Diagnostic/Data";

        public const string FieldbusEthercat = "Fieldbus/EtherCAT";

        /// <summary>
        /// "Fieldbus/Profinet" is itself a prefix of the GsdmlParser and Ui paths below, so a
        /// prefix filter on it also selects those tests; an exact match does not.
        /// </summary>
        public const string FieldbusProfinet = "Fieldbus/Profinet";

        public const string FieldbusProfinetGsdmlParser = "Fieldbus/Profinet/GsdmlParser";

        public const string FieldbusProfinetUi = "Fieldbus/Profinet/Ui";

        public const string FieldbusProfibusGsdParser = "Fieldbus/Profibus/GsdParser";
        
        /// <summary>
        /// Same layout as Profinet: this parent path is a prefix of FieldbusProfibusGsdParser
        /// above.
        /// </summary>
        public const string FieldbusProfibus = "Fieldbus/Profibus";

        public const string SystemSlio = "System/Slio";

        public const string SystemMicro = "System/Micro";

        /// <summary>
        /// The Hardware paths all sit one level under "Hardware/", with no deeper child paths.
        /// </summary>
        public const string HardwareVariableHandling = "Hardware/VariableHandling";

        public const string HardwareDeviceHandling = "Hardware/DeviceHandling";
        
        public const string HardwareSdbHandling = "Hardware/SdbHandling";

        public const string HardwareConnectionHandling = "Hardware/ConnectionHandling";

        public const string HardwareConfiguration = "Hardware/Configuration";        

        public const string HardwareSwitch = "Hardware/Switch";

        public const string ConnectionTypes = "ConnectionTypes";

        public const string TrendView = "TrendView";

        public const string AddressManager = "AddressManager";

        /// <summary>
        /// These seven paths share "S7System/S7Code/IntelliPrompt/" and differ only in the last
        /// part, so a filter on that prefix selects all of them.
        /// </summary>
        public const string S7SystemS7CodeIntelliPromptCodeUnitCollector = "S7System/S7Code/IntelliPrompt/CodeUnitCollector";

        public const string S7SystemS7CodeIntelliPromptCustomCompletion = "S7System/S7Code/IntelliPrompt/CustomCompletion";

        public const string S7SystemS7CodeIntelliPromptHelper = "S7System/S7Code/IntelliPrompt/Helper";

        public const string S7SystemS7CodeIntelliPromptItemCollector = "S7System/S7Code/IntelliPrompt/ItemCollector";

        public const string S7SystemS7CodeIntelliPromptS7ProjectCollector = "S7System/S7Code/IntelliPrompt/S7ProjectCollector";

        public const string S7SystemS7CodeIntelliPromptTooltipProvider = "S7System/S7Code/IntelliPrompt/TooltipProvider";

        public const string S7SystemS7CodeIntelliPromptILProvider = "S7System/S7Code/IntelliPrompt/ILProvider";

        /// <summary>
        /// From here the names are single words with no slash; by text alone, "Movicon" is still a
        /// prefix of "MoviconViewModel" and "MoviconFile".
        /// </summary>
        public const string VAP = "VAP";

        public const string HmiComponent = "HmiComponent";

        public const string HmiElement = "HmiElement";

        public const string HmiSimulation = "HmiSimulation";

        public const string HmiModule = "HmiModule";

        public const string HmiEnvironment = "HmiEnvironment";

        public const string HmiExtensions = "HmiExtensions";

        public const string Movicon = "Movicon";
        
        public const string MoviconViewModel = "MoviconViewModel";

        public const string MoviconFile = "MoviconFile";

        public const string HmiEditor = "HmiEditor";
        public const string ToolJunction = "ToolJunction";
    }
}
