using System.Collections.Generic;
using System.Linq;
using EcCore;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls.FieldbusSubnet;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration
{
    /// <summary>
    /// Defines the minimal values for an ethercat configuration used in the S7 EtherCAT subnet
    /// </summary>
    public interface IVPS7SEthercatConfiguration : IVPEthercatConfiguration, IVPFieldbusConfiguration, IVPS7NetworkPropertiesHolder
    {
        /// <summary>
        /// Gets the cpu.
        /// </summary>
        /// <value>
        /// The cpu.
        /// </value>
        VPComponentCpu Cpu { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is loaded by the XAML Framework.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is import from e.g. PELNOLIA Configurator; otherwise, <c>false</c>.
        /// </value>
        bool IsFromFramework { get; set; }

        /// <summary>
        /// The flag is set if the object is created by VPEthercatModelserializer.MapBusConfigurationFromEmbeddedSdbFile
        /// and cleared again by PostNewObjectAndConfigure
        /// (EtherCAT configurator just creates an S7EtherCAT Bus and copies the configured configuration xml file into the
        /// "EtherCAT\Input" directory of the S7 systempacket.
        /// The validation is set up during import of EtherCAT Module into S7 Modul, so it is not clear whether the import is
        /// already finished or not (see VPValidationList.ExportToPelnoliaBin())
        /// </summary>
        bool IsFromSync { get; }

        /// <summary>
        /// Finds the slaves component.
        /// </summary>
        /// <param name="ecSlave">The ec slave.</param>
        /// <returns></returns>
        VPBusComponent FindSlavesComponent(EcSlave ecSlave);

        /// <summary>
        /// Invokes the Event "ModelChanged", that updates the attatched Modells Bus-Overview-Data and Property view
        /// </summary>
        void SynchronizeModells();

        /// <summary>
        /// Invokes the Event "ModelChanged", that updates the attatched Modells Bus-Overview-Data and Property view
        /// for EtherCAT configurator structure.
        /// </summary>
        void SynchronizeSlaveModel(VPEthercatSlaveElement fieldBusSlave);

        /// <summary>
        /// <para>Send a notification from the Ethercat configuration model that something in one of the underlying models changed
        /// so that all subalgorithem that are attached to the handler list will be called.</para>
        /// <remarks>Required for connecting a EC Coupler to a EC extern extension module so that it will change the slots without errors
        /// visible for the user.</remarks>
        /// </summary>
        void SignalEthercatConfigurationCompileRequired();

        /// <summary>
        /// <para>Adds the specified ec slaves.</para>
        /// <remarks>Info: built-in devices are created for CN209/210 only.</remarks>
        /// </summary>
        /// <param name="slaves">The ethercat slaves</param>
        void AddSlave(IEnumerable<EcSlave> slaves);

        /// <summary>
        /// Updates the slave slot number.
        /// </summary>
        /// <param name="slave">The slave for which the slot nuber should be updated.</param>
        void UpdateEbusSlaveComponentSlotNumberForDevice(VPEthercatEsiDevice slave);
    }
}
