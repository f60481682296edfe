using System;

using System.Security.Cryptography;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// This class is a type definition for VPItems. Permissable values are decalred as constants in @see Type class;
    /// </summary>
    public class VPItemTypeAttribute : VPItemAttribute
    {
        /// <summary>
        /// Creates a new VPAttribute
        /// </summary>
        /// <param name="value">Typename</param>
        /// <returns>A new VPAttribute</returns>
        public static VPItemTypeAttribute CreateValue(string value)
        {
            // The only way to create an instance; the value is passed to the base attribute
            // unchanged.
            return new VPItemTypeAttribute(value);
        }

        /// <summary>
        /// Private, so callers must go through CreateValue.
        /// </summary>
        private VPItemTypeAttribute(string value)
            : base(value)
        { }

        /// <summary>
        /// Text codes stored as an item's type value. Items are matched by exact, case-sensitive
        /// string comparison, so changing a value breaks items that are already stored under the
        /// old text.
        /// </summary>
        public class TypeAttribute
        {
            /// <summary>
            /// Empty type code for items that have no specific type.
            /// </summary>
            public const string NONE = "";
            /// <summary>
            /// Hardwareivew project file type 
            /// </summary>
            public const string ProjectSolution = "projectSolution";
            /// <summary>
            /// Hardwareivew project file type
            /// </summary>
            public const string Project = "project";
            /// <summary>
            /// Hardwareivew system family type
            /// </summary>
            public const string SystemFamily = "systemfamily";
            /// <summary>
            /// Hardwareview folder type
            /// </summary>
            public const string FOLDER = "folder";
            /// <summary>
            /// Hardwareview Profibus slave item slio053-1DP00
            /// </summary>
            public const string SlioProfibusSlaveDP = "slio053-1DP00";
            /// <summary>
            /// Hardwareview CPU310 series with Profinet hardware support
            /// </summary>
            public const string Cpu314Device = "cpu314Device";
            /// <summary>
            /// Hardwareview CPU310 series with Profinet hardware support
            /// </summary>
            public const string Cpu315Device = "cpu315Device";
            /// <summary>
            /// Hardwareview CPU317 series with Profinet hardware support
            /// </summary>
            public const string Cpu317Device = "cpu317Device";
            /// <summary>
            /// Internal coupler 200V including switching module and all standard IO modules
            /// </summary>
            public const string Coupler200VDevice = "coupler200Device";
            /// <summary>
            /// I/O configuration
            /// </summary>
            public const string IoConfiguration = "ioConfiguration";
            /// <summary>
            /// Hardwareview CPU112AL01 fixed configuration
            /// </summary>
            public const string Cpu017Device = "cpu017Device";
            /// <summary>
            /// CPU019 Hardware configuration device item
            /// </summary>
            public const string Cpu019Device = "cpu019Device";


            /* Simatic */
            public const string S7CodeProject = "s7Project";
            /// <summary>
            /// The hardware configuration project and its parts, which are stored as separate typed
            /// items.
            /// </summary>
            public const string S7HardwareConfigurationProject = "s7HardwareProject";
            /// <summary>
            /// Motion control setup, axes and cam entries. The cam type code does not follow the
            /// "s7" prefix used by the others in this group.
            /// </summary>
            public const string S7MotionControlSetup = "s7MotionControlSetup";
            public const string S7MotionControlAxesConfiguration = "s7MotionControlAxesConfiguration";
            public const string S7MotionControlCamConfiguration = "s7MotionControlCamConfiguration";
            public const string S7MotionControlCam = "mcCamElement";
            /// <summary>
            /// One code per system data block number. Only the numbers listed here have their own
            /// type code.
            /// </summary>
            public const string S7HardwareConfigurationSDB0 = "s7HardwareSDB0";
            public const string S7HardwareConfigurationSDB1 = "s7HardwareSDB1";
            public const string S7HardwareConfigurationSDB3 = "s7HardwareSDB3";
            public const string S7HardwareConfigurationSDB4 = "s7HardwareSDB4";
            public const string S7HardwareConfigurationSDB7 = "s7HardwareSDB7";


            /// <summary>
            /// General project structure codes. Their casing is not uniform ("SymbolTable" is
            /// capitalised, "reference" is not), and comparisons must match it exactly.
            /// </summary>
            public const string REFERENCE = "reference";
            public const string ASSIGNMENT = "assignment";
            public const string Library = "library";
            public const string Watchtable = "watchtable";
            /// <summary>
            /// Plain symbol table; differs from HardwareSymbolTable and from the HMI symbol table
            /// codes, which are separate types.
            /// </summary>
            public const string SymbolTable = "SymbolTable";
            public const string DocumentFolder = "documents";
            public const string HardwareSymbolTable = "HardwareSymbolTable";
            /// <summary>
            /// Represents a network element
            /// </summary>
            public const string NETWORK = "network";
            /// <summary>
            /// Represents a generic sourcecode unit, like a function or controllblock
            /// </summary>
            public const string CODEUNIT = "codeUnit";
            /// <summary>
            /// Represents a simatic organisation block
            /// </summary>
            public const string OB = "OB";
            /// <summary>
            /// Represents a simatic datablock
            /// </summary>
            public const string DB = "DB";
            /// <summary>
            /// Represents a simatic udt (usertypedefinition) block
            /// </summary>
            public const string UDT = "UDT";
            /// <summary>
            /// Represents a simatic function block code element (internal S7 Specificated type not handled by system)
            /// </summary>
            public const string FB = "FB";
            /// <summary>
            /// Represents a simatic function code element (internal S7 Specificated type not handled by system)
            /// </summary>
            public const string FC = "FC";
            /// <summary>
            /// Represents a simatic instance block (internal S7 Specificated type not handled by system)
            /// </summary>
            public const string DI = "DI";
            /// <summary>
            /// Represents a simatic sdb block (internal S7 Specificated type not handled by system)
            /// </summary>
            public const string SDB = "SDB";
            /// <summary>
            /// Represents a simatic sfb (system function block) block (internal S7 Specificated type not handled by system)
            /// </summary>
            public const string SFB = "SFB";
            /// <summary>
            /// Represents a simatic sfc (system function) block (internal S7 Specificated type not handled by system)
            /// </summary>
            public const string SFC = "SFC";
            /// <summary>
            /// Represents a simatic awl code block (aka STL code block)
            /// </summary>
            public const string AWL = "AWL";
            /// <summary>
            /// Represents a simatic FUP code block
            /// </summary>
            public const string FUP = "FUP";
            /// <summary>
            /// Represents a simatic KOP code block
            /// </summary>
            public const string KOP = "KOP";
            /// <summary>
            /// Represents a simatic SCL code block
            /// </summary>
            public const string SCL = "SCL";

            /// <summary>
            /// Represents a new network master item
            /// </summary>
            public const string MasterElement = "masterElement";
            /// <summary>
            /// Represents a new network slave item
            /// </summary>
            public const string SlaveElement = "slaveElement";
            /// <summary>
            /// A Profibus Master module on 300er devices
            /// </summary>
            public const string IoElement300 = "ioElement300";
            /// <summary>
            /// CP342 network element
            /// </summary>
            public const string ElementCp342 = "cpElement342";
            /// <summary>
            /// CP ECM network element
            /// </summary>
            public const string ElementCpEcm = "cpElementECM";

            /// <summary>
            ///  CPU300 baseconfiguration item
            /// </summary>
            public const string ComponentCpu300 = "componentCPU300";
            /// <summary>
            /// CPU200V baseconfiguration item
            /// </summary>
            public const string ComponentCpu200 = "componentCPU200";
            /// <summary>
            /// Compact CPU100 baseconfiguration item
            /// </summary>
            public const string ComponentCpuMicro = "componentCPU_micro";
            /// <summary>
            /// CP342 realization component
            /// </summary>
            public const string ComponentCp342 = "componentCP342";
            /// <summary>
            /// CP342S (compatible harwaredevice to CP342) realization component
            /// </summary>
            public const string ComponentCp342S = "componentCP342S";
            /// <summary>
            /// CP343 realization component
            /// </summary>
            public const string ComponentCp343 = "componentCP343";
            /// <summary>
            /// General CP component item
            /// </summary>
            public const string ComponentCp = "componentCP";
            /// <summary>
            /// General function module container item
            /// </summary>
            public const string ComponentFm = "componentFM";
            /// <summary>
            /// General control module container item
            /// </summary>
            public const string ComponentMotion = "componentMotion";
            /// <summary>
            /// General interface module container item
            /// </summary>
            public const string ComponentIm = "componentIM";
            /// <summary>
            /// General analog input module container item
            /// </summary>
            public const string ComponentAI = "componentAI";
            /// <summary>
            /// General analog output module container item
            /// </summary>
            public const string ComponentAO = "componentAO";
            /// <summary>
            /// General analog combi module container item 
            /// </summary>
            public const string ComponentAIO = "componentAIO";
            /// <summary>
            /// General digital input module container item 
            /// </summary>
            public const string ComponentDI = "componentDI";
            /// <summary>
            /// General digital output module container item 
            /// </summary>
            public const string ComponentDO = "componentDO";
            /// <summary>
            /// General digital combi module container item 
            /// </summary>
            public const string ComponentDIO = "componentDIO";
            /// <summary>
            /// General serial module container item (CM series)
            /// </summary>
            public const string ComponentSerial = "componentSerial";
            /// <summary>
            /// Profibus master communication cp module
            /// </summary>
            public const string ProfibusMasterCP = "profibusMasterCP";

            /// <summary>
            /// Single axis rotary servo amplifier item 
            /// </summary>
            public const string DriveSigma5Rotary = "sigma5RotaryServo";
            /// <summary>
            /// Single axis linear servo amplifier item
            /// </summary>
            public const string DriveSigma5Linear = "sigma5LinearServo";
            /// <summary>
            /// Single axis rotary servo item
            /// </summary>
            public const string DriveSigma7Rotary = "sigma7RotaryServo";
            /// <summary>
            /// Double axis rotary servo item
            /// </summary>
            public const string DriveSigma7DoubleAxisRotary = "sigma7DoubleAxisRotaryServo";
            /// <summary>
            /// Single axis realtime pulse synchron motion servo item
            /// </summary>
            public const string DriveSigma5Mdp = "sigma5mdpServo";
            /// <summary>
            /// Asynchron motion inverter A1000 series (acesscibly only by Ethercat)
            /// </summary>
            public const string InverterA1000 = "inverterA1000";
            /// <summary>
            /// Asynchron motion inverter V1000 series (acesscibly only by Ethercat)
            /// </summary>
            public const string InverterV1000 = "inverterV1000";
            /// <summary>
            /// Asynchron motion inverter U1000 series (acesscibly only by Ethercat)
            /// </summary>
            public const string InverterU1000 = "inverterU1000";
            /// <summary>
            /// Asynchron motion inverter GA700 series (acesscible by Profinet and Ethercat)
            /// </summary>
            public const string DriveGA700Series = "inverterGA700";
            /// <summary>
            /// Asynchron motion inverter GA500 series (acesscible by Profinet and Ethercat)
            /// </summary>
            public const string DriveGA500Series = "inverterGA500";
            /// <summary>
            /// Asynchron motion inverter R1000 series (acesscibly only by Ethercat)
            /// </summary>
            public const string InverterR1000 = "inverterR1000";
            /// <summary>
            /// Asynchron motion inverter D1000 series (acesscibly only by Ethercat)
            /// </summary>
            public const string InverterD1000 = "inverterD1000";


            /// <summary>
            /// A Ethercat expansion module
            /// </summary>
            public const string DriveOptionModuleEtherCAT = "optionModuleEtherCAT";
            /// <summary>
            /// A IO expansion module
            /// </summary>
            public const string DriveOptionModuleIo = "optionModuleIo";
            /// <summary>
            /// A Axis expansion module
            /// </summary>
            public const string DriveOptionModulAxis = "optionModuleAxis";
            /// <summary>
            /// A Sigma-II/III expansion module 
            /// </summary>
            public const string DriveOptionModuleSip3 = "optionModuleSip3";
            /// <summary>
            /// A Sigma-V expansion module
            /// </summary>
            public const string DriveOptionModuleSiep3 = "optionModuleSiep3";
            /// <summary>
            /// A MP2600iec integrated OCB-03A communication module
            /// </summary>
            public const string DriveOptionModuleSgdvCb03A = "optionModuleSGDVOCB03A";
            /// <summary>
            /// A Sigma-7 expansion module for AC powersupply servo ampifier
            /// </summary>
            public const string DriveOptionModuleSgd7sAc = "optionModuleSigma7Ac";
            /// <summary>
            /// A Sigma-7 expansion module for DC powersupply servo ampifier
            /// </summary>
            public const string DriveOptionModuleSgd7sDc = "optionModuleSigma7Dc";
            /// <summary>
            /// A Sigma-5 expansion module for servo ampifier
            /// </summary>
            public const string DriveOptionModuleSigma5 = "optionModuleSigma5";
            /// <summary>
            /// A Sigma-5 expansion module for Md-Link servo ampifier
            /// </summary>
            public const string DriveOptionModuleSigma5Md = "optionModuleSigma5Md";
            /// <summary>
            /// A  expansion module for Sigma-7 module module container item
            /// </summary>
            public const string DriveOptionModuleSigma7DoubleAxis = "optionModuleSigma7DoubleAxis";

            /// <summary>
            /// HMI display item 
            /// </summary>
            public const string HmiDisplay = "hmiDisplay";
            /// <summary>
            /// HMI display collection
            /// </summary>
            public const string HmiDisplays = "hmiDisplays";
            /// <summary>
            /// HMI common symboltables
            /// <para>IMPORTENT:</para>
            /// <para>On the HMI you are seperating symboltables as singel file, but as item you are working with only one symboltable item!</para>
            /// </summary>
            public const string HmiSymbolTables = "hmiSymbolTables";

            /// <summary>
            /// HMI common symboltable
            /// </summary>
            public const string HmiSymbolTable = "hmiSymbolTable";

            /// <summary>
            /// Separate symbol table collection and entry codes for the Movicon panels; kept apart
            /// from HmiSymbolTables and HmiSymbolTable.
            /// </summary>
            public const string HmiMoviconSymbolTables = "hmiMoviconSymbolTables";

            /// <summary>
            /// A single Movicon symbol table entry inside HmiMoviconSymbolTables.
            /// </summary>
            public const string HmiMoviconSymbolTable = "hmiMoviconSymbolTable";
            /// <summary>
            /// HMI resource item
            /// </summary>
            public const string HmiResource = "hmiResource";
            /// <summary>
            /// HMI resource collection
            /// </summary>
            public const string HmiResources = "hmiResources";
            /// <summary>
            /// HMI project resource library
            /// </summary>
            public const string HmiLibrary = "hmiProjectLibrary";
            /// <summary>
            /// HMI resource library item
            /// </summary>
            public const string HmiLibraryItem = "hmiProjectLibraryEntry";

            /// <summary>
            /// A Ethercat Slioslave device
            /// </summary>
            public const string SlioDeviceEc = "slioDeviceEC";
            /// <summary>
            /// A Scalance Ethercat network component item
            /// </summary>
            public const string ComponentCouplerEc = "componentCouplerEC";

            /// <summary>
            /// A Profinet Slioslave device
            /// </summary>
            public const string SlioDevicePn = "slioDevicePN";
            /// <summary>
            /// A Scalance Profinet network component item
            /// </summary>
            public const string ComponentCouplerPn = "componentCouplerPN";

            /// <summary>
            /// A Profibus Slioslave device
            /// </summary>
            public const string SlioDevicePb = "slioDevicePB";
            /// <summary>
            /// A Scalance Profibus network component item 
            /// </summary>
            public const string ComponentCouplerPb = "componentCouplerPB";
            /// <summary>
            /// General scalance network component item
            /// </summary>
            public const string ComponentCoupler = "componentCoupler";

            /// <summary>
            /// Profibus master module for Profibus Slave GSD component item 
            /// </summary>
            public const string ComponentGSD = "componentGsd";
            /// <summary>
            /// Profinet master module for Profinet IO device GSDML component item 
            /// </summary>
            public const string ComponentGsdml = "componentGsdml";
            /// <summary>
            /// Etercat master module for Etehrcat slave ESI component item
            /// </summary>
            public const string ComponentESI = "componentEsi";

            /// <summary>
            /// Profibus slave GSD selected sub module item 
            /// </summary>
            public const string ModuleGsd = "moduleGsd";
            /// <summary>
            /// Ethercat slave ESI selected sub module item 
            /// </summary>
            public const string ModuleEsi = "moduleEsi";
            /// <summary>
            /// Profinet IO device GSDML selected sub module item
            /// </summary>
            public const string ModuleGsdml = "moduleGsdml";

            /// <summary>
            /// A network element for analogue combi modules
            /// </summary>
            public const string ElementAIO = "elementAIO";
            /// <summary>
            /// A network element  for analogue input modules
            /// </summary>
            public const string ElementAI = "elementAI";
            /// <summary>
            /// A network element  for digital combi modules
            /// </summary>
            public const string ElementDIO = "elementDIO";
            /// <summary>
            /// A network element  for any type of modules
            /// </summary>
            public const string ElementIo = "elementIo";
            /// <summary>
            /// A network element for counter modules
            /// </summary>
            public const string ElementCounter = "elementCounter";
            /// <summary>
            /// A network element for pos modules
            /// </summary>
            public const string ElementPos = "elementPos";
            /// <summary>
            /// A network element for Speedbus io modules type of modules
            /// </summary>
            public const string ElementSpeedBusIo = "elementSpeedbusIo";
            /// <summary>
            /// A Profibus Slave network element
            /// </summary>
            public const string ProfibusSlaveElement = "profibusSlaveElement";
            /// <summary>
            /// A Profinet Slave network element
            /// </summary>
            public const string ProfinetSlaveElement = "profinetSlaveElement";
            /// <summary>
            /// A Ethercat Slave network element
            /// </summary>
            public const string EthercatSlaveElement = "ethercatSlaveElement";
            /// <summary>
            /// The Profinet switch mode item
            /// </summary>
            public const string ProfibusSwitchCpMode = "switchProfinetCpMode";
            /// <summary>
            /// ECO HMI panel
            /// </summary>
            public const string EcoPanel = "panelEco";
            /// <summary>
            /// Professional PLC HMI panel
            /// </summary>
            public const string PanelProfessional = "panelProfessional";
            /// <summary>
            /// EcoPlus HMI panel
            /// </summary>
            public const string EcoPlusPanel = "panelEcoPlus";
            /// <summary>
            /// SmartPanel HMI panel
            /// </summary>
            public const string SmartPanel = "smartPanel";
            /// <summary>
            /// PC based HMI panel (Simulater)
            /// </summary>
            public const string PanelPc = "panelPc";
            /// <summary>
            /// MoviconCE panel
            /// </summary>
            public const string PanelMoviconCE = "panelMoviconCE";

            /// <summary>
            /// MoviconWin panel
            /// </summary>
            public const string PanelMoviconWin = "panelMoviconWin";

            /// <summary>
            /// Typename for an onboard hmi componente
            /// </summary>
            public const string OnBoardHmiComponent = "onBoardHmiComponent";
            /// <summary>
            /// Typename for an onboard hmi project
            /// </summary>
            public const string OnBoardHmiProject = "onBoardHmiProject";

            /// <summary>
            /// Type parameter HmiEnum
            /// </summary>
            public const string HmiEnum = "hmiEnum";

            /***      Profinet IRT   ***/
            /// <summary>
            /// A profinet IRT Controller/IIDevice element
            /// </summary>
            public const string PnIDeviceMasterModule = "ProfinetIDeviceMasterModule";
            /// <summary>
            /// A profinet IRT Controller/CPX slave element
            /// </summary>
            public const string PnControllerSlaveElement = "ProfinetControllerSlaveElement";
            /// <summary>
            /// A profinet IRT IIDevice transfer region component
            /// </summary>
            public const string PnIDeviceTransferRegionComponent = "ProfinetIDeviceTransferRegionComponent";
            /// <summary>
            /// A profinet IRT Controller transfer region component
            /// </summary>
            public const string PnControllerTransferRegionComponent = "ProfinetControllerTransferRegionComponent";
            /// <summary>
            /// A profinet IRT IIDevice template
            /// </summary>
            public const string PnIDeviceTemplate = "ProfinetIDeviceTemplate";

            /// <summary>
            /// Profinet ''real'' device IO extension
            /// </summary>
            public const string PnIDeviceComponent = "profinetIDeviceComponent";

            /// <summary>
            /// A OPCUA item
            /// </summary>
            public const string OpcUaConfiguration = "opcUaConfiguration";
            /// <summary>
            /// A OPCUA item
            /// </summary>
            public const string OpcUaServerSettings = "opcUaServerSettings";
            /// <summary>
            /// A OPCUA item
            /// </summary>
            public const string OpcUaSecurityPolicy = "opcUaSecurityPolicy";
            /// <summary>
            /// A OPCUA item
            /// </summary>
            public const string OpcUaVariable = "opcUaVariable";
            /// <summary>
            /// A OPCUA item
            /// </summary>
            public const string OpcUaNamespace = "opcUaNamespace";
            /// <summary>
            /// A OPCUA item
            /// </summary>
            public const string OpcUaUserManagement = "opcUaUserManagement";
            /// <summary>
            /// A OPCUA item
            /// </summary>
            public const string OpcUaUser = "opcUaUser";
            /// <summary>
            /// A OPCUA item
            /// </summary>
            public const string OpcUaClient = "opcUaClient";
        }
    }
}
