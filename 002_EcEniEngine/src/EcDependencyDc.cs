using System;
using System.Xml;

namespace EcEniEngine
{
    /// <summary>
    /// Distributed clock settings of a slave for the ENI, derived from the selected operation
    /// mode and the cycle time (all times in ns).
    /// </summary>
    public class EcDependencyDc
    {
        readonly EcConfigSlave _slave;

        public EcDependencyDc(EcConfigSlave slave)
        {
            _slave = slave;
        }

        public bool Enabled { get; private set; }
        public ushort AssignActivate { get; private set; }
        public uint CycleTime0 { get; private set; }
        public int CycleTime1 { get; private set; }
        public int ShiftTime { get; private set; }

        /// <summary>
        /// SYNC0 runs with the cycle time of the operation mode, or with the master cycle times
        /// the factor (a negative factor divides). SYNC1 is a multiple of SYNC0 (positive factor),
        /// of the master cycle (negative factor) or its own cycle time.
        /// </summary>
        public void Update()
        {
            var info = _slave.Information;
            var opMode = info.Dc == null ? null : info.Dc.SelectedOpMode;
            Enabled = info.Dc != null && info.Dc.DcEnabled();
            if (!Enabled)
            {
                AssignActivate = 0;
                CycleTime0 = 0;
                CycleTime1 = 0;
                ShiftTime = 0;
                return;
            }

            var masterCycleNs = (double)(_slave.ConfigurationDevice == null ? 1000 : _slave.ConfigurationDevice.Settings.CycleTimeUs) * 1000;
            AssignActivate = (ushort)((opMode.RegSyncControl << 8) | opMode.RegLatch);

            var factor0 = 1.0;
            if (opMode.FactorCycleTimeSync0.HasValue && opMode.FactorCycleTimeSync0 != 0)
                factor0 = opMode.FactorCycleTimeSync0 < 0 ? 1 / Math.Abs((double)opMode.FactorCycleTimeSync0.Value) : opMode.FactorCycleTimeSync0.Value;
            var cycle0 = opMode.CycleTimeSync0 > 0 && opMode.CycleTimeSync0 != uint.MaxValue ? opMode.CycleTimeSync0 : factor0 * masterCycleNs;
            CycleTime0 = opMode.Sync0Enabled ? (uint)cycle0 : 0;
            ShiftTime = opMode.ShiftTimeSync0 == int.MaxValue ? 0 : opMode.ShiftTimeSync0;

            CycleTime1 = 0;
            if (opMode.Sync1Enabled)
            {
                double cycle1;
                var factor1 = opMode.FactorCycleTimeSync1 ?? 0;
                if (factor1 > 0)
                    cycle1 = cycle0 * factor1;
                else if (factor1 < 0)
                    cycle1 = masterCycleNs * -factor1;
                else
                    cycle1 = opMode.CycleTimeSync1 > 0 && opMode.CycleTimeSync1 != uint.MaxValue ? opMode.CycleTimeSync1 : cycle0;
                var shift1 = opMode.ShiftTimeSync1 == int.MaxValue ? 0 : opMode.ShiftTimeSync1;
                // Register 0x09A4 holds the time from SYNC0 to SYNC1.
                CycleTime1 = (int)(cycle1 - (opMode.Sync0Enabled ? cycle0 : 0)) + shift1;
            }
        }

        internal void GenerateXml(XmlWriter writer, bool referenceClock)
        {
            if (!Enabled)
                return;
            writer.WriteStartElement("DC");
            if (referenceClock)
                writer.WriteElementString("ReferenceClock", "true");
            EcXmlUtility.WriteElement(writer, "CycleTime0", CycleTime0);
            EcXmlUtility.WriteElement(writer, "CycleTime1", CycleTime1);
            EcXmlUtility.WriteElement(writer, "ShiftTime", ShiftTime);
            writer.WriteEndElement();
        }
    }
}
