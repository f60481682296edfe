/*
 * For each cached device that has SubDevice entries with a product code, works out which port
 * physics stay free once its sub-devices are connected, and stores the result as the device's
 * AggregatePhysics. ProcessSubDevices groups the cache's SubDevice rows by their owning device,
 * BuildSubSlaveTree links one group into a tree of SubDeviceTreeNode objects by port, and
 * GetConnectablePortPhysics walks that tree. A Physics string holds one letter per port: index 0
 * is matched against a parent's port, and indices 1–3 are the device's own ports. EcEniPortUtility
 * maps those port numbers to child slot indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EcEniEngine
{
    internal class EcEsiSubDeviceManager
    {
        private readonly EcEsiCache _esiMgr;

        public EcEsiSubDeviceManager()
        {
            _esiMgr = EcEsiCache.Instance;
        }

        public void ProcessSubDevices()
        {
            // The inner join drops devices without SubDevice rows, and grouping yields one entry
            // per device holding all of its rows.
            var allSubSlaves = (from dev in _esiMgr.Devices.Device.Cast<EcEsiCacheDb.DeviceRow>()
                                join subDevJoin in _esiMgr.Devices.SubDevice.Cast<EcEsiCacheDb.SubDeviceRow>() on dev.DeviceId equals subDevJoin.DeviceId
                                select new { dev, subDevJoin } into a
                                group a.subDevJoin by a.dev into g
                                select new SubDeviceSlave {
                                    Device = g.Key,
                                    SubDevices = g.ToList()
                                }).ToList();

            // AggregatePhysics starts with the device's first Physics letter, or a space if
            // Physics is empty, followed by the free port letters in the tree.
            foreach (var masterSlave in allSubSlaves.Where(s => s.SubDevices.Any(a => !a.IsProductCodeNull())).ToList()) {
                var tree = BuildSubSlaveTree(allSubSlaves, masterSlave);
                var physics = "";
                physics += (tree.Value.Device.Physics.Length > 0) ? tree.Value.Device.Physics[0] : ' ';
                tree.GetConnectablePortPhysics(ref physics);
                // E.g. a master with "KYY" and a "YY" child in slot 1: slot 0 (port 3) is beyond
                // the string, the child adds its port 1 "Y", and free slot 2 adds "Y", giving
                // "KYY".
                tree.Value.Device.AggregatePhysics = physics;
            }
        }

        private SubDeviceTreeNode BuildSubSlaveTree(List<SubDeviceSlave> allSubSlaves, SubDeviceSlave masterSlave)
        {
            var slaveList = new List<SubDeviceTreeNode> {
                new SubDeviceTreeNode(masterSlave, null)
            };

            foreach (var subDevice in masterSlave.SubDevices) {
                // The row found here owns the SubDevice row, i.e. the master. Only its VendorId is
                // used, together with the sub-device's product code (0 when null) and revision, to
                // find the sub-device's own device row.
                var slave = _esiMgr.Devices.FindByDeviceId(subDevice.DeviceId);
                if (slave == null)
                    continue;

                var subSlave = _esiMgr.FindFirstDevice(slave.VendorId, (uint)(subDevice.ProductCode.HasValue ? (int)subDevice.ProductCode.Value : 0), subDevice.RevisionNo);

                if (subSlave == null)
                    continue;

                // A sub-device with no SubDevice rows of its own gets a new entry whose SubDevices
                // is null.
                var subSlaveInfo = allSubSlaves.FirstOrDefault(s => s.Device == subSlave) ?? new SubDeviceSlave { Device = subSlave };
                
                slaveList.Add(new SubDeviceTreeNode(subSlaveInfo, null));
            }

            // Index 0 is the master; each later node is linked using the first SubDevice row of
            // its own entry.
            for (var i = 1; i < slaveList.Count; i++) {
                var subdevice = slaveList[i];
                int portIdx;
                EcEsiCacheDb.SubDeviceRow matchSubDev = null;
                if (subdevice.Value.SubDevices != null) {
                    matchSubDev = subdevice.Value.SubDevices.FirstOrDefault();
                }

                SubDeviceTreeNode parent;

                // Without position data, the node goes under the node before it, at the first free
                // port whose letter equals its own first Physics letter.
                if ((matchSubDev == null) || matchSubDev.IsPreviousDeviceNull() || matchSubDev.IsPreviousPortNoNull()) {
                    parent = slaveList[i - 1];
                    // A sub-device with an empty physics string has no input to match and stays
                    // unlinked.
                    portIdx = (subdevice.Value.Device.Physics.Length > 0) ? parent.GetFirstCompatiblePortIdx(subdevice.Value.Device.Physics[0], true) : -1;
                    if (portIdx < 0)
                        continue;
                } else {
                    // PreviousDevice indexes slaveList (0 = master), and PreviousPortNo is a port
                    // number mapped to a child slot. Out-of-range or unmappable values leave the
                    // node unlinked.
                    var prevIdx = matchSubDev.PreviousDevice.HasValue ? (int)matchSubDev.PreviousDevice.Value : 0;
                    if (prevIdx >= slaveList.Count)
                        continue;
                    
                    parent = slaveList[prevIdx];
                    var esiPortIdx = matchSubDev.PreviousPortNo.HasValue ? (int)matchSubDev.PreviousPortNo.Value : 0;
                    portIdx = EcEniPortUtility.MapPortIdxEsi2Node(esiPortIdx);
                    if (portIdx < 0)
                        continue;
                }

                parent.AppendChildNode(subdevice, portIdx);
            }

            return slaveList.Count > 0 ? slaveList[0] : null;
        }
    }

    /// <summary>
    /// One device row with its SubDevice rows; SubDevices is null for entries that
    /// BuildSubSlaveTree creates for devices without rows.
    /// </summary>
    internal class SubDeviceSlave : IDisposable
    {
        public EcEsiCacheDb.DeviceRow Device;
        public List<EcEsiCacheDb.SubDeviceRow> SubDevices;
        public void Dispose()
        {
        }
    }

    internal class SubDeviceTreeNode : EcTreeNode<SubDeviceSlave>
    {
        public SubDeviceTreeNode(SubDeviceSlave payload, EcTreeNode<SubDeviceSlave> parent) : base(payload, 3, parent)
        {
        }

        /// <summary>
        /// Checks ports 1–3 of Physics in order and returns the child slot of the first port whose
        /// letter matches; a Physics string too short for the next port ends the search with -1.
        /// E.g. "KYK" matching 'K': port 1 is 'Y', port 2 matches and gives slot 2. If unusedOnly
        /// is set and that slot is taken, port 3 is tried next, which "KYK" lacks, so the result is
        /// -1.
        /// </summary>
        public int GetFirstCompatiblePortIdx(char matchPhysics, bool unusedOnly)
        {
            var physics = Value.Device.Physics;
            for (var i = 0; i < 3; i++) {
                if (i + 1 >= physics.Length)
                    return -1;
                
                if (physics[i + 1] != matchPhysics)
                    continue;
                
                var nodeIdx = EcEniPortUtility.MapPortIdxEsi2Node(i + 1);
                if (!unusedOnly || Children[nodeIdx] == null) {
                    return nodeIdx;
                }
            }
            return -1;
        }

        /// <summary>
        /// Depth-first in slot order 0, 1, 2 (ports 3, 1, 2), appends the letter of each free port
        /// that exists in Physics and is not a space. An occupied slot contributes its child's free
        /// ports instead.
        /// </summary>
        public void GetConnectablePortPhysics(ref string physics)
        {
            for (var i = 0; i < Children.Count; i++) {
                var node = (SubDeviceTreeNode)Children[i];
                var esiIdx = EcEniPortUtility.MapPortIdxNode2Esi(i);

                if (node == null) {
                    if (esiIdx <= 0 || esiIdx >= Value.Device.Physics.Length) 
                        continue;
                    
                    var connPhysics = Value.Device.Physics[esiIdx];
                    if (connPhysics != ' ') {
                        physics += connPhysics;
                    }
                } else {
                    node.GetConnectablePortPhysics(ref physics);
                }
            }
        }
    }

    internal class EcEniPortUtility
    {
        /// <summary>
        /// Port 3 maps to slot 0, and ports 1 and 2 keep their number. Anything else, including
        /// port 0, gives -1, which callers treat as not connectable.
        /// </summary>
        public static int MapPortIdxEsi2Node(int esiIdx) {
            switch (esiIdx) {
                case(1) : return 1;
                case(2) : return 2;
                case(3) : return 0;
                default : return(-1);
            }
        }

        /// <summary>
        /// Inverse of MapPortIdxEsi2Node: slot 0 maps to port 3, and slots 1 and 2 keep their
        /// number.
        /// </summary>
        public static int MapPortIdxNode2Esi(int nodeIdx) {
            switch (nodeIdx) {
                case(0) : return 3;
                case(1) : return 1;
                case(2) : return 2;
                default : return(-1);
            }
        }
    }
}
