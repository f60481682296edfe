namespace Pelnolia.VPSystem.VPObjects.Bus
{
    /// <summary>
    /// Describes the type of a bus component.
    /// </summary>
    public enum EVPBusComponentType
    {
        /// <summary>
        /// Digital input component.
        /// </summary>
        VBusDigitalInputComponent = 0,

        /// <summary>
        /// Digital output component.
        /// </summary>
        VBusDigitalOutputComponent = 1,

        /// <summary>
        /// Analog input component.
        /// </summary>
        VBusAnalogInputComponent = 2,

        /// <summary>
        /// Analog output component.
        /// </summary>
        VBusAnalogOutputComponent = 3,

        /// <summary>
        /// Digital input and output component.
        /// </summary>
        VBusDigitalInOutComponent = 4,

        /// <summary>
        /// Analog input and output component.
        /// </summary>
        VBusAnalogInOutComponent = 5,

        /// <summary>
        /// Input and output component.
        /// </summary>
        VBusInOutComponent = 6,

        /// <summary>
        /// Interface module component.
        /// </summary>
        VBusImComponent = 7,

        /// <summary>
        /// Interface module component with inputs and outputs.
        /// </summary>
        VBusImInOutComponent = 8,

        /// <summary>
        /// CPU component.
        /// </summary>
        VBusCpuComponent = 9,

        /// <summary>
        /// CP component.
        /// </summary>
        VBusCpComponent = 10,

        /// <summary>
        /// EM component.
        /// </summary>
        VBusEmComponent = 11,

        /// <summary>
        /// FM component.
        /// </summary>
        VBusFmComponent = 12,

        /// <summary>
        /// Motion component.
        /// </summary>
        VBusMotionComponent = 13,

        /// <summary>
        /// Unknown component type.
        /// </summary>
        Unknown = 14,

        /// <summary>
        /// Component without a special type (handled like a digital one).
        /// </summary>
        Default = 15,

        /// <summary>
        /// Thermocouple (analog) module type.
        /// </summary>
        TCType = 16,

        /// <summary>
        /// PROFINET analog and digital input module types.
        /// </summary>
        PNAIType = 17,
        PNDIType = 18,

        /// <summary>
        /// PROFINET output module type and HMI device.
        /// </summary>
        NetworkO = 19,
        HmiDevice = 20,
        // Names the PROFINET model uses for the input module types.
        NetworkAI = PNAIType,
        NetworkI = PNDIType,

        // Names the S7 system and the field bus models use for the same component types.
        DigitalInput = VBusDigitalInputComponent,
        DigitalOutput = VBusDigitalOutputComponent,
        DigitalInputOutput = VBusDigitalInOutComponent,
        AnalogInput = VBusAnalogInputComponent,
        AnalogOutput = VBusAnalogOutputComponent,
        AnalogInputOutput = VBusAnalogInOutComponent,
        CpCommunicationProcessor = VBusCpComponent,
        FmTechProcessor = VBusFmComponent,
        FmMotionControl = VBusMotionComponent,
        DIType = VBusDigitalInputComponent,
        DOType = VBusDigitalOutputComponent,
        AIType = VBusAnalogInputComponent,
        AOType = VBusAnalogOutputComponent,
        CPType = VBusCpComponent,

        // Kinds the S7 address manager and the SDB module records tell apart: onboard parts of a
        // CPU, the FIL module, and the digital input variants.
        OnboardCS = 30,
        OnboardPeripheral = 31,
        OnboardAnalog = 32,
        FIL = 33,
        Digital = 34,
        DigitalInputStandard = 35,
        DigitalInputFast = 36,
        DigitalInputSafe = 37,
        Analog = 38,
        // Kinds of a bus coupler by the process image it occupies (EtherCAT SLIO coupler).
        InputOutputDataRelevant = 40,
        OnlyParameterRelevant = 41,
        InputImageRelevant = 42,
        OutputImageRelevant = 43,
        MixedImageRelevant = 44,
    }
}
