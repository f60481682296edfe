namespace Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces
{
    using System.Collections.Generic;
    using Pelnolia.VPSystem.VPObjects.Bus;
    using Pelnolia.VPSystem.VPObjects.VPComponents.CpuComponents;
    using Pelnolia.VPSystem.VPObjects.VPData;
    using Pelnolia.VPSystem.VPObjects.VPElements;
    using Pelnolia.VPSystem.VPObjects.VPModuls;
    using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
    using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
    using Pelnolia.VPSystem.VPTypes.Interfaces;

    /// <summary>
    /// Interface describes an CPU component.
    /// </summary>
    public interface ICmpCpu : IVPBusComponent
    {
        #region "Properties"

        /// <summary>
        /// Gets the reference to the CPU project. It refers to the necessary elements for the development, including elements for project identification, for the program code, for the names and display of symbols, the commentary and for the documentation.
        /// </summary>
        IElemS7Project IElemS7Project { get; }

        /// <summary>
        /// Gets the reference to the hardware configurator project. It refers to the necessary elements for project identification and for hardware configuration.
        /// </summary>
        IVPIElemS7HardwareConfiguration S7HardwareConfigurationProject { get; }

        /// <summary>
        /// Gets the On Board Speedbus IOs.
        /// </summary>
        IEnumerable<IVPElementIo> OnBoardSpeedbusIos { get; }

        /// <summary>
        /// Gets or sets the settings for OB61.
        /// </summary>
        IVPOb61Settings Ob61Settings { get; set; }

        /// <summary>
        /// Gets or sets the technical parameters.
        /// </summary>
        IVPCpuTechnicalParameters TechnicalParameters { get; set; }

        /// <summary>
        /// Gets the CPU technical parameter class.
        /// </summary>
        byte CpuTechnicalParameterClass { get; }

        /// <summary>
        /// Gets or sets the OB parameters.
        /// </summary>
        IVPCpuObParameters ObParameters { get; set; }

        /// <summary>
        /// Gets the class of CPU OB parameters.
        /// </summary>
        byte CpuObParamClass { get; }

        /// <summary>
        /// Gets the CPU configuration class.
        /// </summary>
        byte CpuConfigClass { get; }

        /// <summary>
        /// Gets the reference to the hardware configurator project. It refers to the necessary elements for project identification and for hardware configuration.
        /// </summary>
        IVPIElemS7HardwareConfiguration IvpiElemS7HardwareConfiguration { get; }

        /// <summary>
        /// Gets the reference to the CPU project. It refers to the necessary elements for the development, including elements for project identification, for the program code, for the names and display of symbols, the commentary and for the documentation.
        /// </summary>
        IElemS7Project S7CodeProject { get; }
        #endregion
    }
}
