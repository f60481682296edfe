/*
 * Backs an expert settings page for one slave: identity checks at start-up, state-change timeouts,
 * the process data access mode, watchdogs, the mailbox mode and its sizes, and identification.
 * Every bound property reads and writes the Settings object taken from the slave. In slave mode
 * (no device) each change is written at once through UpdateSettings. In master mode edits stay in
 * memory until Apply copies the ticked groups into every slave of the device. WriteToEeprom
 * connects to the last scanned device and stores the identification value on the matching slave.
 * Two nested view models edit the device's visible master properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EcCore;
using EcResources;
using EcViewModel.DialogService;
using EcViewModel.DialogsVM;
using EcViewModel.TreeVM;

// ReSharper disable once CheckNamespace
namespace EcViewModel.ItemVM
{
    /// <summary>
    /// The mode is fixed at construction, where a non-null device selects master mode. OnDispose
    /// clears the device and the slave again.
    /// </summary>
    public class CfgGeneralExpertViewModel : ViewModelBase
    {
        /// <summary>
        /// Multiplier shown when the setting is null, and the value stored when UseMultiplier is
        /// switched on.
        /// </summary>
        private const uint DefaultMultiplier = 2498;
        /// <summary>
        /// Divisor used in the PdiWatchdogMs and SmWatchdogMs conversion.
        /// </summary>
        private const double DblMhzMSecDivider = 25000.0;

        // don't use language translation here
        private readonly string[] _versionCheckTypes = { "==", ">=", "LW ==", "LW ==, HW >=", "HW ==", "HW ==, LW >=" };
        /// <summary>
        /// The VersionCheckType setter maps strings only through these constants, so an entry of
        /// _versionCheckTypes without a matching constant would be ignored when chosen.
        /// </summary>
        private const string EqStr = "==";
        private const string HwEqStr = "HW ==";
        private const string LwEqStr = "LW ==";
        private const string EqOrGStr = ">=";
        private const string LwEqHwEqOrGStr = "LW ==, HW >=";
        private const string HwEqLwEqOrGStr = "HW ==, LW >=";

        /// <summary>
        /// Used as the owner of message boxes, for the admin-mode check and for the active-view
        /// guard of the mailbox radio buttons. Only that guard tests it for null.
        /// </summary>
        private readonly MainDialogViewModel _mainDialogVm;
        /// <summary>
        /// Gives access to the device tree's groups and last scan, and to the connect and
        /// disconnect calls used by WriteToEeprom.
        /// </summary>
        private readonly DeviceViewModel _deviceVm;
        /// <summary>
        /// Non-null means master mode (see IsMasterMode). Set to null on dispose.
        /// </summary>
        private EcDevice _device;
        private EcSlave _slave;
        private MasterPropertiesViewModel _masterPropertiesVm;
        /// <summary>
        /// Group selectors for Apply: each one enables copying one block of settings to all slaves.
        /// The constructor presets them only in slave mode; in master mode they start false.
        /// </summary>
        private bool _changeStartupChecking;
        private bool _changeTimeouts;
        private bool _changeProcessData;
        private bool _changeWatchdog;
        private bool _changeMailbox;
        private bool _changeMailBoxSize;
        private bool _changeIdentification;
        /// <summary>
        /// These three choose how Apply sets identification on each slave. They live only in this
        /// view model and are never written to settings.
        /// </summary>
        private bool _useCurrentValues;
        private bool _useAddressForIdent;
        private bool _useIdentForAddress;
        /// <summary>
        /// When set, Apply turns identification on using the Use* choices. When clear, Apply turns
        /// it off on every slave, provided ChangeIdentification is ticked.
        /// </summary>
        private bool _activateIdentification;
        private RelayCommand _applyCommand;

        /// <summary>
        /// Created on first access. Enabled while at least one group flag is set, as CanApply
        /// reports.
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                if (_applyCommand == null)
                    _applyCommand = new RelayCommand(param => Apply(),
                                                     param => CanApply);
                return _applyCommand;
            }
        }

        private ICommand _writeToEepromCommand;

        /// <summary>
        /// No CanExecute predicate is given, so this command is always executable.
        /// </summary>
        public ICommand WriteToEepromCommand
        {
            get
            {
                return _writeToEepromCommand ??
                       (_writeToEepromCommand = new RelayCommand(param => WriteToEeprom()));
            }
        }

        /// <summary>
        /// The slave's settings container. It is reassigned on settings-tab and tree notifications
        /// so that bindings read the current object.
        /// </summary>
        private EcSlaveCfgSettings Settings { get; set; }

        private bool CanApply
        {
            get
            {
                return _changeStartupChecking || _changeTimeouts || _changeProcessData ||
                       _changeWatchdog || _changeMailbox || _changeMailBoxSize || _changeIdentification;
            }
        }

        /// <summary>
        /// Like the other Change* properties, this only toggles the flag; the settings themselves
        /// are copied when Apply runs.
        /// </summary>
        public bool ChangeStartupChecking
        {
            get { return _changeStartupChecking; }
            set
            {
                if (_changeStartupChecking != value)
                {
                    _changeStartupChecking = value;
                    OnPropertyChanged("ChangeStartupChecking");
                }
            }
        }

        public bool ChangeTimeouts
        {
            get { return _changeTimeouts; }
            set
            {
                if (_changeTimeouts != value)
                {
                    _changeTimeouts = value;
                    OnPropertyChanged("ChangeTimeouts");
                }
            }
        }

        public bool ChangeProcessData
        {
            get { return _changeProcessData; }
            set
            {
                if (_changeProcessData != value)
                {
                    _changeProcessData = value;
                    OnPropertyChanged("ChangeProcessData");
                }
            }
        }

        public bool ChangeIdentification
        {
            get { return _changeIdentification; }
            set
            {
                if (_changeIdentification != value)
                {
                    _changeIdentification = value;
                    OnPropertyChanged("ChangeIdentification");
                }
            }
        }

        public bool ChangeWatchdog
        {
            get { return _changeWatchdog; }
            set
            {
                if (_changeWatchdog != value)
                {
                    _changeWatchdog = value;
                    OnPropertyChanged("ChangeWatchdog");
                }
            }
        }

        public bool ChangeMailbox
        {
            get { return _changeMailbox; }
            set
            {
                if (_changeMailbox != value)
                {
                    _changeMailbox = value;
                    OnPropertyChanged("ChangeMailbox");
                }
            }
        }

        public bool ChangeMailBoxSize
        {
            get { return _changeMailBoxSize; }
            set
            {
                if (_changeMailBoxSize != value)
                {
                    _changeMailBoxSize = value;
                    OnPropertyChanged("ChangeMailBoxSize");
                }
            }
        }

        /// <summary>
        /// The settings properties below share one pattern: write into Settings.Settings, call
        /// UpdateSettings (which persists only in slave mode), then raise the notification.
        /// </summary>
        public bool UseLrdLwr
        {
            get { return Settings.Settings.UseLrdLwr; }
            set
            {
                if (Settings.Settings.UseLrdLwr != value)
                {
                    Settings.Settings.UseLrdLwr = value;
                    UpdateSettings();
                    OnPropertyChanged("UseLrdLwr");
                }
            }
        }

        public bool CheckVendorId
        {
            get { return Settings.Settings.CheckVendorId; }
            set
            {
                if (Settings.Settings.CheckVendorId != value)
                {
                    Settings.Settings.CheckVendorId = value;
                    UpdateSettings();
                    OnPropertyChanged("CheckVendorId");
                }
            }
        }

        public bool CheckProductCode
        {
            get { return Settings.Settings.CheckProductCode; }
            set
            {
                if (Settings.Settings.CheckProductCode != value)
                {
                    Settings.Settings.CheckProductCode = value;
                    UpdateSettings();
                    OnPropertyChanged("CheckProductCode");
                }
            }
        }

        public bool CheckSerialNo
        {
            get { return Settings.Settings.CheckSerialNo; }
            set
            {
                if (Settings.Settings.CheckSerialNo != value)
                {
                    Settings.Settings.CheckSerialNo = value;
                    UpdateSettings();
                    OnPropertyChanged("CheckSerialNo");
                }
            }
        }

        /// <summary>
        /// Reads as true for any check type other than ENone. Switching on always stores plain EEq
        /// and discards a finer choice such as HwEq. There is no equality check, so assigning true
        /// again also resets the type. VersionCheckType is notified as well because it shows the
        /// same field.
        /// </summary>
        public bool CheckRevNo
        {
            get {return Settings.Settings.CheckRevisionNo != EcSlaveCfgSettings.CheckType.ENone;}
            set
            {
                Settings.Settings.CheckRevisionNo = value ? EcSlaveCfgSettings.CheckType.EEq : EcSlaveCfgSettings.CheckType.ENone;
                UpdateSettings();
                OnPropertyChanged("CheckRevNo");
                OnPropertyChanged("VersionCheckType");
            }
        }

        public string VersionCheckType
        {
            get
            {
                // ENone and any type not listed fall to the default, so the combo box still shows
                // "==" while the revision check is off.
                switch (Settings.Settings.CheckRevisionNo)
                {
                    case EcSlaveCfgSettings.CheckType.EEq:
                        return EqStr;
                    case EcSlaveCfgSettings.CheckType.EHwEq:
                        return HwEqStr;
                    case EcSlaveCfgSettings.CheckType.ELwEq:
                        return LwEqStr;
                    case EcSlaveCfgSettings.CheckType.EEqOrG:
                        return EqOrGStr;
                    case EcSlaveCfgSettings.CheckType.ELwEqHwEqOrG:
                        return LwEqHwEqOrGStr;
                    case EcSlaveCfgSettings.CheckType.EHwEqLwEqOrG:
                        return HwEqLwEqOrGStr; 
                    default:
                        return EqStr;
                }
            }
            set
            {
                // Ignored while the revision check is off. A string matching no constant leaves
                // the type unchanged, so nothing is written.
                if (!CheckRevNo)
                    return;

                var type = Settings.Settings.CheckRevisionNo;
                switch (value)
                {
                    case EqStr:
                        type = EcSlaveCfgSettings.CheckType.EEq;
                        break;
                    case HwEqStr:
                        type = EcSlaveCfgSettings.CheckType.EHwEq;
                        break;
                    case LwEqStr:
                        type = EcSlaveCfgSettings.CheckType.ELwEq;
                        break;
                    case EqOrGStr:
                        type = EcSlaveCfgSettings.CheckType.EEqOrG;
                        break;
                    case LwEqHwEqOrGStr:
                        type = EcSlaveCfgSettings.CheckType.ELwEqHwEqOrG;
                        break;
                    case HwEqLwEqOrGStr:
                        type = EcSlaveCfgSettings.CheckType.EHwEqLwEqOrG;
                        break;
                }

                // Writes and notifies only when the type really changes.
                if (type != Settings.Settings.CheckRevisionNo)
                {
                    Settings.Settings.CheckRevisionNo = type;
                    UpdateSettings();
                    OnPropertyChanged("VersionCheckType");
                }
            }
        }

        public string[] VersionCheckTypes
        {
            get { return _versionCheckTypes; }
        }

        /// <summary>
        /// The three Use* properties notify each other so the bound controls refresh together.
        /// Setting one does not clear the others, and Apply acts on every one that is true.
        /// </summary>
        public bool UseCurrentValues
        {
            get { return _useCurrentValues; }
            set
            {
                if (_useCurrentValues != value)
                {
                    _useCurrentValues = value;
                    OnPropertyChanged("UseCurrentValues");
                    OnPropertyChanged("UseAddressForIdent");
                    OnPropertyChanged("UseIdentForAddress");
                }
            }
        }

        public bool UseAddressForIdent
        {
            get { return _useAddressForIdent; }
            set
            {
                if (_useAddressForIdent != value)
                {
                    _useAddressForIdent = value;
                    OnPropertyChanged("UseCurrentValues");
                    OnPropertyChanged("UseAddressForIdent");
                    OnPropertyChanged("UseIdentForAddress");
                }
            }
        }

        public bool UseIdentForAddress
        {
            get { return _useIdentForAddress; }
            set
            {
                if (_useIdentForAddress != value)
                {
                    _useIdentForAddress = value;
                    OnPropertyChanged("UseCurrentValues");
                    OnPropertyChanged("UseAddressForIdent");
                    OnPropertyChanged("UseIdentForAddress");
                }
            }
        }

        /// <summary>
        /// If identification is switched on while none of the three modes is chosen,
        /// UseCurrentValues is selected so Apply has a mode. Example: all three false, set this to
        /// true, and UseCurrentValues becomes true and raises its notifications.
        /// </summary>
        public bool ActivateIdentification
        {
            get { return _activateIdentification; }
            set
            {
                if (_activateIdentification != value)
                {
                    _activateIdentification = value;
                    if (_activateIdentification && !UseCurrentValues && !UseIdentForAddress && !UseAddressForIdent)
                        UseCurrentValues = true;
                    OnPropertyChanged("ActivateIdentification");
                }
            }
        }

        /// <summary>
        /// Null and "0" both mean no value. While inactive, such a value is shown as an empty
        /// string. While active with no value, the getter stores the slave's address as the value
        /// and persists it in slave mode, so reading this property can change settings. Example:
        /// address 1003 and value null returns "1003" and stores "1003".
        /// </summary>
        public object SlaveIdentificationValue
        {
            get
            {
                if (!IsIdentificationActive)
                    return Settings.Settings.IdentificationValue == null ||
                           Settings.Settings.IdentificationValue.ToString().Equals("0")
                               ? ""
                               : Settings.Settings.IdentificationValue.ToString();

                if (Settings.Settings.IdentificationValue == null ||
                    Settings.Settings.IdentificationValue.ToString().Equals("0"))
                {
                    Settings.Settings.IdentificationValue = _slave.Address.ToString();
                    UpdateSettings();
                    return _slave.Address.ToString();
                }
                return Settings.Settings.IdentificationValue.ToString();

            }
            set
            {
                // Assigning null or "0" also switches identification off. Any other value leaves
                // the active state as it is.
                Settings.Settings.IdentificationValue = value;
                if (value == null || value.ToString() == "0")
                    IsIdentificationActive = false;
                UpdateSettings();
                OnPropertyChanged("SlaveIdentificationValue");
            }
        }

        /// <summary>
        /// Turning identification off clears the value only if it equals the slave's address. This
        /// undoes the auto-fill done by the SlaveIdentificationValue getter, while a value typed by
        /// the user survives. SlaveIdentificationValue is notified because its displayed form
        /// depends on the active state.
        /// </summary>
        public bool IsIdentificationActive
        {
            get { return Settings.Settings.IdentificationActive; }
            set
            {
                if (Settings.Settings.IdentificationActive != value)
                {
                    Settings.Settings.IdentificationActive = value;
                    if (!value && Settings.Settings.IdentificationValue != null)
                        if (Settings.Settings.IdentificationValue.ToString().Equals(_slave.Address.ToString()))
                            Settings.Settings.IdentificationValue = null;
                    UpdateSettings();
                    OnPropertyChanged("IsIdentificationActive");
                    OnPropertyChanged("SlaveIdentificationValue");
                }
            }
        }

        /// <summary>
        /// The value is stored as a ushort, so inputs above 65535 wrap: 65554 is stored as 18. The
        /// equality check compares the input with the stored value, so such an input is written
        /// again on every assignment.
        /// </summary>
        public uint IdentificationAdo
        {
            get { return Settings.Settings.IdentificationAdo; }
            set
            {
                if (Settings.Settings.IdentificationAdo == value)
                    return;
                Settings.Settings.IdentificationAdo = (ushort) value;
                UpdateSettings();
                OnPropertyChanged("IdentificationAdo");
            }
        }
        
        /// <summary>
        /// The five timeout properties map one-to-one onto settings fields. Apply copies them
        /// together when ChangeTimeouts is set.
        /// </summary>
        public uint MailboxAccess
        {
            get { return Settings.Settings.MailboxAccessTimout; }
            set
            {
                if (Settings.Settings.MailboxAccessTimout != value)
                {
                    Settings.Settings.MailboxAccessTimout = value;
                    UpdateSettings();
                    OnPropertyChanged("MailboxAccess");
                }
            }
        }

        public uint I2P
        {
            get { return Settings.Settings.PreopTimeout; }
            set
            {
                if (Settings.Settings.PreopTimeout != value)
                {
                    Settings.Settings.PreopTimeout = value;
                    UpdateSettings();
                    OnPropertyChanged("I2P");
                }
            }
        }

        public uint P2SorS2O
        {
            get { return Settings.Settings.SafeopOpTimeout; }
            set
            {
                if (Settings.Settings.SafeopOpTimeout != value)
                {
                    Settings.Settings.SafeopOpTimeout = value;
                    UpdateSettings();
                    OnPropertyChanged("P2SorS2O");
                }
            }
        }

        public uint Back2PorI
        {
            get { return Settings.Settings.BackToInitTimeout; }
            set
            {
                if (Settings.Settings.BackToInitTimeout != value)
                {
                    Settings.Settings.BackToInitTimeout = value;
                    UpdateSettings();
                    OnPropertyChanged("Back2PorI");
                }
            }
        }

        public uint O2S
        {
            get { return Settings.Settings.BackToSafeopTimeout; }
            set
            {
                if (Settings.Settings.BackToSafeopTimeout != value)
                {
                    Settings.Settings.BackToSafeopTimeout = value;
                    UpdateSettings();
                    OnPropertyChanged("O2S");
                }
            }
        }
        
        /// <summary>
        /// Returns the stored multiplier, or DefaultMultiplier when none is stored, so the editor
        /// always shows a number. Assigning null clears the setting. Both millisecond texts are
        /// notified because they use this value.
        /// </summary>
        public uint? Multiplier
        {
            get { return Settings.Settings.WatchdogMultiplier ?? DefaultMultiplier; }
            set
            {
                if (Settings.Settings.WatchdogMultiplier != value)
                {
                    Settings.Settings.WatchdogMultiplier = value;
                    UpdateSettings();
                    OnPropertyChanged("Multiplier");
                    OnPropertyChanged("PdiWatchdogMs");
                    OnPropertyChanged("SmWatchdogMs");
                }
            }
        }

        /// <summary>
        /// Switching on always stores DefaultMultiplier and replaces any earlier custom value.
        /// There is no equality check, so a repeated true also resets it. Switching off stores
        /// null.
        /// </summary>
        public bool UseMultiplier
        {
            get { return Settings.Settings.WatchdogMultiplier != null;}
            set
            {
                Settings.Settings.WatchdogMultiplier = value ? (uint?)DefaultMultiplier : null;
                UpdateSettings();
                OnPropertyChanged("UseMultiplier");
            }
        }

        /// <summary>
        /// Shows 1000 when nothing is stored; UsePdiWatchdog decides whether a value is stored at
        /// all.
        /// </summary>
        public uint? PdiWatchdog
        {
            get { return Settings.Settings.PdiWatchdog ?? 1000; }
            set
            {
                if (Settings.Settings.PdiWatchdog != value)
                {
                    Settings.Settings.PdiWatchdog = value;
                    UpdateSettings();
                    OnPropertyChanged("PdiWatchdog");
                    OnPropertyChanged("PdiWatchdogMs");
                }
            }
        }

        /// <summary>
        /// On stores 1000 and off stores null, which makes PdiWatchdogMs an empty string.
        /// </summary>
        public bool UsePdiWatchdog
        {
            get { return Settings.Settings.PdiWatchdog != null;}
            set
            {
                Settings.Settings.PdiWatchdog = value ? 1000 : (uint?)null;
                UpdateSettings();
                OnPropertyChanged("UsePdiWatchdog");
            }
        }

        /// <summary>
        /// Same scheme as PdiWatchdog: shows 1000 when unset and refreshes SmWatchdogMs on change.
        /// </summary>
        public uint? SmWatchdog
        {
            get { return Settings.Settings.SmWatchdog ?? 1000; }
            set
            {
                if (Settings.Settings.SmWatchdog != value)
                {
                    Settings.Settings.SmWatchdog = value;
                    UpdateSettings();
                    OnPropertyChanged("SmWatchdog");
                    OnPropertyChanged("SmWatchdogMs");
                }
            }
        }

        /// <summary>
        /// On stores 1000 and off stores null, which makes SmWatchdogMs an empty string.
        /// </summary>
        public bool UseSmWatchdog
        {
            get { return Settings.Settings.SmWatchdog != null;}
            set
            {
                Settings.Settings.SmWatchdog = value ? 1000 : (uint?)null;
                UpdateSettings();
                OnPropertyChanged("UseSmWatchdog");
            }
        }
        
        /// <summary>
        /// Computes watchdog × (multiplier + 2) / 25000 and puts the result, with three decimals,
        /// into a localized template. Example: PdiWatchdog 1000 with no multiplier stored uses
        /// 2498, giving 1000 × 2500 / 25000 = 100, shown as "100.000". The cast to double comes
        /// before the multiplication, so the product cannot overflow uint.
        /// </summary>
        public string PdiWatchdogMs
        {
            get
            {
                if (Settings.Settings.PdiWatchdog == null)
                    return "";
                var multiplier = Multiplier ?? DefaultMultiplier;
                var val = (double)Settings.Settings.PdiWatchdog * (multiplier + 2) / DblMhzMSecDivider;
                return string.Format(LangMan[2134].Text, val.ToString("0.000"));
            }
        }

        /// <summary>
        /// Same formula as PdiWatchdogMs, applied to the SyncManager watchdog. Example: 500 with
        /// multiplier 2498 gives 500 × 2500 / 25000 = 50.000.
        /// </summary>
        public string SmWatchdogMs
        {
            get
            {
                if (Settings.Settings.SmWatchdog == null)
                    return "";
                var multiplier = Multiplier ?? DefaultMultiplier;
                var val = (double)Settings.Settings.SmWatchdog * (multiplier + 2) / DblMhzMSecDivider;
                return string.Format(LangMan[2134].Text, val.ToString("0.000"));
            }
        }

        /// <summary>
        /// Polling mode and state-change mode are two views of one bool. Each change notifies both,
        /// plus the poll period editor, which is enabled only in polling mode.
        /// </summary>
        public bool MailboxPollingMode
        {
            get { return Settings.Settings.MailboxPollingMode; }
            set
            {
                if (Settings.Settings.MailboxPollingMode != value)
                {
                    Settings.Settings.MailboxPollingMode = value;
                    UpdateSettings();
                    OnPropertyChanged("MailboxPollingMode");
                    OnPropertyChanged("MailboxStateChangeMode");
                    OnPropertyChanged("MailboxPollPeriodEditorEnabled");
                }
            }
        }


        public bool MailboxStateChangeMode
        {
            get { return !Settings.Settings.MailboxPollingMode; }
            set
            {
                // Radio buttons force frequent update of this setter even the value is not really changed
                // So must check other conditions
                if (_mainDialogVm != null && !_mainDialogVm.IsActiveView(this))
                    return;
                // Stores the inverse: choosing state-change mode (true) sets polling to false.
                if (Settings.Settings.MailboxPollingMode != !value)
                {
                    Settings.Settings.MailboxPollingMode = !value;
                    UpdateSettings();
                    OnPropertyChanged("MailboxStateChangeMode");
                    OnPropertyChanged("MailboxPollingMode");
                    OnPropertyChanged("MailboxPollPeriodEditorEnabled");
                }
            }
        }

        public bool MailboxPollPeriodEditorEnabled
        {
            get { return Settings.Settings.MailboxPollingMode; }
        }

        /// <summary>
        /// Apply copies this value together with the mode when ChangeMailbox is set.
        /// </summary>
        public uint MailboxPollPeriod
        {
            get { return Settings.Settings.MailboxPollingPeriod; }
            set
            {
                if (Settings.Settings.MailboxPollingPeriod != value)
                {
                    Settings.Settings.MailboxPollingPeriod = value;
                    UpdateSettings();
                    OnPropertyChanged("MailboxPollPeriod");
                }
            }
        }

        /// <summary>
        /// Slave mode starts the size at the sync manager's DefaultSize, or 0 if there is none.
        /// Master mode stores 0, which Apply later clamps per slave through SetMailBoxSizeBySlave.
        /// Switching off stores null.
        /// </summary>
        public bool UseInputMailBoxSize
        {
            get { return Settings.Settings.MailBoxInputSize != null; }
            set
            {
                if (!IsMasterMode)
                    Settings.Settings.MailBoxInputSize = value ? GetDefaultMailBoxSize(true) : (uint?) null;
                else
                    Settings.Settings.MailBoxInputSize = value ? 0 : (uint?)null;
                OnPropertyChanged("UseInputMailBoxSize");
            }
        }

        /// <summary>
        /// Without a stored size, the getter shows the sync manager default. The setter returns
        /// early on no change. Otherwise SetMailBoxSize clamps the value in slave mode, and fails
        /// when there is no matching sync manager; in that case nothing is written or notified.
        /// </summary>
        public uint InputMailBoxSize
        {
            get
            {
                return Settings.Settings.MailBoxInputSize == null
                    ? GetDefaultMailBoxSize(true)
                    : (uint) Settings.Settings.MailBoxInputSize;
            }
            set
            {
                if (Settings.Settings.MailBoxInputSize == value)
                    return;
                if (!SetMailBoxSize(true, value))
                    return;
                 
                UpdateSettings();
                OnPropertyChanged("InputMailBoxSize");
            }
        }

        public bool UseOutputMailBoxSize
        {
            get { return Settings.Settings.MailBoxOutputSize != null; }
            set
            {
                if (!IsMasterMode)
                    Settings.Settings.MailBoxOutputSize = value ? GetDefaultMailBoxSize(false) : (uint?)null;
                else
                    Settings.Settings.MailBoxOutputSize = value ? 0 : (uint?)null;

                OnPropertyChanged("UseOutputMailBoxSize");
            }
        }

        /// <summary>
        /// Mirrors InputMailBoxSize for the output direction, using the other sync manager type.
        /// </summary>
        public uint OutputMailBoxSize
        {
            get
            {
                return Settings.Settings.MailBoxOutputSize == null
                    ? GetDefaultMailBoxSize(false)
                    : (uint) Settings.Settings.MailBoxOutputSize;
            }
            set
            {
                if (Settings.Settings.MailBoxOutputSize == value)
                    return;
                if (!SetMailBoxSize(false, value))
                    return;

                UpdateSettings();
                OnPropertyChanged("OutputMailBoxSize");
            }
        }

        /// <summary>
        /// Always true in master mode, where Apply itself skips slaves without mailbox support. In
        /// slave mode the ENI slave must support the mailbox feature.
        /// </summary>
        public bool MailboxAvailable
        {
            get
            {
                if (_device != null)
                    return true;
                return _slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMailBox);
            }
        }

        /// <summary>
        /// Always true in master mode, where Apply forces polling on slaves without EMailBoxState.
        /// In slave mode it depends on that feature.
        /// </summary>
        public bool MailboxStateChangeAvailable
        {
            get
            {
                if (_device != null)
                    return true;
                return _slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMailBoxState);
            }
        }


        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once MemberCanBePrivate.Global
        // Is used in view
        public bool IsMasterMode
        {
            // View unloading needs to know actual state first
            get { return _device != null; }
        }


        /// <summary>
        /// Null while disposing and in slave mode. Otherwise it is built once from the device and
        /// reused.
        /// </summary>
        public MasterPropertiesViewModel MasterProperties
        {
            get
            {
                if(IsDisposing)
                    return null;
                if (_device == null)
                    return null;
                return _masterPropertiesVm ?? (_masterPropertiesVm = new MasterPropertiesViewModel(_device));
            }
        }


        /// <summary>
        /// Device-level setting. It reads 0 without a device, and the setter dereferences _device,
        /// so it is usable only in master mode. It is written to the device settings at once, not
        /// through Apply.
        /// </summary>
        public uint InitCmdsRetries
        {
            get { return _device == null ? 0 : _device.SettingsData.Settings.InitCmdsRetries; }
            set
            {
                if (_device.SettingsData.Settings.InitCmdsRetries == value)
                    return;
                _device.SettingsData.Settings.InitCmdsRetries = value;
                _device.SettingsData.Write(_device.SettingsData.Settings, false);
                OnPropertyChanged("InitCmdsRetries");
            }
        }

        /// <summary>
        /// A null setting reads as false. The setter writes straight to the slave's settings in
        /// either mode, bypassing UpdateSettings and Apply.
        /// </summary>
        public bool ActivatedAsPotentialRefClock
        {
            get { return _slave.SettingsData.Settings.ActivatedAsPotentialRefClock == true; }
            set
            {
                _slave.SettingsData.Settings.ActivatedAsPotentialRefClock = value;
                _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                OnPropertyChanged("ActivatedAsPotentialRefClock");
            }
        }


        /// <summary>
        /// A null setting reads as true; only an explicit false reports false.
        /// </summary>
        public bool PotentialRefClock
        {
            get { return _slave.SettingsData.Settings.PotentialRefClock != false; }
        }


        /// <summary>
        /// False when the slave's UniqueId is a member of any group that has an
        /// HcIdentificationValue. Groups without one are skipped, and with no groups at all the
        /// result is true.
        /// </summary>
        public bool NoHcGroup
        {
            get
            {
                foreach (var item in _deviceVm.Device.Device.GroupsData.Groups)
                {
                    if (item.HcIdentificationValue == null)
                        continue;
                    if (item.Members.Any(member => _slave.UniqueId == member))
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// True only when a last scan exists, the slave is in no such group, and IdentificationAdo
        /// equals 18.
        /// </summary>
        public bool AfterScan
        {
            get
            {
                if (_deviceVm.Device.Device.LastScan != null && NoHcGroup &&
                    Settings.Settings.IdentificationAdo == 18)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Settings always comes from the slave, even in master mode, where it is the source that
        /// Apply copies to every slave. Only slave mode presets the group flags. Process data
        /// depends on IsProcessDataChangeable and mailbox on ENI support. Mailbox size needs that
        /// support plus a sync manager whose size range allows a change.
        /// </summary>
        public CfgGeneralExpertViewModel(MainDialogViewModel mainDialogVm, EcDevice device, EcSlave slave, DeviceViewModel deviceVm)
        {
            _mainDialogVm = mainDialogVm;
            _device = device;
            _slave = slave;
            _deviceVm = deviceVm;
            Settings = _slave.SettingsData;
            if (_device == null)
            {
                _changeStartupChecking = true;
                _changeTimeouts = true;
                _changeProcessData = IsProcessDataChangeable();
                _changeWatchdog = true;
                _changeMailbox = slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMailBox);
                _changeMailBoxSize = false;
                if (slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMailBox))
                    _changeMailBoxSize = IsMailBoxSizeChangeable(true) || IsMailBoxSizeChangeable(false);
                _changeIdentification = true;
            }
        }

        /// <summary>
        /// Afterwards IsMasterMode reports false. Most other members read _slave without a null
        /// check; only MasterProperties and the nested IsVisible test IsDisposing.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            _device = null;
            _slave = null;
        }

        public override void OnGenericDeviceNotification(EcCore.NotificationCode code, object data, string msg)
        {
            // On these two codes the settings object is read again and the process data flag is
            // recomputed in slave mode. PropertyChanged is then raised with an empty name, which
            // WPF treats as every property having changed.
            if (code == NotificationCode.EOnSettingsTabChanged || code == NotificationCode.EOnUpdateTree)
            {
                Settings = _slave.SettingsData;
                if (_device == null)
                    _changeProcessData = IsProcessDataChangeable();
                OnPropertyChanged("");
            }
        }

        /// <summary>
        /// Acts only in master mode; in slave mode it returns at once because each edit was already
        /// written. For each slave it copies the ticked groups from Settings into that slave's
        /// settings and writes them with true. UpdateDependencies then runs once for the whole
        /// device.
        /// </summary>
        public void Apply()
        {
            if (_device == null)
                return;

            foreach (var slave in _device.Slaves)
            {
                var slaveSettings = slave.SettingsData;
                if (_changeStartupChecking)
                {
                    slaveSettings.Settings.CheckVendorId = Settings.Settings.CheckVendorId;
                    slaveSettings.Settings.CheckProductCode = Settings.Settings.CheckProductCode;
                    slaveSettings.Settings.CheckRevisionNo = Settings.Settings.CheckRevisionNo;
                    slaveSettings.Settings.CheckSerialNo = Settings.Settings.CheckSerialNo;
                }
                if (_changeTimeouts)
                {
                    slaveSettings.Settings.MailboxAccessTimout = Settings.Settings.MailboxAccessTimout;
                    slaveSettings.Settings.PreopTimeout = Settings.Settings.PreopTimeout;
                    slaveSettings.Settings.SafeopOpTimeout = Settings.Settings.SafeopOpTimeout;
                    slaveSettings.Settings.BackToInitTimeout = Settings.Settings.BackToInitTimeout;
                    slaveSettings.Settings.BackToSafeopTimeout = Settings.Settings.BackToSafeopTimeout;
                }
                // The process data mode is copied only to slaves that support changing it.
                if (_changeProcessData && slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EChangeProcessDataMode))
                {
                    slaveSettings.Settings.UseLrdLwr = Settings.Settings.UseLrdLwr;
                }
                // The three modes run in order and can combine. With all of them true, a slave
                // first gets its address as the value, then has its address set back from that
                // value. UseCurrentValues and UseIdentForAddress act only when the slave already
                // has a value other than null or "0". A slave without such a value keeps its
                // active state.
                if (_changeIdentification)
                {
                    if (_activateIdentification)
                    {
                        if (UseCurrentValues &&
                            slaveSettings.Settings.IdentificationValue != null &&
                            !slaveSettings.Settings.IdentificationValue.ToString().Equals("0"))
                            slaveSettings.Settings.IdentificationActive = true;
                        if (UseAddressForIdent)
                        {
                            slaveSettings.Settings.IdentificationValue = slave.Address;
                            slaveSettings.Settings.IdentificationActive = true;
                        }
                        if (UseIdentForAddress &&
                            slaveSettings.Settings.IdentificationValue != null &&
                            !slaveSettings.Settings.IdentificationValue.ToString().Equals("0"))
                        {
                            // Convert.ToUInt32 throws if the stored value is text that is not a
                            // number, e.g. "abc", or cannot be converted.
                            slave.Address = Convert.ToUInt32(slaveSettings.Settings.IdentificationValue);
                            slaveSettings.Settings.IdentificationActive = true;
                        }
                    }
                    else
                        slaveSettings.Settings.IdentificationActive = false;
                }
                if (_changeWatchdog)
                {
                    slaveSettings.Settings.WatchdogMultiplier = Settings.Settings.WatchdogMultiplier;
                    slaveSettings.Settings.PdiWatchdog = Settings.Settings.PdiWatchdog;
                    slaveSettings.Settings.SmWatchdog = Settings.Settings.SmWatchdog;
                }
                // Slaves without the EMailBoxState feature always get polling, whatever mode was
                // chosen. Example: with state-change mode chosen (polling false), such a slave
                // still ends up with polling true.
                if (_changeMailbox && slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMailBox))
                {
                    slaveSettings.Settings.MailboxPollingPeriod = Settings.Settings.MailboxPollingPeriod;
                    slaveSettings.Settings.MailboxPollingMode = !slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMailBoxState) ||
                                                                Settings.Settings.MailboxPollingMode;
                }
                // Only sizes that are set are copied, and each is clamped to this slave's own sync
                // manager range. A slave without the matching sync manager keeps its current size.
                if (_changeMailBoxSize && slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EMailBox))
                {
                    if (Settings.Settings.MailBoxInputSize != null)
                        SetMailBoxSizeBySlave(slave, slaveSettings, true, Settings.Settings.MailBoxInputSize.Value);
                    if (Settings.Settings.MailBoxOutputSize != null)
                        SetMailBoxSizeBySlave(slave, slaveSettings, false, Settings.Settings.MailBoxOutputSize.Value);
                }
                // Each slave is written, even when none of the ticked groups changed anything for
                // it.
                slave.SettingsData.Write(slaveSettings.Settings, true);
            }
            _device.UpdateDependencies(false);

            // Resets the group flags through their setters, so bound check boxes receive their
            // notifications and clear.
            ChangeStartupChecking = false;
            ChangeTimeouts = false;
            ChangeProcessData = false;
            ChangeWatchdog = false;
            ChangeMailbox = false;
            ChangeIdentification = false;
            ServiceLocator.Resolve<IDialogService>().ShowMessageBox(_mainDialogVm, LangMan[2170].Text, EcDefaultSettings.ProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Persists Settings only in slave mode, passing false as the second argument. In master
        /// mode, edits wait for Apply.
        /// </summary>
        private void UpdateSettings()
        {
            if (_device != null)
                return;

            _slave.SettingsData.Write(Settings.Settings, false);
        }

        /// <summary>
        /// Connects to the last scanned device through a separate app instance, finds the scanned
        /// slave with this slave's UniqueId and writes SlaveIdentificationValue to it, then
        /// disconnects. Each step runs inside a progress dialog. The flags set in the lambdas are
        /// read right after Show returns, so the code depends on Show finishing the action first.
        /// If connecting fails, nothing else happens and no message is shown.
        /// </summary>
        private void WriteToEeprom()
        {
            // New app instance with empty IO (line was already open)
            using (var appInstance = new EcAppInstance(null, null))
            {
                EcDevice lastScanDevice = null;
                var resultConnect = false;
                var result = false;
                ProgressDialogViewModelHelper.Show(_deviceVm.MainDialogVm, LangMan[1051].Text,
                    () => { resultConnect = _deviceVm.ConnectLastScanDevice(appInstance, out lastScanDevice); }, true);
                if (resultConnect)
                {
                    // Identify slave by identification (we will use last scan data)
                    foreach (var lastScanSlave in lastScanDevice.Slaves)
                    {
                        // Only the first matching slave is written. If none matches, result stays
                        // false and the failure message follows.
                        if (lastScanSlave.UniqueId != _slave.UniqueId)
                            continue;

                        // Write
                        ProgressDialogViewModelHelper.Show(_deviceVm.MainDialogVm, LangMan[1065].Text,
                            () =>
                            {
                                // If identification is active and has no value, reading
                                // SlaveIdentificationValue first stores the slave's address, so
                                // the address is what gets written.
                                result = lastScanDevice.WriteIdentificationValueToEeprom(lastScanSlave,
                                    SlaveIdentificationValue);
                            }, true);
                        break;
                    }

                    // The disconnect runs whether or not a matching slave was found or written.
                    ProgressDialogViewModelHelper.Show(_deviceVm.MainDialogVm, LangMan[1057].Text, () =>
                    {
                        _deviceVm.DisconnectLastScanDevice(lastScanDevice);
                    }, true);

                    // Feedback
                    if (result)
                    {
                        var option = MessageBoxImage.Asterisk;
                        var caption = LangMan[2019].Text;
                        ServiceLocator.Resolve<IDialogService>().ShowMessageBox(_deviceVm.MainDialogVm,
                            caption, EcDefaultSettings.ProductName, MessageBoxButton.OK, option);
                    }
                    else
                    {
                        var option = MessageBoxImage.Exclamation;
                        var caption = LangMan[3411].Text;
                        ServiceLocator.Resolve<IDialogService>().ShowMessageBox(_deviceVm.MainDialogVm,
                            caption, EcDefaultSettings.ProductName, MessageBoxButton.OK, option);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first sync manager of type EOutputs for the input size and of type EInputs for
        /// the output size, the same pairing as SetMailBoxSizeBySlave and IsMailBoxSizeChangeable.
        /// Returns its DefaultSize, or 0 when there is no such sync manager or no default.
        /// </summary>
        private uint GetDefaultMailBoxSize(bool forInput)
        {
            uint result = 0;
            var sm = _slave.PdosData.SyncManagers.FirstOrDefault(s =>  
                forInput ? s.Type == EcSlaveCfgPdo.ESyncManagerType.EOutputs : s.Type == EcSlaveCfgPdo.ESyncManagerType.EInputs);
            if (sm != null)
            {
                if(sm.DefaultSize != null)
                    result = (uint) sm.DefaultSize;
            }
            return result;
        }

        /// <summary>
        /// In slave mode the value is clamped and the call can fail through SetMailBoxSizeBySlave.
        /// In master mode the raw value is stored and the call always succeeds; clamping happens
        /// per slave in Apply.
        /// </summary>
        private bool SetMailBoxSize(bool forInput, uint value)
        {
            if (_device == null)
                return SetMailBoxSizeBySlave(_slave, Settings, forInput, value);
            if(forInput)
                Settings.Settings.MailBoxInputSize = value;
            else
                Settings.Settings.MailBoxOutputSize = value;
            return true;
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private static bool SetMailBoxSizeBySlave(EcSlave slave, EcSlaveCfgSettings settings, bool forInput, uint value)
        {
            // MaxSize is applied first and MinSize second, so the minimum wins when MinSize
            // exceeds MaxSize. Example with MinSize 64 and MaxSize 512: 1000 becomes 512, 10
            // becomes 64 and 200 stays. Returns false without writing when the slave has no
            // matching sync manager.
            var sm = slave.PdosData.SyncManagers.FirstOrDefault(s =>
                forInput ? s.Type == EcSlaveCfgPdo.ESyncManagerType.EOutputs : s.Type == EcSlaveCfgPdo.ESyncManagerType.EInputs);
            if (sm == null)
                return false;
            if (sm.MaxSize != null && sm.MaxSize < value)
                value = (uint) sm.MaxSize;
            if (sm.MinSize != null && sm.MinSize > value)
                value = (uint) sm.MinSize;
            if (forInput)
                settings.Settings.MailBoxInputSize = value;
            else
                settings.Settings.MailBoxOutputSize = value;
            return true;
        }

        /// <summary>
        /// A size is changeable when MinSize and MaxSize differ, with a missing bound counted as 0.
        /// Examples: min 128 and max 128 is fixed, min null and max 512 is changeable, both null is
        /// fixed. No matching sync manager means not changeable.
        /// </summary>
        private bool IsMailBoxSizeChangeable(bool forInput)
        {
            var sm = _slave.PdosData.SyncManagers.FirstOrDefault(s =>
                forInput ? s.Type == EcSlaveCfgPdo.ESyncManagerType.EOutputs : s.Type == EcSlaveCfgPdo.ESyncManagerType.EInputs);
            if (sm == null)
                return false;

            var minSize = (int) (sm.MinSize ?? 0);
            var maxSize = sm.MaxSize ?? 0;
           
            return minSize != maxSize;
        }

        /// <summary>
        /// Admin mode allows the change unconditionally. Otherwise the slave must support
        /// EChangeProcessDataMode and have at least one input and one output variable.
        /// </summary>
        private bool IsProcessDataChangeable()
        {
            if (_mainDialogVm.EnableAdminMode)
                return true;
            if (!_slave.IsSupportedByEniSlave(EcEniEngine.EcEniSlave.EFeature.EChangeProcessDataMode))
                return false;
            return _slave.VariablesData.Variables.Any(v => v.IsInput) &&
                   _slave.VariablesData.Variables.Any(v => !v.IsInput);
        }

        /// <summary>
        /// Holds one entry per visible EMI property of the device, collected once in the
        /// constructor and not rebuilt later.
        /// </summary>
        public class MasterPropertiesViewModel : ViewModelBase
        {
            private readonly IList<MasterPropertyViewModel> _properties = new List<MasterPropertyViewModel>();

            public MasterPropertiesViewModel(EcDevice device)
            {
                foreach (var item in device.Emi.ParamsGrp.Properties.Where(item => item.Value.Visible))
                    _properties.Add(new MasterPropertyViewModel(device, item.Value));
            }

            public IList<MasterPropertyViewModel> Properties
            {
                get { return _properties; }
            }

            /// <summary>
            /// False while disposing, or when the device has no visible properties.
            /// </summary>
            public bool IsVisible
            {
                get
                {
                    if (IsDisposing)
                        return false;
                    return _properties.Count > 0;
                }
            }
        }

        /// <summary>
        /// Edits one master property by name. Its value lives in the device settings'
        /// MasterProperties list and is looked up by matching Name on every read and write.
        /// </summary>
        public class MasterPropertyViewModel : ViewModelBase
        {
            private readonly EcDevice _device;
            private readonly EcEmiProperty _property;

            public string Description
            {
                get { return _property.Description; }
            }

            /// <summary>
            /// Ignores unchanged input. For EUint32 properties it also ignores text that does not
            /// parse as uint, e.g. "-1" or "abc". Accepted text is stored as given.
            /// </summary>
            public string Value
            {
                get { return GetPropertValue(); }
                set
                {
                    if (GetPropertValue().Equals(value))
                        return;
                    uint dummy;
                    if (_property.DataType == EcEmiProperty.EDataType.EUint32 && !uint.TryParse(value, out dummy))
                        return;
                    SetPropertyValue(value);
                    OnPropertyChanged("Value");
                }
            }

            public bool IsBoolean
            {
                get { return _property != null && _property.DataType == EcEmiProperty.EDataType.EBoolean; }
            }

            /// <summary>
            /// Applies to Boolean properties only. It reads true when the stored text parses as
            /// true, which bool.TryParse does regardless of case. The setter stores "True" or
            /// "False".
            /// </summary>
            public bool IsChecked
            {
                get
                {
                    if (!IsBoolean)
                        return false;
                    bool result;
                    return bool.TryParse(Value, out result) && result;
                }
                set
                {
                    if(!IsBoolean)
                        return;
                    Value = value.ToString();
                    OnPropertyChanged("IsChecked");
                }
            }

            public MasterPropertyViewModel(EcDevice device, EcEmiProperty property)
            {
                _device = device;
                _property = property;
            }

            /// <summary>
            /// Returns the value of the first entry whose Name matches, or an empty string when
            /// none does.
            /// </summary>
            private string GetPropertValue()
            {
                // ReSharper disable once PossibleInvalidCastExceptionInForeachLoop
                foreach (var item in _device.SettingsData.Settings.MasterProperties)
                {
                    if (item.Name.Equals(_property.Name))
                        return item.Value;
                }
                return "";
            }

            /// <summary>
            /// Updates the first matching entry and writes the device settings immediately. With no
            /// matching entry nothing is stored, although Value still raises its notification.
            /// </summary>
            private void SetPropertyValue(string value)
            {
                // ReSharper disable once PossibleInvalidCastExceptionInForeachLoop
                foreach (var item in _device.SettingsData.Settings.MasterProperties)
                {
                    if (item.Name.Equals(_property.Name))
                    {
                        item.Value = value;
                        _device.SettingsData.Write(_device.SettingsData.Settings, false);
                        return;
                    }
                }
            }
        }
    }
}
