using System;
using System.Linq;
using System.Net;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Slaves;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Masters
{
  /// <summary>
  /// Master element for Ecm base object.
  /// </summary>
  public class VPEcmEthercatMasterElement : VPEthercatMasterElementBase, IVPEcmEthercatMasterElement
  {
    /// <summary>
    /// Gets or sets the ethercat configuration.
    /// </summary>
    /// <value>
    /// The ethercat configuration.
    /// </value>
    public override IVPEthercatConfiguration EthercatConfiguration
    {
      get { return EcmEthercatConfiguration; }
    }

    /// <summary>
    /// Gets or sets the maximum input address area.
    /// </summary>
    /// <value>
    /// The maximum input address area.
    /// </value>
    public uint MaxInputAddressArea { get; set; }

    /// <summary>
    /// Gets or sets the maximum output address area.
    /// </summary>
    /// <value>
    /// The maximum output address area.
    /// </value>
    public uint MaxOutputAddressArea { get; set; }


    /// <summary>
    /// EcmEthercatConfiguration
    /// </summary>
    public IVPEcmEthercatConfiguration EcmEthercatConfiguration { get; set; }


    /// <summary>
    /// Gets the number of appendable slaves.
    /// </summary>
    /// <value>
    /// The number of appendable slaves.
    /// </value>
    public int NumberOfAppendableSlaves
    {
      get
      {
        // Free slots are MaxSlaveCount from the EMI properties minus the slaves already
        // configured. Without properties it is a fixed 128. int.Parse throws on a non-numeric
        // value.
        return EthercatConfiguration.EthercatModelInstance.EcEmiProperties != null
          ? (int.Parse(EthercatConfiguration.EthercatModelInstance.EcEmiProperties.MasterGrp["MaxSlaveCount"].Value) - EthercatConfiguration.EthercatSlaves.Count)
          : 128 /*MaxSlaveCount*/;
      }
    }

    /// <summary>
    /// Gets the ip address.
    /// </summary>
    /// <value>
    /// The ip address.
    /// </value>
    public IPAddress IpAddress
    {
      // Parse throws on a null or invalid IpAddressAsString. This property hides the base
      // IpAddress property, which this class never sets.
      get { return IPAddress.Parse(IpAddressAsString); }
      set { IpAddressAsString = value.ToString(); }
    }

    /// <summary>
    /// Gets or sets ethercat card caption.
    /// </summary>
    public override string InterfaceCaption { get; set; }

    /// <summary>
    /// Gets or sets the sub net mask.
    /// </summary>
    /// <value>
    /// The sub net mask.
    /// </value>
    public override IPAddress SubnetMask { get; set; }

    /// <summary>
    /// Gets or sets the ip address router.
    /// </summary>
    /// <value>
    /// The ip address router.
    /// </value>
    public IPAddress IpAddressRouter { get; set; }

    #region IVPEthercatMasterElement Members
    public override string NameOfBussystem
    {
      get
      {
        // The configuration is created in the constructor, but it can be replaced through the
        // public setter. The fallbacks cover a null configuration.
        return EcmEthercatConfiguration != null ? EcmEthercatConfiguration.NameOfBussystem : "EtherCAT Master System";
      }
      set
      {
        // Unlike the other setters there is no null check, so this throws when the configuration
        // is null.
        EcmEthercatConfiguration.NameOfBussystem = value;
      }
    }

    public override int NumberOfBussystem
    {
      get
      {
        return EcmEthercatConfiguration != null ? EcmEthercatConfiguration.NumberOfBussystem : 100;
      }
      set
      {
        // This checks EthercatConfiguration, which returns EcmEthercatConfiguration, so the two
        // null checks are equivalent.
        if (EthercatConfiguration != null)
        {
          EcmEthercatConfiguration.NumberOfBussystem = value;
        }
      }
    }

    public override int S7SubnetIdHiWord
    {
      get
      {
        return EcmEthercatConfiguration != null ? EcmEthercatConfiguration.S7SubnetIdHiWord : -1;
      }
      set
      {
        if (EthercatConfiguration != null)
        {
          EcmEthercatConfiguration.S7SubnetIdHiWord = value;
        }
      }
    }

    public override int S7SubnetIdLoWord
    {
      get
      {
        return EcmEthercatConfiguration != null ? EcmEthercatConfiguration.S7SubnetIdLoWord : -1;
      }
      set
      {
        if (EthercatConfiguration != null)
        {
          EcmEthercatConfiguration.S7SubnetIdLoWord = value;
        }
      }
    }
    public string FtpRootPath { get; set; }
    /// <summary>
    /// Invalid text is ignored and the previous router address is kept. This property is not the
    /// base IpAddressRouter, which it hides.
    /// </summary>
    public override string RouterAddressAsString
    {
      get { return IpAddressRouter != null ? IpAddressRouter.ToString() : string.Empty; }
      set
      {
        IPAddress result;
        if (VPIpAddress.TryParse(value, out result))
        {
          IpAddressRouter = result;
        }
      }
    }

    #endregion

    public VPEcmEthercatMasterElement()
    {
      EcmEthercatConfiguration = new VPEcmEthercatConfiguration(this);
    }

    /// <summary>
    /// Called when [edit new].
    /// </summary>
    public void Init()
    {
      IpAddressAsString = "192.168.0.1";
      // Goes through the validating setter, so the router is set to the same address as the
      // master.
      RouterAddressAsString = "192.168.0.1";
      SubNetMaskAsString = "255.255.255.0";

      // Load runs after the addresses are set. Without a communication connector the port and
      // protocol stay unset.
      Load();
    }

    /// <summary>
    /// Get a valid default slave name
    /// </summary>
    public override string GetSlaveDefaultName()
    {
      // Takes the lowest free number. Example: with EC_Slave_001 in use, this gives EC_Slave_002.
      // The loop throws if a slave has a null OwnerDevice.
      int nextDevice = 1;
      string defaultSlaveName;
      do
      {
        defaultSlaveName = string.Format("EC_Slave_{0:000}", nextDevice++);
      } while (EthercatConfiguration.EthercatSlaves.Any(slave => slave.OwnerDevice.Name == defaultSlaveName));

      return defaultSlaveName;
    }

    /// <summary>
    /// Called when [exit master application].
    /// </summary>
    public override void OnExit()
    {
      // Releases the shared model instance on exit. The configuration must still be set.
      VPEthercatModelManager.Instance.KillInstance(EthercatConfiguration.EthercatModelInstance);
    }

    /// <summary>
    /// Loads this instance.
    /// </summary>
    private void Load()
    {
      if (VPBindingManager.Instance.CommunicationConnector != null)
      {
        // PortType stays null if no Ethernet port type is offered.
        PortType = VPBindingManager.Instance.CommunicationConnector.PortTypes.FirstOrDefault(it => it.Type == VPSystem.VPTypes.Enumeration.Communication.EVPPortTypes.Ethernet);
        ProtocolType = VPSystem.VPTypes.Enumeration.Communication.EVPProtocolTypes.TCPIP;
      }
    }
  }
}
