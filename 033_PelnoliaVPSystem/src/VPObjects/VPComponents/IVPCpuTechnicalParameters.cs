namespace Pelnolia.VPSystem.VPObjects.VPComponents
{
    using Pelnolia.VPSystem.VPObjects.VPData;

    /// <summary>
    /// Interface for CPU technical parameters.
    /// </summary>
    public interface IVPCpuTechnicalParameters
    {
        #region "Properties"
        /// <summary>
        /// Gets the integrated loading memory.
        /// </summary>
        uint IntegratedLoadingMemory { get; }

        /// <summary>
        /// Gets the maximum loading memory.
        /// </summary>
        uint MaxLoadingMemory { get; }

        /// <summary>
        /// Gets the integrated memory.
        /// </summary>
        uint IntegratedRam { get; }

        /// <summary>
        /// Gets the maximum memory.
        /// </summary>
        uint MaxRam { get; }

        /// <summary>
        /// Gets the memory expansion MMC.
        /// </summary>
        uint MemoryExpansionMmc { get; }

        /// <summary>
        /// Gets the number of s7 counter.
        /// </summary>
        uint NumberS7Counter { get; }

        /// <summary>
        /// Gets the number of s7 timer.
        /// </summary>
        uint NumberS7Timer { get; }

        /// <summary>
        /// Gets the number of merker.
        /// </summary>
        uint NumberMerker { get; }

        /// <summary>
        /// Gets the maximum number of data block.
        /// </summary>
        uint MaxNumberDatablock { get; }

        /// <summary>
        /// Gets the max count of data blocks.
        /// </summary>
        uint MaxCountDatablocks { get; }

        /// <summary>
        /// Gets the number of parameter blocks.
        /// </summary>
        uint NumberParameterblocks { get; }

        /// <summary>
        /// Gets the max size of data blocks.
        /// </summary>
        uint MaxSizeOfDatablocks { get; }
        
        /// <summary>
        /// Gets the max local data of stak.
        /// </summary>
        uint MaxLocalDataOfStack { get; }

        /// <summary>
        /// Gets the max count of OBs.
        /// </summary>
        uint MaxCountOBs { get; }

        /// <summary>
        /// Gets the max count of FBs.
        /// </summary>
        uint MaxCountFBs { get; }

        /// <summary>
        /// Gets the max count of FCs.
        /// </summary>
        uint MaxCountFCs { get; }
        
        /// <summary>
        /// Gets the maximum number of FB.
        /// </summary>
        uint MaxNumberFb { get; }

        /// <summary>
        /// Gets the maximum number of FC.
        /// </summary>
        uint MaxNumberFc { get; }

        /// <summary>
        /// Gets the input address area.
        /// </summary>
        uint InputAddressArea { get; }

        /// <summary>
        /// Gets the output address area.
        /// </summary>
        uint OutputAddressArea { get; }

        /// <summary>
        /// Gets the max input process image.
        /// </summary>
        uint MaxInputProcessImage { get; }

        /// <summary>
        /// Gets the max output process image.
        /// </summary>
        uint MaxOutputProcessImage { get; }

        /// <summary>
        /// Gets the maximum number of digital inputs.
        /// </summary>
        uint MaxDigitalInputs { get; }

        /// <summary>
        /// Gets maximum number of digital outputs.
        /// </summary>
        uint MaxDigitalOutputs { get; }

        /// <summary>
        /// Gets the maximum number of digital inputs (central).
        /// </summary>
        uint MaxDigitalInputsCentral { get; }

        /// <summary>
        /// Gets the maximum number of digital output (central).
        /// </summary>
        uint MaxDigitalOutputsCentral { get; }

        /// <summary>
        /// Gets the maximum number of analog inputs.
        /// </summary>
        uint MaxAnalogInputs { get; }

        /// <summary>
        /// Gets the maximum nbumber of analog outputs.
        /// </summary>
        uint MaxAnalogOutputs { get; }

        /// <summary>
        /// Gets the maximum number of analog inputs (central).
        /// </summary>
        uint MaxAnalogInputsCentral { get; }

        /// <summary>
        /// Gets the maximum number of analog outputs (central).
        /// </summary>
        uint MaxAnalogOutputsCentral { get; }

        /// <summary>
        /// Gets the maximum number of PN IO devices.
        /// </summary>
        uint MaxPnIoDevices { get; }

        /// <summary>
        /// Gets the maximum power output of ExtendedLow powerbackplane busextended low power backplane bus.
        /// </summary>
        uint MaxPowerOutputBackplaneBus { get; }

        /// <summary>
        /// Gets the default code syntax processing language.
        /// </summary>
        byte DefaultSyntaxLanguage { get; }

        /// <summary>
        /// Gets a value indicating whether the CPU supports the AWL programming language.
        /// </summary>
        bool IsAWLSyntaxAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether the CPU supports the FUP programming language.
        /// </summary>
        bool IsFUPSyntaxAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether the CPU supports the KOP programming language.
        /// </summary>
        bool IsKOPSyntaxAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether the CPU supports the SCL programming language.
        /// </summary>
        bool IsSCLSyntaxAvailable { get; }
        #endregion
    }
}
