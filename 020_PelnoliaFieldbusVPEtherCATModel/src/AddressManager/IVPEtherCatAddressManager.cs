using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using EcCore;
using Pelnolia.Fieldbus.VPEtherCAT.Data;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
using Pelnolia.VPSystem.VPObjects.Bus;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager
{
    /// <summary>
    /// Interface for the EtherCAT AddressManager APIs <see cref="VPEtherCatAddressManager"/>
    /// </summary>
    public interface IVPEtherCatAddressManager : IDisposable
    {
        /// <summary>
        /// Applies the new input address for a EtherCAT slave to the application.<br />
        /// Updates the complete S7 bus system so that all interleaved addresses for all slaves get updated to the new value.
        /// </summary>
        /// <param name="referenceSlave">The slave for which the address gets changed.</param>
        /// <param name="startAddress">The new start address.</param>
        /// <param name="isDiagnostic"></param>
        /// <returns>Returns if the address could get updated successfully. If false it is not definitly false!</returns>
        bool ApplyNewInputAddress(VPEcSlaveVm referenceSlave, uint startAddress, bool isDiagnostic = false);

        /// <summary>
        /// Applies the new process image identifier for a EtherCAT slave.<br/>
        /// Updates also all S7 modules and S7 sub modules at the local interface modules.
        /// </summary>
        /// <param name="ecSlave">The slave</param>
        /// <param name="processImageId">The new value</param>
        /// <param name="isInput">Flag if the address for input has to be changed.</param>
        /// <returns>Returns if the process image identifier was correctly applied to one specific slave.
        /// If false this doesn't mean that is definitely false!</returns>
        bool ApplyProcessImageIdForSlave(EcSlave ecSlave, string processImageId, bool isInput);

        /// <summary>
        /// Applies a new start address for one specific EtherCAT slave module.
        /// Searches for the matching S7 EtherCAT Bus slave component and calls the <see cref="UpdateBusComponentAddressConfiguration"/> method.
        /// </summary>
        /// <param name="referenceSlave">The <see cref="VPEcSlaveVm"/> to which the new PELNOLIA S7 framework input address should be applied.</param>
        /// <param name="processImageId">The new value for the process image id.</param>
        /// <param name="isInput">Flag if the address for input has to be changed.</param>
        /// <returns>Returns if the process image identifier was correctly applied to one specific slave.
        /// If false this doesn't mean that is definitely false!</returns>
        bool ApplyProcessImageId(VPEcSlaveVm referenceSlave, string processImageId, bool isInput);

        /// <summary>
        /// Applies the new output address for one specific EtherCAT slave.<br/>
        /// (All the addresses for all EtherCAT slaves that are connected to the same
        /// S7 subnet system are updated according to this slave.)
        /// <remarks>For this method it is mandatory that the address in the application is fully connected
        /// (that all addresses are continuously [all slaves are connected and the addresses are synchronous with the given
        /// ranges in the EtherCAT configurator]).
        /// Otherwise (isPartlyConfigured == true) the <see cref="UpdateBusComponentAddressConfiguration"/>
        /// returns false.</remarks>
        /// </summary>
        /// <param name="referenceSlave">The reference slave.</param>
        /// <param name="startAddress">The start address.</param>
        /// <returns>Returns if the address could get updated successfully. If false it is not definitly false!</returns>
        bool ApplyNewOutputAddress(VPEcSlaveVm referenceSlave, uint startAddress);

        /// <summary>
        /// Updates the images size of the components.
        /// </summary>
        /// <param name="slave">The slave.</param>
        /// <param name="component">The component.</param>
        void UpdateComponentsImageSize(EcSlave slave, VPBusComponent component);

        /// <summary>
        /// Updates the bus component address configuration.
        /// Searches for all bus slaves that are not partly configured (means that the master itself is also an <see cref="VPBusComponent"/>
        /// that is within the ProfiBus structure) and updates the components (<see cref="VPBusComponent.StartAddress"/> and
        /// <see cref="VPBusComponent.EndAddress"/> properties and starts the <see cref="VPBusComponent.Configure()"/> method.
        /// </summary>
        /// <param name="busComponent">The sample EtherCAT slave vip component.</param>
        /// <returns>Returns if the address configuration update was successful. If false it is not definitly false!</returns>
        bool UpdateBusComponentAddressConfiguration(IVPBusComponent busComponent);

        /// <summary>
        /// Gets or sets the s7 bussystem output address ranges.
        /// </summary>
        /// <value>
        /// The s7 bussystem output address ranges.
        /// </value>
        List<VPAddressRange> S7BussystemOutputAddressRanges { get; set; }

        /// <summary>
        /// Gets or sets the s7 bussystem input address ranges.
        /// </summary>
        /// <value>
        /// The s7 bussystem input address ranges.
        /// </value>
        List<VPAddressRange> S7BussystemInputAddressRanges { get; set; }

        /// <summary>
        /// Gets or sets the io mapping.
        /// </summary>
        /// <value>
        /// The io mapping.
        /// </value>
        VPEthercatIoMapping IoMapping { get; set; }

        /// <summary>
        /// Gets the ethercat configuration.
        /// </summary>
        /// <value>
        /// The ethercat configuration.
        /// </value>
        IVPEthercatConfiguration EthercatConfiguration { get; }

        /// <summary>
        /// Holds all EC VPEcSlaveVm modells.
        /// </summary>
        IEnumerable<VPEcSlaveVm> EcSlaves { get; }

        /// <summary>
        /// Gets or sets a flag value that indicates if the input or output image should gets deleted.
        /// </summary>
        /// <value>
        /// <c>true</c> if [delete all address flag]; otherwise, <c>false</c>.
        /// </value>
        bool DeleteAllAddressFlag { get; set; }

        /// <summary>
        /// A collection of vm.
        /// </summary>
        ObservableCollection<VPEcSlaveVm> Slaves { get; set; }

        /// <summary>
        /// The count of slaves.
        /// </summary>
        uint CountOfSlaves { get; set; }

        /// <summary>
        /// Gets a bool if the address configuration is valid for all slaves.
        /// Means that is no address area is indexed two times or that this is all slave addresses are used (no air pocket).
        /// </summary>
        bool IsAdressConfigurationValid { get; }

        /// <summary>
        /// Gets or sets the size of the input process image.
        /// </summary>
        /// <value>
        /// The size of the input process image.
        /// </value>
        int InputProcessImageSize { get; set; }

        /// <summary>
        /// Gets or sets the size of the output process image.
        /// </summary>
        /// <value>
        /// The size of the output process image.
        /// </value>
        int OutputProcessImageSize { get; set; }

        /// <summary>
        /// Gets or sets the inputs/outputs max byte sizeof bus system which will stored in the BusConfigurator.xml file .
        /// </summary>
        /// <value>
        /// The inputs/outputs max byte size of bus system.
        /// </value>
        uint S7InputMaxByteSizeBussystem { get; set; }

        /// <summary>
        /// Gets or sets the s7 output max byte size of bussystem.
        /// </summary>
        uint S7OutputMaxByteSizeBussystem { get; set; }

        /// <summary>
        /// Gets or sets the size of the input image.
        /// </summary>
        /// <value>
        /// The size of the input image.
        /// </value>
        int InputImageSize { get; set; }

        /// <summary>
        /// Gets or sets the size of the output image.
        /// </summary>
        /// <value>
        /// The size of the output image.
        /// </value>
        int OutputImageSize { get; set; }

        /// <summary>
        /// Checks whether the process image identifier can be set to the given value.
        /// </summary>
        /// <param name="referenceSlave">The slave for which the process image identifier should be checked.</param>
        /// <param name="processImageId">The process image identifier that should be checked.</param>
        /// <param name="error">The error string - omit, only needed for tests.</param>
        /// <returns></returns>
        bool CheckIsApplyProcessImageIdValid(VPEcSlaveVm referenceSlave, string processImageId,
                                             ref string error);

        /// <summary>
        /// Checks whether the given address range is conflicting with any other address range in all input address ranges of the
        /// S7 EtherCAT subnet
        /// </summary>
        /// <param name="referenceSlave">The check address validity reference slave.</param>
        /// <param name="startAddress">The start address that is used for the for check.</param>
        /// <param name="endAddress">The end address that will be used for the check.</param>
        /// <param name="error">The error string - omit, only needed for tests.</param>
        /// <returns>Returns if there is an conflict. If false it's not definitly false, because the address range can be
        /// too large that the address space for the S7 EtherCAT subnet fails.</returns>
        bool CheckIsInputAddressValid(VPEcSlaveVm referenceSlave, int startAddress, int endAddress,
                                      ref string error);

        /// <summary>
        /// Checks whether the new process image size is valid with reference to all address ranges in the S7 EtherCat subnet
        /// system. Checks input and output because only one size can be set for all address ranges.
        /// </summary>
        /// <param name="newValue">The new value that should be set as the new process image size.</param>
        /// <param name="error">null for the default framework error handling, omit, only needed for tests</param>
        /// <returns></returns>
        bool CheckProcessImageSize(int newValue, ref string error);

        /// <summary>
        /// Checks whether the given address range is conflicting with any other address range in all output address ranges of the
        /// S7 EtherCAT subnet
        /// </summary>
        /// <param name="referenceSlave">The check address validity reference slave.</param>
        /// <param name="startAddress">The start address that is used for the for check.</param>
        /// <param name="endAddress">The end address that will be used for the check.</param>
        /// <param name="error">The error string - omit, only needed for tests</param>
        /// <returns>Returns if there is an conflict. If false it's not definitly false, because the address range can be
        /// too large that the address space for the S7 EtherCAT subnet fails.</returns>
        bool CheckIsOutputAddressValid(VPEcSlaveVm referenceSlave, int startAddress, int endAddress,
                                       ref string error);

        /// <summary>
        /// Calcs the address.
        /// </summary>
        void CalcAddress();

        /// <summary>
        /// Inits all EC slaves.
        /// </summary>
        void Init();

        /// <summary>
        /// Updates the acontis model addresses.
        /// </summary>
        void UpdateAcontisModelAddresses();

        /// <summary>
        /// Finds the slave from a process variable.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <returns>Returns the PelnoliaEthercatSlave if the variable cannot get assigned to a EC slave then null is returned</returns>
        VPEcSlaveVm FindSlaveFromProcessVariable(EcSlaveCfgVariables.Variable variable);
    }
}
