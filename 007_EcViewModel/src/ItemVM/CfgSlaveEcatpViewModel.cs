/*
 * Exposes the EtherCATp power settings of one slave for editing: device role, wire gauge and
 * length, load types and loads, minimum voltages, and the up link (Us) and down link (Up)
 * voltages, each with a status color. Every setter changes the slave's settings object and passes
 * it to SettingsData.Write. It then raises notifications for the property itself and for the
 * voltages and colors that depend on it, so the view re-reads them. Displayed actual voltages come
 * from the slave returned by GetPiSlave, not from the edited settings.
 */
using EcCore;
using EcResources;
using Logger = EcResources.Logger;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace EcViewModel.ItemVM
{
    public class CfgSlaveEcatpViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor; every property reads and writes through its settings.
        /// </summary>
        private readonly EcSlave _slave;
        /// <summary>
        /// PSE settings
        /// </summary>
        public bool IsPowerSupply
        {
            get
            {
                return _slave.SettingsData.Settings.PowerSupplyUs;
            }
        }

        /// <summary>
        /// Slaves supplied by this power supply
        /// </summary>
        public List<EcEniEngine.EcEniSlave> SuppliedSlaves
        {
            get
            {
                // Computed on each read. Null, not an empty list, when the slave is not a power
                // supply on the up link.
                if (IsPowerSupply)
                {
                    return _slave.GetAllSuppliedSlaves(_slave.EniSlave);
                }
                return null;
            }
        }

        /// <summary>
        /// All EtherCATp load types.
        /// </summary>
        private readonly List<string> _loadTypes;
        /// <summary>
        /// Fixed texts; the load type getters and setters compare against exactly these strings.
        /// </summary>
        public List<string> LoadTypes
        {
            get { return _loadTypes; }
        }

        /// <summary>
        /// Up Link: Actual voltage at slave
        /// </summary>
        public double ActualVoltageUs
        {
            get
            {
                // Reads the voltage from the slave returned by GetPiSlave, giving 0.0 when there
                // is none.
                var slave = _slave.GetPiSlave();

                if (slave == null)
                {
                    return 0.0;
                }
                
                return slave.SettingsData.Settings.ActualVoltageUs;
            }
            set
            {
                // The setter stores the value as UserVoltageUs in this slave's settings, while the
                // getter reads ActualVoltageUs of the slave from GetPiSlave. An equal value causes
                // no write and no notification.
                if (_slave.SettingsData.Settings.UserVoltageUs.Equals(value) == false)
                {
                    _slave.SettingsData.Settings.UserVoltageUs = value;
                    _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                    OnPropertyChanged("ActualVoltageUs");
                    OnPropertyChanged("ColorUs");
                }
            }
        }

        /// <summary>
        /// Down Link: Actual voltage at slave
        /// </summary>
        public double ActualVoltageUp
        {
            get
            {
                // Same source as the up link value, and also 0.0 without that slave.
                var slave = _slave.GetPiSlave();

                if (slave == null)
                {
                    return 0.0;
                }

                return slave.SettingsData.Settings.ActualVoltageUp;
            }
            set
            {
                // Down link counterpart: stores UserVoltageUp and notifies ActualVoltageUp and
                // ColorUp.
                if (_slave.SettingsData.Settings.UserVoltageUp.Equals(value) == false)
                {
                    _slave.SettingsData.Settings.UserVoltageUp = value;
                    _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                    OnPropertyChanged("ActualVoltageUp");
                    OnPropertyChanged("ColorUp");
                }
            }
        }

        /// <summary>
        /// The selected wire length.
        /// </summary>
        public double WireLength
        {
            get { return _slave.SettingsData.Settings.WireLength; }
            set
            {
                // No equality check, so every assignment writes the settings and notifies. Only
                // the up link voltage and color are refreshed.
                _slave.SettingsData.Settings.WireLength = value;
                _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                OnPropertyChanged("WireLength");
                OnPropertyChanged("ActualVoltageUs");
                OnPropertyChanged("ColorUs");
            }
        }

        /// <summary>
        /// All EtherCATp wire gauges.
        /// </summary>
        private readonly List<string> _wireGauges;
        public List<string> WireGauges
        {
            // Contents are fixed in the constructor by the device role: metric cross sections for
            // a power supply, AWG sizes otherwise.
            get { return _wireGauges; }
        }

        /// <summary>
        /// True if slave has a load.
        /// </summary>
        public bool UsLoadEnable
        {
            get { return _slave.SettingsData.Settings.UsLoadEnable; }
        }

        /// <summary>
        /// True if slave has a load.
        /// </summary>
        public bool UpLoadEnable
        {
            get { return _slave.SettingsData.Settings.UpLoadEnable; }
        }

        /// <summary>
        /// The selected wire Gauge.
        /// </summary>
        public string SelectedWire
        {
            get { return _slave.SettingsData.Settings.WireGauge; }
            set
            {
                // Writes and notifies only on a real change. Only the up link voltage and color
                // are refreshed.
                if (_slave.SettingsData.Settings.WireGauge != value)
                {
                    _slave.SettingsData.Settings.WireGauge = value;
                    _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                    OnPropertyChanged("SelectedWire");
                    OnPropertyChanged("ActualVoltageUs");
                    OnPropertyChanged("ColorUs");
                }
            }
        }

        /// <summary>
        /// Device Type
        /// </summary>
        public string DeviceType
        {
            get
            {
                // The role is taken from the up link power supply flag alone.
                if (_slave.SettingsData.Settings.PowerSupplyUs)
                {
                    return "Power Sourcing Device";
                }
                return "Powered Device";
            }
        }

        /// <summary>
        /// The Up Link: Selected load type.
        /// </summary>
        public string SelectedLoadTypeUs
        {
            get
            {
                // Returns an empty string when EtherCATp is not supported or when the current type
                // is none of the three listed.
                if (_slave.SettingsData.Settings.EtherCatpSupported)
                {
                    if (_slave.SettingsData.Settings.CurrentTypeUs == EcSlaveCfgSettings.CurrentTypes.ESwRegulator)
                    {
                        return "Sw Regulator [W]";
                    }
                    else if (_slave.SettingsData.Settings.CurrentTypeUs == EcSlaveCfgSettings.CurrentTypes.ELdo)
                    {
                        return "LDO [A]";
                    }
                    else if (_slave.SettingsData.Settings.CurrentTypeUs == EcSlaveCfgSettings.CurrentTypes.EResistor)
                    {
                        return "Resistor [Ω]";
                    }
                }
                return "";
            }
            set
            {
                // Unknown text leaves CurrentTypeUs unchanged, but the settings are still written
                // and notifications still raised.
                if (value == "Sw Regulator [W]")
                {
                    _slave.SettingsData.Settings.CurrentTypeUs = EcSlaveCfgSettings.CurrentTypes.ESwRegulator;
                }
                else if (value == "LDO [A]")
                {
                    _slave.SettingsData.Settings.CurrentTypeUs = EcSlaveCfgSettings.CurrentTypes.ELdo;
                }
                else if (value == "Resistor [Ω]")
                {
                    _slave.SettingsData.Settings.CurrentTypeUs = EcSlaveCfgSettings.CurrentTypes.EResistor;
                }
                _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                OnPropertyChanged("SelectedLoadTypeUs");
                OnPropertyChanged("ActualVoltageUs");
                OnPropertyChanged("ColorUs");
            }
        }

        /// <summary>
        /// The Down Link: Selected load type.
        /// </summary>
        public string SelectedLoadTypeUp
        {
            get
            {
                if (_slave.SettingsData.Settings.EtherCatpSupported)
                {
                    if (_slave.SettingsData.Settings.CurrentTypeUp == EcSlaveCfgSettings.CurrentTypes.ESwRegulator)
                    {
                        return "Sw Regulator [W]";
                    }
                    else if (_slave.SettingsData.Settings.CurrentTypeUp == EcSlaveCfgSettings.CurrentTypes.ELdo)
                    {
                        return "LDO [A]";
                    }
                    else if (_slave.SettingsData.Settings.CurrentTypeUp == EcSlaveCfgSettings.CurrentTypes.EResistor)
                    {
                        return "Resistor [Ω]";
                    }
                }
                return "";

            }
            set
            {
                // Same mapping as the up link setter, applied to CurrentTypeUp; only down link
                // properties are notified.
                if (value == "Sw Regulator [W]")
                {
                    _slave.SettingsData.Settings.CurrentTypeUp = EcSlaveCfgSettings.CurrentTypes.ESwRegulator;
                }
                else if (value == "LDO [A]")
                {
                    _slave.SettingsData.Settings.CurrentTypeUp = EcSlaveCfgSettings.CurrentTypes.ELdo;
                }
                else if (value == "Resistor [Ω]")
                {
                    _slave.SettingsData.Settings.CurrentTypeUp = EcSlaveCfgSettings.CurrentTypes.EResistor;
                }
                _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                OnPropertyChanged("SelectedLoadTypeUp");
                OnPropertyChanged("ActualVoltageUp");
                OnPropertyChanged("ColorUp");
            }
        }

        /// <summary>
        /// The Up Link: Actual load current.
        /// </summary>
        public double LoadUs
        {
            get { return _slave.SettingsData.Settings.LoadUs; }
            set
            {
                // Like WireLength, this writes and notifies on every assignment, even with an
                // equal value.
                _slave.SettingsData.Settings.LoadUs = value;
                _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                OnPropertyChanged("LoadUs");
                OnPropertyChanged("ActualVoltageUs");
                OnPropertyChanged("ColorUs");
            }
        }

        /// <summary>
        /// The Down Link: Actual load current.
        /// </summary>
        public double LoadUp
        {
            get { return _slave.SettingsData.Settings.LoadUp; }
            set
            {
                _slave.SettingsData.Settings.LoadUp = value;
                _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                OnPropertyChanged("LoadUp");
                OnPropertyChanged("ActualVoltageUp");
                OnPropertyChanged("ColorUp");
            }
        }

        /// <summary>
        /// Background Color Up Link
        /// </summary>
        public SolidColorBrush ColorUs
        {
            get
            {
                // A power supply on the up link gets a transparent background. Otherwise the
                // background is red when the minimum voltage is above the actual one, and light
                // green when the actual voltage is equal or higher. A minimum of 20.0 with an
                // actual 19.5 gives red.
                if (_slave.SettingsData.Settings.PowerSupplyUs)
                {
                    return new SolidColorBrush(Colors.Transparent);
                }
                // Compares the raw setting, so unlike the MinVoltageUs property it does not drop
                // to 0.0 when EtherCATp is unsupported. An actual voltage of 0.0 from a missing PI
                // slave shows red whenever the minimum is above zero.
                if (_slave.SettingsData.Settings.MinVoltageUs > ActualVoltageUs)
                {
                    return new SolidColorBrush(Colors.Red);
                }
                else
                {
                    return new SolidColorBrush(Colors.LightGreen);
                }
            }
        }

        /// <summary>
        /// Background Color Down Link
        /// </summary>
        public SolidColorBrush ColorUp
        {
            get
            {
                // Checks PowerSupplyUp for the down link, where ColorUs checks PowerSupplyUs.
                if (_slave.SettingsData.Settings.PowerSupplyUp)
                {
                    return new SolidColorBrush(Colors.Transparent);
                }
                if (_slave.SettingsData.Settings.MinVoltageUp > ActualVoltageUp)
                {
                    return new SolidColorBrush(Colors.Red);
                }
                else
                {
                    return new SolidColorBrush(Colors.LightGreen);
                }
            }
        }

        /// <summary>
        /// The Up Link: Minimum voltage.
        /// </summary>
        public double MinVoltageUs
        {
            get 
            { 
                // Shown as 0.0 when EtherCATp is not supported; the setter writes regardless of
                // that flag.
                if (_slave.SettingsData.Settings.EtherCatpSupported)
                {
                    return _slave.SettingsData.Settings.MinVoltageUs;
                }

                return 0.0;
            }
            set
            {
                if (_slave.SettingsData.Settings.MinVoltageUs.Equals(value) == false)
                {
                    _slave.SettingsData.Settings.MinVoltageUs = value;
                    _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                    OnPropertyChanged("MinVoltageUs");
                    OnPropertyChanged("ColorUs");
                }
            }
        }

        /// <summary>
        /// The Down Link: Minimum voltage.
        /// </summary>
        public double MinVoltageUp
        {
            get
            {
                if (_slave.SettingsData.Settings.EtherCatpSupported)
                {
                    return _slave.SettingsData.Settings.MinVoltageUp;
                }
                return 0.0;
            }
            set
            {
                if (_slave.SettingsData.Settings.MinVoltageUp.Equals(value) == false)
                {
                    _slave.SettingsData.Settings.MinVoltageUp = value;
                    _slave.SettingsData.Write(_slave.SettingsData.Settings, false);
                    OnPropertyChanged("MinVoltageUp");
                    OnPropertyChanged("ColorUp");
                }
            }
        }


        #region ctor

        /// <summary>
        /// Initializes a new instance of the CfgSlaveEcatpViewModel class.
        /// </summary>
        public CfgSlaveEcatpViewModel(EcSlave slave)
        {
            // When AssertArgument returns true, the constructor returns at once, leaving _slave,
            // _loadTypes and _wireGauges null.
            if (Logger.InternalError.AssertArgument(slave != null, "CfgSlaveEcatpViewModel: slave is null"))
            {
                return;
            }
            _slave = slave;

            _loadTypes = new List<string>();
            // The same texts the load type setters map to current types.
            _loadTypes.Add("Sw Regulator [W]");
            _loadTypes.Add("LDO [A]");
            _loadTypes.Add("Resistor [Ω]");

            // The gauge list is chosen once here from the power supply flag; a later change of the
            // flag does not rebuild it.
            if (_slave.SettingsData.Settings.PowerSupplyUs) // only PSE
            {
                // Nine metric cross sections in mm².
                _wireGauges = new List<string>();
                _wireGauges.Add("0 [mm²]");
                _wireGauges.Add("0.75 [mm²]");
                _wireGauges.Add("1 [mm²]");
                _wireGauges.Add("1.5 [mm²]");
                _wireGauges.Add("2.5 [mm²]");
                _wireGauges.Add("4 [mm²]");
                _wireGauges.Add("6 [mm²]");
                _wireGauges.Add("10 [mm²]");
                _wireGauges.Add("16 [mm²]");
            }
            else
            {
                // Two AWG sizes for powered devices.
                _wireGauges = new List<string>();
                _wireGauges.Add("22 [AWG]");
                _wireGauges.Add("24 [AWG]");
            }
        }
        #endregion
    }
}
