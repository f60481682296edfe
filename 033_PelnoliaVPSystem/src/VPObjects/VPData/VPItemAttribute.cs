/*
 * Wraps a single string in a typed attribute object, so the kind of a value (base type, category,
 * class, group or sort) is carried by its type rather than by the string. Each derived type hides
 * its constructor, offers a static CreateValue factory and nests a class of string constants for
 * that kind. CreateValue does not check its argument against those constants, so any string, null
 * included, becomes an attribute. The same string can occur in several tables, for example
 * 'componentCPU' as both a base type and a category, and only the wrapper type tells them apart.
 */
namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// Holds the string with no validation and no equality override. Two instances with the same
    /// Value are different objects under == and Equals, so compare the Value strings instead.
    /// </summary>
    public class VPItemAttribute
    {
        /// <summary>
        /// Backing field for Value; it starts as whatever string the constructor received, null
        /// included.
        /// </summary>
        private string _value;
        /// <summary>
        /// The setter is public, so the string can change after creation while the wrapper keeps
        /// its type, and every holder of the same instance sees the change.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Public, so the base type can be created directly as an untyped attribute; the derived
        /// types cannot, because their constructors are private.
        /// </summary>
        public VPItemAttribute(string value)
        {
            Value = value;
        }

    }

    /// <summary>
    /// Marks the value as a base type. It can only be made through CreateValue, because the private
    /// constructor also blocks derivation from code outside this class.
    /// </summary>
    public class VPItemBaseTypeAttribute : VPItemAttribute
    {
        /// <summary>
        /// Returns a new instance on each call, with nothing cached or shared, so two calls with
        /// the same string give distinct objects.
        /// </summary>
        public static VPItemBaseTypeAttribute CreateValue(string value)
        {
            return new VPItemBaseTypeAttribute(value);
        }

        /// <summary>
        /// Passes the string straight to the base constructor; nothing is normalised or trimmed.
        /// </summary>
        private VPItemBaseTypeAttribute(string value)
            : base(value)
        {

        }

        /// <summary>
        /// String table for base-type values, holding only constants. A typed value is built as
        /// VPItemBaseTypeAttribute.CreateValue(VPItemBaseTypeAttribute.BaseTypeAttribute.Cpu314).
        /// </summary>
        public class BaseTypeAttribute
        {
            public const string NONE = "";
            public const string Base = "systembase";
            public const string ProjectS7Environment = "s7projectEnvironment";
            public const string ProjectSolution = "projectSolution";
            public const string Project = "project";

            public const string System = "system";
            public const string Panels = "panels";
            public const string FieldbusCoupler = "fieldbusCoupler";

            public const string SlioDevice = "slioDevice";
            /// <summary>
            /// The ...Device entries differ from the plain CPU entries below only by their suffix,
            /// for example 'cpu314Device' against 'cpu314', so a string comparison treats them as
            /// separate values.
            /// </summary>
            public const string Cpu314Device = "cpu314Device";
            public const string Cpu315Device = "cpu315Device";
            public const string Cpu317Device = "cpu317Device";
            public const string System200Device = "system200Device";

            public const string Cp300 = "cp300";
            public const string Cpu200 = "cpu200";
            public const string CpuMicro = "cpuMicro";
            public const string Cpu300 = "cpu300";
            public const string CpuSlio = "cpuSlio";
            public const string Cpu314 = "cpu314";
            public const string Cpu315 = "cpu315";
            public const string Cpu317 = "cpu317";
            public const string Cpu319 = "cpu319";
            public const string Io300 = "io300";

            public const string S7CodeProject = "s7Project";
            public const string S7HardwareConfigurationProject = "s7HardwareProject";
            public const string IoConfiguration = "ioConfiguration";
            public const string CpDpElement = "cp_dp_Element";
            public const string CpMpiElement = "cp_mpi_Element";
            public const string SmElement = "elementSM";
            public const string GsdmlElement = "elementGSDML";
            public const string IDeviceElement = "elementIDevice";
            public const string FmElement = "elementFM";
            public const string ParameterElement = "parameterElement";
            public const string VariablesElement = "variablesElement";

            public const string S7HardwareConfigurationSDB0 = "s7HardwareSDB0";
            public const string S7HardwareConfigurationSDB1 = "s7HardwareSDB1";
            public const string S7HardwareConfigurationSDB3 = "s7HardwareSDB3";
            public const string S7HardwareConfigurationSDB4 = "s7HardwareSDB4";
            public const string S7HardwareConfigurationSDB7 = "s7HardwareSDB7";

            public const string CpElement = "cpElement";
            public const string ElementIo = "elementIo";

            public const string DriveSigma5 = "sigma5Drive";
            public const string DriveSigma7 = "sigma7Drive";
            public const string DriveInverter = "inverterDrive";
            public const string DriveOptionModule = "optionModule";

            public const string ComponentCpu = "componentCPU";
            public const string ComponentCpMaster = "componentCPMaster";
            public const string ComponentIm = "componentIM";
            public const string ComponentSm = "componentSM";
            public const string ComponentCp = "componentCP";
            public const string ComponentFm = "componentFM";
            public const string ComponentMotion = "componentMotion";
            public const string ComponentEm = "componentEM";

            public const string SystemFolder = "systemFolder";
            public const string UserFolder = "userFolder";

            public const string MotionControlSystemFolder = "mcSystemFolder";
            public const string MotionControlLibraryFolder = "mcLibraryFolder";
            public const string MotionControlApplicationFolder = "mcApplicationFolder";
            public const string MotionControlUserFolder = "mcUserFolder";
            public const string MotionControlFolder = "mcFolder";

            /// <summary>
            /// Name order does not follow value order here: MoviconPanel holds 'moviconPanel',
            /// while MoviconEcoPanel further down holds 'panelEcoMovicon'. Pick the constant by its
            /// value.
            /// </summary>
            public const string PanelMovicon = "panelMovicon";
            public const string MoviconPanel = "moviconPanel";
            public const string WebPanel = "webPanel";

            public const string OnBoardComponent = "onBoardComponent";
            public const string ConfigurationItem = "configurationItem";

            /// <summary>
            /// Also present, with the same string, in GroupAttribute; PnIDeviceTemplate below
            /// recurs in CategoryAttribute.
            /// </summary>
            public const string PnIDeviceMasterModule = "ProfinetIDeviceMasterModule";

            public const string PnComponent = "profinetComponent";


            public const string PnIDeviceTemplate = "ProfinetIDeviceTemplate";

            public const string OpcUa = "opcUa";

            public const string PanelEco = "panelEco";
            public const string PanelProfessional = "panelProfessional";
            public const string PanelProfessionalMovicon = "panelProfessionalMovicon";
            public const string MoviconEcoPanel = "panelEcoMovicon";
        }
    }

    /// <summary>
    /// Marks the value as a category and is built the same way as the base-type wrapper. A category
    /// holding 'slioDevice' and a base type holding 'slioDevice' therefore still differ by type.
    /// </summary>
    public class VPItemCategoryAttribute : VPItemAttribute
    {
        public static VPItemCategoryAttribute CreateValue(string value)
        {
            return new VPItemCategoryAttribute(value);
        }

        private VPItemCategoryAttribute(string value) : base(value)
        {

        }

        /// <summary>
        /// Category values. A few are spelled in PascalCase ('SymbolTable', 'GsdDevice') where most
        /// are camelCase, so copy the constant rather than retype the string.
        /// </summary>
        public class CategoryAttribute
        {
            public const string NONE_CATAEGORY = "";

            public const string PLC = "plc";
            public const string HMI = "hmi";

            public const string ITEM_COLLECTION = "itemCollection";

            public const string SymbolTable = "SymbolTable";

            public const string HmiDevice = "hmiDevice";
            public const string HmiComponent = "hmiComponent";
            public const string CpuDevice = "cpuDevice";
            public const string CpuComponent = "cpuComponent";
            public const string CpComponent = "cpComponent";
            public const string IoComponent = "ioComponent";
            public const string DriveDevice = "driveDevice";
            public const string SlioComponent = "slioComponent";
            public const string MasterComponent = "masterComponent";
            public const string MasterElement = "masterElement";
            public const string IoElement = "ioElement";
            public const string VirtuellMasterElement = "virtualMasterElement";

            public const string SlaveComponent = "slaveComponent";

            public const string PanelComponent = "panelComponent";

            public const string SlioCoupler = "componentCoupler";

            public const string ProfibusMasterComponent = "cp_dp_Component";

            public const string CONFIGURATION_PROJECT = "configurationProject";
            public const string ELEMENT_COLLECTION = "elementCollection";

            public const string CODE = "code";
            public const string CODE_UNIT = "codeUnit";

            public const string CONFIGURATION = "configuration";

            public const string S7_SYSTEM_DATA_BLOCK = "s7SystemDataBlock";

            public const string VARIABLES = "variables";

            public const string WatchTable = "watchtable";

            public const string Document = "document";

            public const string CROSSREFERENCE_FILTER = "filter";

            /// <summary>
            /// Same string as BaseTypeAttribute.ComponentCpu; SlioDevice and PnIDeviceTemplate
            /// below also repeat base-type strings.
            /// </summary>
            public const string ComponentCpu = "componentCPU";
            public const string Element300V = "element300V";
            public const string Element300S = "element300S";
            public const string ComponentMicro = "componentMicro";
            public const string Component200V = "component200V";
            public const string Component300S = "component300S";
            public const string Component300V = "component300V";
            public const string ComponentSlio = "componentSLIO";
            public const string ComponentSlioCoating = "componentSLIOCoating";
            public const string Component200VDevice = "component200VDevice";
            public const string ComponentDrive = "componentDrive";
            public const string DriveOptionModuleEtherCAT = "optionModuleEtherCAT";


            public const string HmiDisplay = "display";

            public const string HmiProject = "hmiProject";
            public const string HmiMoviconProject = "hmiMoviconProject";
            public const string SlioDevice = "slioDevice";
            public const string SlioDeviceCoating = "slioDeviceCoating";
            public const string CouplerDevice = "couplerDevice";

            public const string GsdDevice = "GsdDevice";

            public const string GsdmlDevice = "GsdmlDevice";

            public const string EsiDevice = "EsiDevice";

            public const string HmiResource = "resource";
            public const string HmiEnum = "enum";

            public const string PnIDeviceTemplate = "ProfinetIDeviceTemplate";
        }
    }

    /// <summary>
    /// Marks the value as an item class, using the same private-constructor and factory scheme as
    /// the other wrappers.
    /// </summary>
    public class VPItemClassAttribute : VPItemAttribute
    {
        public static VPItemClassAttribute CreateValue(string value)
        {
            return new VPItemClassAttribute(value);
        }

        private VPItemClassAttribute(string value)
            : base(value)
        {

        }

        /// <summary>
        /// Class values, all lower case except 'multiselectionElement'.
        /// </summary>
        public class ClassAttribute
        {
            public const string Item = "item";
            public const string Device = "device";
            public const string Component = "component";
            public const string Element = "element";
            public const string ElementGroup = "elementgruppe";
            public const string ComponentTemplate = "componenttemplate";
            public const string ElementTemplate = "elementtemplate";
            public const string MultiSelectionElement = "multiselectionElement";
        }
    }

    /// <summary>
    /// Marks the value as a group. As with the other wrappers, the type is fixed at creation while
    /// Value stays writable through the inherited setter.
    /// </summary>
    public class VPItemGroupAttribute : VPItemAttribute
    {
        public static VPItemGroupAttribute CreateValue(string value)
        {
            return new VPItemGroupAttribute(value);
        }

        private VPItemGroupAttribute(string value)
            : base(value)
        {

        }

        /// <summary>
        /// Group values. Casing varies by entry, e.g. 'PROFINET' but 'Profibus', so an exact match
        /// needs the constant as written. GsdmlStation holds 'GsdmlComponent', not a string ending
        /// in 'Station'.
        /// </summary>
        public class GroupAttribute
        {
            public const string GROUPLESS = "";

            public const string VBUS = "VBUS";

            public const string CP = "CP";
            public const string CPPNPGOP = "CPPNPGOP";

            public const string CPU = "CPU";

            public const string IO = "IO";
            public const string FM = "FM";

            public const string MODULE = "MODULE";

            public const string PELNOLIA = "PELNOLIA";

            public const string ETHERNET = "EtherNET";

            public const string MPI = "MPI";

            public const string PROFINET = "PROFINET";

            public const string PROFIBUS = "Profibus";

            public const string EtherCAT = "EtherCAT";

            public const string GsdStation = "GsdStation";

            public const string EsiStation = "EsiStation";

            public const string GsdmlStation = "GsdmlComponent";

            public const string IM360 = "IM360";

            public const string IM361 = "IM361";

            public const string IM = "IM";

            public const string SpeedBus = "SPEEDBUS";

            /// <summary>
            /// Hardware Variablentabelle
            /// </summary>
            public const string HARDWARE_VARIABLE_TABLE = "hardwarevariables";

            /// <summary>
            /// S7-Projekt Variablentabelle
            /// </summary>
            public const string S7_PROJECT_VARIABLE_TABLE = "s7projectvariables";

            public const string ALL_VARIABLES_TABLE = "allVariablesTable";

            public const string CROSSREFERENCE = "crossReference";

            public const string ASSIGNMENT_LIST = "assignment";

            /// <summary>
            /// Same string as BaseTypeAttribute.System.
            /// </summary>
            public const string SYSTEMNETWORK = "system";

            public const string DriveFieldbusOptionModule = "FieldbusOption";

            public const string PnIDeviceMasterModule = "ProfinetIDeviceMasterModule";

            public const string ProfinetViaPgop = "PROFINETPGOP";

            public const string OpcUaConfiguration = "opcUaConfiguration";

            public const string OpcUaServerConfiguration = "opcUaServerConfiguration";

            public const string OpcUaUserConfiguration = "opcUaUserConfiguration";

            public const string OpcUaCertificateConfiguration = "opcUaCertificateConfiguration";

            public const string OpcUaDataAccess = "opcUaDataAccess";

            public const string Parameter = "PARAMETER";

            public const string UserLibrary = "userLib";
        }
    }

    /// <summary>
    /// Marks the value as a sort, created through CreateValue like the other wrappers; its nested
    /// table lists three values.
    /// </summary>
    public class VPItemSortAttribute : VPItemAttribute
    {
        public static VPItemSortAttribute CreateValue(string value)
        {
            return new VPItemSortAttribute(value);
        }

        private VPItemSortAttribute(string value) : base(value)
        {

        }

        public class SortAttribute
        {
            public const string Template = "template";

            public const string Elementary = "elementary";

            public const string Library = "library";
        }
    }
}
