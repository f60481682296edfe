using System;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Configuration;
using Pelnolia.Fieldbus.VPEtherCAT.Model.Masters;
using Pelnolia.VPSystem.VPManagement.OnlineManagement;
using Pelnolia.VPSystem.VPObjects.VPModuls.Communication;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.Masters
{
  /// <summary>
  /// Base class for EtherCAT master element.
  /// </summary>
  public abstract class VPEthercatMasterElementBase : IVPEthercatMasterElement
  {
    /// <summary>EthercatConfiguration</summary>
    public abstract IVPEthercatConfiguration EthercatConfiguration { get; }

    /// <summary>. This property belongs to communication interface of the current system</summary>
    public VPOnlineManagerPortType PortType
    {
      get;
      set;
    }

    /// <summary>. This property belongs to communication interface of the current system</summary>
    public VPSystem.VPTypes.Enumeration.Communication.EVPProtocolTypes ProtocolType { get; set; }

    #region Access Properties

    /// <summary>. This property refers to the project in the communication</summary>
    public string AddressInfo
    {
      get
      {
        // Returns the string form, so it follows IpAddressAsString, not the IpAddress object.
        return IpAddressAsString;
      }
    }

    /// <summary>
    /// Gets or sets the ip address.
    /// </summary>
    /// <value>The ip address.</value>
    public System.Net.IPAddress IpAddress { get; set; }

    /// <summary>
    /// Gets or sets the ip address as string.
    /// </summary>
    /// <value>The ip address as string.</value>
    public string IpAddressAsString { get; set; }

    /// <summary>. This property belongs to communication interface of the current system</summary>
    public byte SlotNumber { get; set; }

    /// <summary>. This property belongs to communication interface of the current system</summary>
    public bool UseRouter { get; set; }

    #region contract IVPBasicInterface

    /// <summary>
    /// Gets or sets the caption of the current EtherCAT card.
    /// 
    /// The caption is used in the list of network cards that can be usered for communication.
    /// </summary>
    public abstract string InterfaceCaption { get; set; }

    /// <summary>
    /// Gets or sets the ip address router.
    /// </summary>
    public System.Net.IPAddress IpAddressRouter { get; set; }

    /// <summary>. This property belongs to communication interface of the current system</summary>
    public string User { get; set; }

    /// <summary>. This property belongs to communication interface of the current system</summary>
    public string Password { get; set; }

    /// <summary>. This property belongs to communication interface of the current system</summary>
    public bool IsVirtual
    {
      // Always false: the master is always a real interface.
      get { return false; }
    }

    /// <summary>
    /// Gets or sets the sub net mask.
    /// </summary>
    /// <value>
    /// The sub net mask.
    /// </value>
    public abstract System.Net.IPAddress SubnetMask { get; set; }

    /// <summary>. This property belongs to communication interface of the current system</summary>
    public EVPPduSize PduSize { get; set; }

    /// <summary>. This property belongs to communication interface of the current system</summary>
    public System.Collections.Generic.IEnumerable<EVPPduSize> AllowedPduSizes { get; }

    #endregion



    /// <summary>
    /// Gets or sets the sub net mask as string.
    /// </summary>
    /// <value>
    /// The sub net mask as string.
    /// </value>
    public string SubNetMaskAsString
    {
      get { return SubnetMask != null ? SubnetMask.ToString() : string.Empty; }
      set
      {
        System.Net.IPAddress result;
        // Invalid text is ignored and the previous mask is kept. An empty mask reads back as an
        // empty string.
        if (VPSystem.VPTypes.BaseTypes.VPIpAddress.TryParse(value, out result))
        {
          SubnetMask = result;
        }
      }
    }

    #region Properties



    #region IVPEthercatMasterElement Members

    public abstract string NameOfBussystem { get; set; }
    public abstract int NumberOfBussystem { get; set; }
    public abstract int S7SubnetIdHiWord { get; set; }
    public abstract int S7SubnetIdLoWord { get; set; }
    /// <summary>
    /// Derived classes hide these with their own properties of the same name. A call through the
    /// base type reads these separate values.
    /// </summary>
    public uint MaxInputAddressArea { get; set; }
    public uint MaxOutputAddressArea { get; set; }
    public abstract string RouterAddressAsString { get; set; }

    #endregion

    #endregion

    #endregion



    public abstract string GetSlaveDefaultName();

    public abstract void OnExit();


    #region IMasterElementNotification Members

    /// <summary>
    /// Holds subscribers to this master's string notifications.
    /// </summary>
    private System.Collections.Generic.List<System.IObserver<string>> _oberserver = new System.Collections.Generic.List<System.IObserver<string>>();
    /// <summary>
    /// Subscribe for Value update
    /// </summary>
    /// <param name="observer">see parm</param>
    /// <returns>ISystemObserverUnsubscriber</returns>
    public IDisposable Subscribe(System.IObserver<string> observer)
    {
      // The same observer is never added twice, but each call still returns its own unsubscriber.
      if (!this._oberserver.Contains(observer))
      {
        this._oberserver.Add(observer);
      }

      return new Pelnolia.VPSystem.VPTypes.Observer.VPSystemObserverUnsubscriber<string>(_oberserver, observer);
    }

    #endregion
  }
}
