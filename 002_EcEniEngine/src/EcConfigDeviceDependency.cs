using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    /// <summary>
    /// What the ENI of a device derives from its slaves and settings: bus positions, groups,
    /// reference clock, process image, trace variables and EtherCAT P supply values.
    /// </summary>
    public class EcConfigDeviceDependency
    {
        /// <summary>
        /// Resistance of one wire in Ohm per metre by wire gauge (AWG).
        /// </summary>
        static readonly Dictionary<string, double> WireResistance = new Dictionary<string, double>
        {
            { "AWG22", 0.0530 }, { "AWG24", 0.0842 }, { "AWG26", 0.1339 }, { "AWG28", 0.2129 }
        };

        readonly EcConfigDevice _device;

        public EcConfigDeviceDependency(EcConfigDevice device)
        {
            _device = device;
            TraceVariables = new List<EcDependencyTraceVariable>();
        }

        /// <summary>
        /// Laid out process image; null until the first update or when the update mode skips it.
        /// </summary>
        public EcDependencyProcessImage ProcessImage { get; private set; }

        /// <summary>
        /// The first slave with distributed clocks in use: the reference clock.
        /// </summary>
        public EcInfoSlave FirstDcEnabledSlave { get; private set; }

        public List<EcDependencyTraceVariable> TraceVariables { get; private set; }

        internal void Update()
        {
            var slaves = _device.Slaves;
            uint groupNo = 0;
            uint groupLeft = 0;
            for (var i = 0; i < slaves.Count; i++)
            {
                var slave = slaves[i];
                slave.Dependency.AutoIncrementAddress = -i;
                // A group head starts a new group number for its members; other slaves each get one.
                if (groupLeft == 0 || slave.Settings.GroupSettings.GroupMemberCnt > 0)
                {
                    groupNo++;
                    groupLeft = slave.Settings.GroupSettings.GroupMemberCnt;
                }
                slave.Dependency.GroupNo = groupNo;
                if (groupLeft > 0)
                    groupLeft--;
                slave.UpdateDependency();
            }

            var reference = slaves.FirstOrDefault(s => s.Dependency.Dc.Enabled);
            FirstDcEnabledSlave = reference == null ? null : reference.Information;

            TraceVariables.Clear();
            TraceVariables.AddRange(_device.Settings.TraceVariables.Select(v => new EcDependencyTraceVariable(v)));

            if (_device.Settings.IsUpdateDependencyModeFeatureSet(EcConfigDeviceSettings.EUpdateDependencyMode.ENoProcessImage))
            {
                ProcessImage = null;
                foreach (var slave in slaves)
                    slave.Dependency.ProcessImage = null;
            }
            else
            {
                ProcessImage = new EcDependencyProcessImage();
                ProcessImage.Update(_device, slaves, reference);
            }

            foreach (var slave in slaves)
            {
                slave.Dependency.UpdateInitCommands();
                slave.Dependency.UpdateAliases();
            }
            UpdatePowerSupply(slaves);
        }

        /// <summary>
        /// EtherCAT P: a slave that supplies Us/Up feeds the following slaves up to the next supply.
        /// Each slave carries the current of itself and the slaves behind it; the voltage drops by
        /// that current over the cable (two wires) to the slave.
        /// </summary>
        static void UpdatePowerSupply(List<EcConfigSlave> slaves)
        {
            UpdateRail(slaves, true);
            UpdateRail(slaves, false);
        }

        static void UpdateRail(List<EcConfigSlave> slaves, bool us)
        {
            for (var i = 0; i < slaves.Count; i++)
            {
                var info = slaves[i].Information;
                if (!info.EtherCatpSupported || !(us ? info.PowerSupplyUs : info.PowerSupplyUp))
                    continue;
                var voltage = us ? info.UserVoltageUs : info.UserVoltageUp;
                var end = i + 1;
                while (end < slaves.Count && slaves[end].Information.EtherCatpSupported &&
                       !(us ? slaves[end].Information.PowerSupplyUs : slaves[end].Information.PowerSupplyUp))
                    end++;
                for (var k = i; k < end; k++)
                {
                    double current = 0;
                    for (var j = k; j < end; j++)
                    {
                        var load = slaves[j].Information;
                        current += us ? load.CurrentUs + (load.UsLoadEnable ? load.LoadUs : 0) : load.CurrentUp + (load.UpLoadEnable ? load.LoadUp : 0);
                    }
                    if (k > i)
                    {
                        double resistance;
                        var cable = slaves[k].Information;
                        if (!WireResistance.TryGetValue(cable.WireGauge ?? "", out resistance))
                            resistance = 0;
                        voltage -= current / 1000 * 2 * resistance * cable.WireLength;
                    }
                    var dep = slaves[k].Dependency;
                    if (us)
                    {
                        dep.ActualCurrentUs = current;
                        dep.DisplayCurrentUs = current;
                        dep.ActualVoltageUs = voltage;
                    }
                    else
                    {
                        dep.ActualCurrentUp = current;
                        dep.DisplayCurrentUp = current;
                        dep.ActualVoltageUp = voltage;
                    }
                }
            }
        }
    }
}
