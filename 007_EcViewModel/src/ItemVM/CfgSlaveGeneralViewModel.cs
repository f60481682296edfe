using System;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Globalization;
using EcCore;
using EcResources.Language;
using EcViewModel.TreeVM;

namespace EcViewModel.ItemVM
{
    /// <summary>
    /// View model for <see cref="CfgSlaveGeneralView"/>
    /// </summary>
    public class CfgSlaveGeneralViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Constructs a new CfgSlaveGeneralViewModel.
        /// </summary>
        public CfgSlaveGeneralViewModel(DeviceViewModel deviceVm, EcSlave slave)
        {
            _deviceVm = deviceVm;
            _slave = slave;

            _isRefreshPending = true; // refresh view when notifications are received
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the slave
        /// </summary>
        public EcSlave Slave
        {
            get { return _slave; }
        }

        /// <summary>
        /// Gets or sets the phys. address of the slave as a string.
        /// It is a workaround for the missing CoerceValueCallback in NuDatabinding.
        /// </summary>
        public string PhysAddrAsStr
        {
            get
            {
                // The address is hidden for invisible slaves and when there is no slave. The empty
                // string here matches the uint.MaxValue that PhysAddr returns in the same case.
                if (!PhysAddrEnabled)
                {
                    return "";
                }
                else
                {
                    return PhysAddr.ToString();
                }
            }
            set
            {
                // set uint address
                PhysAddr = uint.Parse(value);
            }
        }

        /// <summary>
        /// Gets or sets the phys. address of the slave
        /// </summary>
        public uint PhysAddr
        {
            // uint.MaxValue stands for "no address" when the slave is null or invisible.
            // Slave.Address is only read when PhysAddrEnabled is true, so a null slave is never
            // dereferenced here.
            get { return (PhysAddrEnabled ? Slave.Address : uint.MaxValue); }
            set
            {
                // Change notification is raised only when the value really changes. Only
                // "PhysAddr" is raised, not "PhysAddrAsStr".
                if (Slave != null && Slave.Address != value)
                {
                    Slave.Address = value;
                    OnPropertyChanged("PhysAddr");
                }
            }
        }

        /// <summary>
        /// Gets if the PhysicalAddress is enabled or not.
        /// </summary>
        public bool PhysAddrEnabled
        {
            get
            {
                if (Slave == null || Slave.SettingsData.Settings.Invisible)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Gets the slaves name
        /// </summary>
        public string SlaveName
        {
            get
            {
                if (Slave != null)
                {
                    return Slave.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // normal character encoding
                if (Slave != null && Slave.Name != value)
                {
                    // A name is accepted only if it survives one of two round trips. Encoding to
                    // ISO-8859-1 turns characters outside Latin-1 into '?', so the second check
                    // fails for them. For example, "Motor ü" passes and "Motor €" does not.
                    var euro_encoding = Encoding.GetEncoding("iso-8859-1");
                    byte[] euroBytes = euro_encoding.GetBytes(value);

                    // Each char is cut to its low byte and decoded as UTF-8. Any byte of 0x80 or
                    // above on its own is invalid UTF-8 and decodes to a replacement char, so this
                    // check only matches plain ASCII names.
                    var realBytes = value.ToCharArray().Select(x => (byte)x).ToArray();
                    var new_str = Encoding.UTF8.GetString(realBytes, 0, realBytes.Length);
                    var real_encoding = euro_encoding.GetString(euroBytes);

                    // A rejected name is dropped without notice: Slave.Name is left as it was and
                    // no change is raised, so the bound field keeps the typed text.
                    if (new_str == value || real_encoding == value)
                    {
                        Slave.Name = value;

                        OnPropertyChanged("SlaveName");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the slaves description
        /// </summary>
        public string SlaveDescription
        {
            get
            {
                if (Slave != null)
                    return Slave.Description;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the slaves vendor
        /// </summary>
        public string SlaveVendor
        {
            get
            {
                if (Slave == null)
                    return string.Empty;

                if (!string.IsNullOrEmpty(Slave.VendorName))
                    return string.Format("{0} (0x{1:X8})", Slave.VendorName, Slave.VendorId);
                else
                    return string.Format("(0x{0:X8})", Slave.VendorId);
            }
        }

        /// <summary>
        /// Gets the slaves product code
        /// </summary>
        public string SlaveProductCode
        {
            get
            {
                if (Slave != null)
                    return string.Format("0x{0:X8} ({0})", Slave.ProductCode);
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the slaves revision number
        /// </summary>
        public string SlaveRevisionNo
        {
            get
            {
                if (Slave != null)
                    return string.Format("0x{0:X8} ({0})", Slave.RevisionNo);
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the slaves ESI file name
        /// </summary>
        public string SlaveEsi
        {
            get
            {
                if (Slave != null)
                    return Slave.EsiFileName;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the slave identificaiton value
        /// </summary>
        public string SlaveIdentificationValue
        {
            get
            {
                // Slave must not be null on this path. IsIdentificationActive reads its settings
                // before the null check below is reached.
                if (IsIdentificationActive)
                {
                    uint u;
                    // A stored value containing "x" is read as hex with a two-character "0x"
                    // prefix, which Substring(2) strips. For example, "0x1234" gives 4660 and is
                    // shown as "0x00001234 (4660)". If the rest is not valid hex, an empty string
                    // is shown.
                    if (Slave.SettingsData.Settings.IdentificationValue.ToString().Contains("x"))
                    {
                        string s = Slave.SettingsData.Settings.IdentificationValue.ToString().Substring(2);     //"0x1234"
                        if (!uint.TryParse(s, NumberStyles.HexNumber, null, out u))
                            return "";
                    }
                    else
                        u = Convert.ToUInt32(Slave.SettingsData.Settings.IdentificationValue);

                    if (Slave != null)
                        return string.Format("0x{0:X8} ({0})", u);
                    else
                        return string.Empty;
                }
                else
                    return LangMan[(int)LangCfgSlaveGeneral.IdValueNotActive].Text;
            }
        }

        /// <summary>
        /// Gets if the identification is active or not
        /// </summary>
        public bool IsIdentificationActive
        {
            // No null check here, so Slave must be set whenever identification state is queried.
            get { return Slave.SettingsData.Settings.IdentificationActive; }
        }

        /// <summary>
        /// Gets the identification status
        /// </summary>
        public BitmapImage IdentificationStatus
        {
            get
            {
                if (IsIdentificationActive)
                {
                    return ViewModelSettings.DiagDeviceOpIcon;
                }
                else
                {
                    return ViewModelSettings.StatusIconConfig;
                }
            }
        }

        /// <summary>
        /// Gets the port status for port A
        /// </summary>
        public BitmapImage PortStatusA
        {
            get { return GetPortStatus(EcCore.EcSlave.SlavePort.PortName.EPortA); }
        }

        /// <summary>
        /// Gets the port status for port B
        /// </summary>
        public BitmapImage PortStatusB
        {
            get { return GetPortStatus(EcCore.EcSlave.SlavePort.PortName.EPortB); }
        }

        /// <summary>
        /// Gets the port status for port C
        /// </summary>
        public BitmapImage PortStatusC
        {
            get { return GetPortStatus(EcCore.EcSlave.SlavePort.PortName.EPortC); }
        }

        /// <summary>
        /// Gets the port status for port D
        /// </summary>
        public BitmapImage PortStatusD
        {
            get { return GetPortStatus(EcCore.EcSlave.SlavePort.PortName.EPortD); }
        }

        /// <summary>
        /// Gets the port name for port A
        /// </summary>
        public string PortNameA
        {
            get { return "A " + GetPortLabel(EcCore.EcSlave.SlavePort.PortName.EPortA); }
        }

        /// <summary>
        /// Gets the port name for port B
        /// </summary>
        public string PortNameB
        {
            get { return "B " + GetPortLabel(EcCore.EcSlave.SlavePort.PortName.EPortB); }
        }

        /// <summary>
        /// Gets the port name for port C
        /// </summary>
        public string PortNameC
        {
            get { return "C " + GetPortLabel(EcCore.EcSlave.SlavePort.PortName.EPortC); }
        }

        /// <summary>
        /// Gets the port name for port D
        /// </summary>
        public string PortNameD
        {
            get { return "D " + GetPortLabel(EcCore.EcSlave.SlavePort.PortName.EPortD); }
        }

        /// <summary>
        /// Gets the connection info for port A.
        /// </summary>
        public string PortConnectionA
        {
            get { return GetPortConnection(EcCore.EcSlave.SlavePort.PortName.EPortA); }
        }

        /// <summary>
        /// Gets the connection info for port B
        /// </summary>
        public string PortConnectionB
        {
            get { return GetPortConnection(EcCore.EcSlave.SlavePort.PortName.EPortB); }
        }

        /// <summary>
        /// Gets the connection info for port C
        /// </summary>
        public string PortConnectionC
        {
            get { return GetPortConnection(EcCore.EcSlave.SlavePort.PortName.EPortC); }
        }

        /// <summary>
        /// Gets the connection info for port D
        /// </summary>
        public string PortConnectionD
        {
            get { return GetPortConnection(EcCore.EcSlave.SlavePort.PortName.EPortD); }
        }

        /// <summary>
        /// Gets if port A is present or not
        /// </summary>
        public bool PortPresenceA
        {
            get { return GetPortPhysics(EcCore.EcSlave.SlavePort.PortName.EPortA) != EcSlave.SlavePort.PortType.EUnused; }
        }

        /// <summary>
        /// Gets if port B is present or not
        /// </summary>
        public bool PortPresenceB
        {
            get { return GetPortPhysics(EcCore.EcSlave.SlavePort.PortName.EPortB) != EcSlave.SlavePort.PortType.EUnused; }
        }

        /// <summary>
        /// Gets if port C is present or not
        /// </summary>
        public bool PortPresenceC
        {
            get { return GetPortPhysics(EcCore.EcSlave.SlavePort.PortName.EPortC) != EcSlave.SlavePort.PortType.EUnused; }
        }

        /// <summary>
        /// Gets if port D is present or not
        /// </summary>
        public bool PortPresenceD
        {
            get { return GetPortPhysics(EcCore.EcSlave.SlavePort.PortName.EPortD) != EcSlave.SlavePort.PortType.EUnused; }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets called when the item gets activated (visible)
        /// </summary>
        public override void OnActivation()
        {
            // The refresh is done lazily: notifications received while the page is hidden only set
            // the flag, and the next activation performs one Update. The constructor sets the flag
            // so that the first activation always refreshes.
            if (_isRefreshPending)
            {
                _isRefreshPending = false;
                Update();
            }
        }

        /// <summary>
        /// Gets called on generic device notification
        /// </summary>
        /// <param name="code">notification code</param>
        /// <param name="data">optional data</param>
        /// <param name="msg">optional message (eg. for logging purposes)</param>
        public override void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
            // not initialized yet?
            if (_deviceVm.MainDialogVm == null)
                return;

            // update view
            if (code == NotificationCode.EOnGeneralTabChanged || code == NotificationCode.EBusScanFinished)
            {
                // Updating only the visible page avoids raising property changes for hidden views.
                // Hidden views are caught up in OnActivation.
                if (_deviceVm.MainDialogVm.IsActiveView(this))
                {
                    Update();
                }
                else
                {
                    // refresh pending
                    _isRefreshPending = true;
                }
            }
        }

        /// <summary>
        /// Updates the whole view
        /// </summary>
        void Update()
        {
            // Only the port data, revision and description are re-raised. The name, vendor,
            // product code, address and identification value are not refreshed by notifications.
            UpdateSlaveConnections();

            OnPropertyChanged("SlaveRevisionNo");
            OnPropertyChanged("SlaveDescription");
        }

        /// <summary>
        /// Updates slave connections when a slave was replaced
        /// </summary>
        void UpdateSlaveConnections()
        {
            const int PORT_COUNT = 4;

            // These suffixes must match the property names PortStatusA..D, PortNameA..D,
            // PortPresenceA..D and PortConnectionA..D exactly, or the view will not refresh them.
            var portNames = new string[] { "A", "B", "C", "D" };
            for (int i = 0; i < PORT_COUNT; i++)
            {
                OnPropertyChanged("PortStatus" + portNames[i]);
                OnPropertyChanged("PortName" + portNames[i]);
                OnPropertyChanged("PortPresence" + portNames[i]);
                OnPropertyChanged("PortConnection" + portNames[i]);
            }
        }

        /// <summary>
        /// Gets the connection info of the given port
        /// </summary>
        /// <param name="name">port name</param>
        /// <returns>port connection info</returns>
        string GetPortConnection(EcSlave.SlavePort.PortName name)
        {
            // The order of checks sets the text shown. A connected root slave shows the device
            // name. Another connected slave shows its name plus its port facing this slave. An
            // open port shows detached, then disabled, then open configuration. A port not in
            // Slave.Ports also falls through to open configuration.
            foreach (EcSlave.SlavePort prt in Slave.Ports)
            {
                if(prt.Name == name)
                {
                    var conSlave = Slave.GetConnectedSlave(prt.Name);
                    if (conSlave != null)
                    {
                        if(conSlave.IsRootSlave)
                        {
                            return _deviceVm.Device.Device.Name;
                        }
                        else
                        {
                            // find "other" port of the connected device
                            // this is the connected slave's port which has a connection to this slave
                            var prt2 = conSlave.Ports.FirstOrDefault(p => p.IsOutput && conSlave.GetConnectedSlave(p.Name) == this.Slave);
                            if (prt2 == null)
                            {
                                return conSlave.DisplayName;
                            }

                            // "DeviceName" + "other port"
                            var prt2Name = GetPortName(LangMan, conSlave, prt2);
                            var prt2Label = GetPortLabelOfSlave(conSlave, prt2.Name);
                            if(!string.IsNullOrEmpty(prt2Label))
                            {
                                // The result looks like "Name / <port name> [label]". The label
                                // part is left out when the neighbour port has no label of its
                                // own.
                                return string.Format("{0} / {1} {2}",
                                    conSlave.DisplayName, prt2Name, prt2Label);
                            }
                            else
                            {
                                return string.Format("{0} / {1}",
                                    conSlave.DisplayName, prt2Name);
                            }
                        }
                    }
                    else
                    {
                        // port open configuration (no disabled port!)
                        if (name == EcSlave.SlavePort.PortName.EPortA
                            && Slave.Device.GroupsData.IsHeadOfDetachedHcGroup(Slave))
                        {
                            return LangMan[(int)LangCgfDevDialog.PortDetached].Text;
                        }
                        else if (name == EcSlave.SlavePort.PortName.EPortA
                            && Slave.IsDisabled)
                        {
                            return LangMan[(int)LangCgfDevDialog.PortDisabled].Text;
                        }
                        // no connection yet - only have physical connection
                        else if (prt.Type == EcSlave.SlavePort.PortType.EEthernet
                            || prt.Type == EcSlave.SlavePort.PortType.EEbus
                            || prt.Type == EcSlave.SlavePort.PortType.EHotConnect)
                        {
                            return LangMan[(int)LangCgfDevDialog.PortOpenConfiguration].Text;
                        }
                    }
                }
            }
            return LangMan[(int)LangCgfDevDialog.PortOpenConfiguration].Text;
        }

        /// <summary>
        /// Gets port name of the given slave and port (label "A", "B", "C", "D", "EoE")
        /// </summary>
        /// <param name="langMan">language mgr.</param>
        /// <param name="slave">slave</param>
        /// <param name="port">the port</param>
        /// <returns>port name of the given slave and port (label "A", "B", "C", "D", "EoE")</returns>
        public static string GetPortName(EcLanguageManager langMan, EcSlave slave, EcSlave.SlavePort port)
        {
            // "Unknown" is returned for any port name other than A to D or the EoE port.
            string sPortName = "Unknown";
            // set port name
            if (EcSlave.SlavePort.PortName.EPortA == port.Name)
            {
                sPortName = langMan[(int)LangCgfDevDialog.PortNameA].Text;
            }
            else if (EcSlave.SlavePort.PortName.EPortB == port.Name)
            {
                sPortName = langMan[(int)LangCgfDevDialog.PortNameB].Text;
            }
            else if (EcSlave.SlavePort.PortName.EPortC == port.Name)
            {
                sPortName = langMan[(int)LangCgfDevDialog.PortNameC].Text;
            }
            else if (EcSlave.SlavePort.PortName.EPortD == port.Name)
            {
                sPortName = langMan[(int)LangCgfDevDialog.PortNameD].Text;
            }
            // EoE
            else if ((EcSlave.SlavePort.PortName)EcSlave.SlavePort.PORT_NAME_EOE == port.Name)
            {
                sPortName = langMan[(int)LangCgfDevDialog.PortNameE].Text;
            }
            return sPortName;
        }

        /// <summary>
        /// Gets the port physics name of the given slave and port (physics name "EBUS", "MII", "FO" ...)
        /// </summary>
        /// <param name="langMan">language mgr.</param>
        /// <param name="slave">slave</param>
        /// <param name="port">the port</param>
        /// <returns>port physics name of the given slave and port (physics name "EBUS", "MII", "FO" ...)</returns>
        public static string GetPortPhysicsName(EcLanguageManager langMan, EcSlave slave, EcSlave.SlavePort port)
        {
            // "Unknown" is returned for any port type other than EBUS, MII, FO and FastEBUS,
            // including NoPort.
            string sPortPhys = "Unknown";
            // set port name for physics
            if (EcSlave.SlavePort.PortType.EEbus == port.Type)
            {
                sPortPhys = langMan[(int)LangCgfDevDialog.PortEbus].Text;
            }
            else if (EcSlave.SlavePort.PortType.EEthernet == port.Type)
            {
                sPortPhys = langMan[(int)LangCgfDevDialog.PortMii].Text;
            }
            else if (EcSlave.SlavePort.PortType.EEthernet == port.Type)
            {
                sPortPhys = langMan[(int)LangCgfDevDialog.PortFo].Text;
            }
            else if (EcSlave.SlavePort.PortType.EHotConnect == port.Type)
            {
                sPortPhys = langMan[(int)LangCgfDevDialog.PortFastEbus].Text;
            }
            return sPortPhys;
        }

        /// <summary>
        /// Gets the port label for the port of the given slave
        /// </summary>
        /// <param name="name">port name</param>
        /// <returns>port label</returns>
        string GetPortLabel(EcSlave.SlavePort.PortName name)
        {
            return GetPortLabelOfSlave(Slave, name);
        }

        /// <summary>
        /// Gets the port label for the port of the given slave
        /// </summary>
        /// <param name="slave">slave</param>
        /// <param name="name">port name</param>
        /// <returns>port label</returns>
        public static string GetPortLabelOfSlave(EcSlave slave, EcSlave.SlavePort.PortName name)
        {
            // find port
            string res = string.Empty;
            // Names other than A to D leave the result empty. The label is looked up on
            // slave.EniSlave, so that must be set.
            switch (name)
            {
                case EcSlave.SlavePort.PortName.EPortA:
                    {
                        var port = slave.EniSlave.Ports.FirstOrDefault(p => p.Name == EcEniEngine.EcEniSlave.SlavePort.PortName.EPortA);
                        if(port != null)
                        {
                            res = EcEniEngine.EcEniSlave.SlavePort.GetPortEsiLabel(slave.EniSlave, port);
                            // A label that only repeats the port letter, or is empty, is dropped,
                            // so "A" plus an empty label shows just "A ". Any other label is
                            // wrapped in brackets.
                            if(!string.IsNullOrEmpty(res) && res != "A")
                            {
                                res = "[" + res + "]";
                            }
                            else
                            {
                                res = string.Empty;
                            }
                        }
                        break;
                    }
                case EcSlave.SlavePort.PortName.EPortB:
                    {
                        var port = slave.EniSlave.Ports.FirstOrDefault(p => p.Name == EcEniEngine.EcEniSlave.SlavePort.PortName.EPortB);
                        if(port != null)
                        {
                            res = EcEniEngine.EcEniSlave.SlavePort.GetPortEsiLabel(slave.EniSlave, port);
                            if(!string.IsNullOrEmpty(res) && res != "B")
                            {
                                res = "[" + res + "]";
                            }
                            else
                            {
                                res = string.Empty;
                            }
                        }
                        break;
                    }
                case EcSlave.SlavePort.PortName.EPortC:
                    {
                        var port = slave.EniSlave.Ports.FirstOrDefault(p => p.Name == EcEniEngine.EcEniSlave.SlavePort.PortName.EPortC);
                        if(port != null)
                        {
                            res = EcEniEngine.EcEniSlave.SlavePort.GetPortEsiLabel(slave.EniSlave, port);
                            if(!string.IsNullOrEmpty(res) && res != "C")
                            {
                                res = "[" + res + "]";
                            }
                            else
                            {
                                res = string.Empty;
                            }
                        }
                        break;
                    }
                case EcSlave.SlavePort.PortName.EPortD:
                    {
                        var port = slave.EniSlave.Ports.FirstOrDefault(p => p.Name == EcEniEngine.EcEniSlave.SlavePort.PortName.EPortD);
                        if(port != null)
                        {
                            res = EcEniEngine.EcEniSlave.SlavePort.GetPortEsiLabel(slave.EniSlave, port);
                            if(!string.IsNullOrEmpty(res) && res != "D")
                            {
                                res = "[" + res + "]";
                            }
                            else
                            {
                                res = string.Empty;
                            }
                        }
                        break;
                    }
            }
            // it looks better for a short '...' than to see the "]" in the UI
            if (res.Length > 20)
            {
                res = res.Substring(0, 19);
                res = res + "...]";
            }

            return res;
        }

        /// <summary>
        /// Gets the port of the given slave physics
        /// </summary>
        /// <param name="name">port name</param>
        /// <returns>port physics</returns>
        EcSlave.SlavePort.PortType GetPortPhysics(EcSlave.SlavePort.PortName name)
        {
            // Ports missing from Slave.Ports are reported as NoPort, which hides them through the
            // PortPresence properties.
            var port = Slave.Ports.FirstOrDefault(p => p.Name == name);
            if (port == null)
                return EcSlave.SlavePort.PortType.EUnused;
            else
                return port.Type;
        }

        /// <summary>
        /// Gets the port status of the given slave
        /// </summary>
        /// <param name="name">port name</param>
        /// <returns>port status</returns>
        BitmapImage GetPortStatus(EcSlave.SlavePort.PortName name)
        {
            // Port A always shows the operational icon, whether it is connected or not.
            if (name == EcSlave.SlavePort.PortName.EPortA)
            {
                return ViewModelSettings.DiagDeviceOpIcon;
            }
            else
            {
                foreach (EcSlave.SlavePort prt in Slave.Ports)
                {
                    if (prt.Name == name)
                    {
                        // A connected port shows operational. An open MII, EBUS or FastEBUS port
                        // shows pre-op. Any other case, including a missing port, shows the config
                        // icon.
                        if (Slave.GetConnectedSlave(prt.Name) != null)
                        {
                            return ViewModelSettings.DiagDeviceOpIcon;
                        }
                        // no connection yet - only have physical connection
                        else if (prt.Type == EcSlave.SlavePort.PortType.EEthernet
                        || prt.Type == EcSlave.SlavePort.PortType.EEbus
                        || prt.Type == EcSlave.SlavePort.PortType.EHotConnect)
                        {
                            return ViewModelSettings.DiagDevicePreOpIcon;
                        }
                    }
                }
            }

            return ViewModelSettings.StatusIconConfig;
        }
        #endregion Methods

        #region Fields
        readonly DeviceViewModel _deviceVm;
        readonly EcSlave _slave;
        bool _isRefreshPending;
        #endregion Fields
    }
}
