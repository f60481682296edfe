using System;
using System.Collections.ObjectModel;
using EcCore;
using EcEniEngine;
using Pelnolia.Fieldbus.VPEtherCAT.Model.AddressManager;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration
{
    /// <summary>
    /// Delegate for the <see cref="EcCore.EcDevice"/> event fired by EtherCAT Master.
    /// </summary>
    public delegate void VPEcDeviceGenericNotificationEvent(NotificationCode code, object data, string[] msg);

    /// <summary>
    /// Defines the minimal values for a Ethercat configuration
    /// </summary>
    public interface IVPEthercatConfiguration
    {
        /// <summary>
        /// Notifications from EtherCAT Device (via Event handler args)
        /// </summary>
        void EcDeviceGenericNotificationEvent(object sender, GenericNotificationEventArgs args);

        /// <summary>
        /// Gets the ethercat master element.
        /// </summary>
        /// <value>
        /// The ethercat master element.
        /// </value>
        IVPEthercatMasterElement EthercatMasterElement { get; }

        /// <summary>
        /// Model that is base of the configuration
        /// </summary>
        VPEthercatModel EthercatModelInstance { get; set; }

        /// <summary>
        /// Checks of the ethercat configuration is for the S7 controller framework or the ECM of the EtherCAT Configurator
        /// </summary>
        bool IsStandAlone { get; }

        /// <summary>
        /// Gets the SDB manager.
        /// </summary>
        /// <value>
        /// The SDB manager.
        /// </value>
        VPEthercatSdbManager SdbManager { get; }

        /// <summary>
        /// Gets or sets the adress manager.
        /// </summary>
        /// <value>
        /// The adress manager.
        /// </value>
        IVPEtherCatAddressManager AdressManager { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is 7004 block enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is 7004 enabled; otherwise, <c>false</c>.
        /// </value>
        bool Is7004Enabled { get; set; }

        /// <summary>
        /// Gets or sets the actual eni file compressed.
        /// </summary>
        /// <value>
        /// The actual eni file compressed.
        /// </value>
        byte[] ActualEniFileCompressed { get; set; }

        /// <summary>
        /// Gets or sets the actual eni file.
        /// </summary>
        /// <value>
        /// The actual eni file.
        /// </value>
        byte[] ActualEniFile { get; set; }

        /// <summary>
        /// Gets the name of the master emi.
        /// </summary>
        /// <value>
        /// The name of the master emi.
        /// </value>
        string MasterEmiName { get; }

        /// <summary>
        /// Gets or sets the ethercat slaves that are configured for this configuration.
        /// </summary>
        Collection<VPEthercatSlaveElement> EthercatSlaves { get; set; }

        /// <summary>
        /// Will be called by ENIEngine to obtain further information from hardware
        /// </summary>
        /// <returns></returns>
        bool Compile();

        /// <summary>
        /// Compile ethercat configuration into acontis ENI file
        /// </summary>
        /// <returns></returns>
        bool GenerateEniFile();

        /// <summary>
        /// Gets or sets a value indicating whether this instance is compiled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is initialize; otherwise, <c>false</c>.
        /// </value>
        bool IsInitialize { get; set; }

        /// <summary>
        /// Gets or sets the master instance.
        /// </summary>
        /// <value>
        /// The master instance.
        /// </value>
        int MasterInstance { get; set; }

        /// <summary>
        /// Gets or sets the name of the bussystem.
        /// </summary>
        /// <value>
        /// The name of the bussystem.
        /// </value>
        string NameOfBussystem { get; set; }

        /// <summary>
        /// Gets the number of bussystem.
        /// </summary>
        int NumberOfBussystem { get; set; }
    }
}
