/*
 * Rebuilds the system data blocks held in HardwareConfiguration from the CPU device that owns it.
 * CheckConfiguration drives the rebuild. It exits early when compiling skips hardware config or
 * when the owner is not a CPU component inside a CPU device. Otherwise it moves virtual
 * components, then clears the managed blocks here and in each registered sub-manager. It then
 * rebuilds the rack and onboard blocks, lets the sub-managers add theirs, and drops blocks flagged
 * Remove. Last come the Ethernet CP blocks numbered from 1000 and the connection blocks. The
 * static managers are shared by every instance; only the PROFINET one is called here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Pelnolia.S7System.Interfaces;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;

namespace Pelnolia.S7System.S7Configuration.Implementations
{
    public class VPSdbManager : IVPSdbManager
    {
        /// <summary>
        /// Shared across all instances; CreateVirtualPnConfiguration forwards to it and does
        /// nothing while it is null.
        /// </summary>
        public static IVPProfinetSdbManager ProfinetSdbManager { get; set; }
        public static IVPSdbManager EthercatSdbManager { get; set; }
        public static IVPSdbManager ProfibusSdbManager { get; set; }

        public VPS7HardwareConfiguration HardwareConfiguration { get; set; }

        /// <summary>
        /// Matches on Header.BlockNumber, not Identifier, and yields null when no block has that
        /// number.
        /// </summary>
        public IVPS7SystemDataBlock this[ushort blockNumber] => HardwareConfiguration.SystemDataBlocks.FirstOrDefault(block => block.Header.BlockNumber == blockNumber);
        public IEnumerable<IVPS7SystemDataBlock> SystemDataBlocks => HardwareConfiguration.SystemDataBlocks;
        public VPSdbManagerFactory SdbManagerFactory { get; set; }

        public VPSdbManager()
        {
            SdbManagerFactory = new VPSdbManagerFactory();
        }

        public void AppendNewSystemDataBlock(IVPS7SystemDataBlock newSdb)
        {
            HardwareConfiguration.AddSystemDataBlock(newSdb);
        }

        public void RemoveSystemDataBlock(IVPS7SystemDataBlock sdb)
        {
            HardwareConfiguration.RemoveSystemDataBlock(sdb);
        }

        /// <summary>
        /// Removes every block whose Identifier lies in 20–98, 120–149, 200, 700–799 or 1000–4999.
        /// Blocks 100+rack and 150 are left alone because their builders update them in place. An
        /// empty collection leaves the loop at once.
        /// </summary>
        public void Clear()
        {
            for (var counter = 0; counter < SystemDataBlocks.Count(); counter++)
            {
                var item = SystemDataBlocks.ElementAt(counter);
                // SDB0100
                if (item.Identifier >= 1000 && item.Identifier <= 1999)
                {
                    RemoveSystemDataBlock(item);
                    // Restarts the scan at index 0 after the loop increment, since removal shifts
                    // the positions in the live sequence. The ranges are disjoint, so at most one
                    // branch matches a given item.
                    counter = -1;
                }

                // PROFINET
                if (item.Identifier >= 2000 && item.Identifier <= 2999)
                {
                    RemoveSystemDataBlock(item);
                    counter = -1;
                }

                // Sdb3000
                if (item.Identifier >= 3000 && item.Identifier <= 3999)
                {
                    RemoveSystemDataBlock(item);
                    counter = -1;
                }

                // ETHERCAT
                if (item.Identifier >= 4000 && item.Identifier <= 4999)
                {
                    RemoveSystemDataBlock(item);
                    counter = -1;
                }

                if (item.Identifier >= 20 && item.Identifier <= 98)
                {
                    RemoveSystemDataBlock(item);
                    counter = -1;
                }

                if (item.Identifier >= 120 && item.Identifier <= 149)
                {
                    RemoveSystemDataBlock(item);
                    counter = -1;
                }

                if (item.Identifier == 200)
                {
                    RemoveSystemDataBlock(item);
                    counter = -1;
                }

                if (item.Identifier >= 700 && item.Identifier <= 799)
                {
                    RemoveSystemDataBlock(item);
                    counter = -1;
                }
            }
        }

        /// <summary>
        /// Always returns true; init is only passed on to the sub-managers.
        /// </summary>
        public bool CheckConfiguration(bool init)
        {
            if (HardwareConfiguration.OwnerProject?.ExternalCompilerProvider?.SkipHardwareConfigDuringCompile == true)
            {
                return true;
            }

            // Besides guarding, this binds ownerCpuDevice, which the builders below need.
            if (!(HardwareConfiguration.ItemOwner is ICmpCpu) || !(HardwareConfiguration.ItemOwner.ItemOwner is IVPCpuDevice ownerCpuDevice))
            {
                return true;
            }

            // Runs before any block is built, so the component moves on a 300-series device are
            // reflected in what follows.
            CheckHardwareComponents();

            // Clearing comes first so that later GetFreeNumberOfSdbType calls and the fixed
            // numbers 701+ and 200 do not collide with stale blocks.
            Clear();
            foreach (var manager in SdbManagerFactory.Managers)
            {
                manager.Clear();
            }

            CheckForSdbType100(ownerCpuDevice);
            CheckForSdbType150(ownerCpuDevice);

            foreach (var moduleSdbManager in SdbManagerFactory.Managers)
            {
                moduleSdbManager?.CheckConfiguration(init);
            }

            // The ToList snapshot keeps removals from changing the sequence being iterated.
            foreach (var virtualSdb in SystemDataBlocks.ToList())
            {
                if (virtualSdb.Remove)
                {
                    RemoveSystemDataBlock(virtualSdb);
                }
            }

            // These run after the Remove sweep, so blocks they add are not examined by it.
            CheckForSdbType3100(ownerCpuDevice);
            CheckForSdbType700(ownerCpuDevice);

            return true;
        }

        /// <summary>
        /// Linear probe for the lowest unused block number at or above startNo; e.g. with 1000 and
        /// 1001 taken, 1000 yields 1002.
        /// </summary>
        public ushort GetFreeNumberOfSdbType(ushort startNo)
        {
            while (true)
            {
                if (this[startNo] == null)
                {
                    break;
                }
                startNo++;
            }
            return startNo;
        }

        public void CreateVirtualPnConfiguration(IVPIElemFieldbusMaster masterElement)
        {
            ProfinetSdbManager?.CreateVirtualPnConfiguration(this, masterElement);
        }

        /// <summary>
        /// On a 200-series CPU the blocks are built only when some component has an Ethernet CP
        /// element with NetWithPgOp set.
        /// </summary>
        internal void CheckForSdbType700(IVPDevice ownerCpuDevice)
        {
            if (ownerCpuDevice is IVPCpu200Device)
            {
                if (!ownerCpuDevice.Components.Any(item => item.Elements.OfType<IVPElementCpEthernet>().Any(item2 => item2.NetWithPgOp)))
                {
                    return;
                }
            }

            var freeNumberOfSdbType = (ushort)701;

            // The counter is incremented inside the lambda and ToList forces it to run once per
            // connection in order, so three onboard connections get 701, 702 and 703.
            foreach (var sdb700 in HardwareConfiguration.ConnectionManager.OnboardS7Connections.Select(conn => new VPS7SystemDataBlock0700(freeNumberOfSdbType++) { Connection = conn }).ToList())
            {
                AppendNewSystemDataBlock(sdb700);
            }

            if (HardwareConfiguration.ConnectionManager.S7Connections.Any())
            {
                // A single block 200 receives the whole S7Connections collection whenever it is
                // non-empty.
                var sdb200 = new VPS7SystemDataBlock0200
                {
                    Connections = HardwareConfiguration.ConnectionManager.S7Connections
                };
                AppendNewSystemDataBlock(sdb200);
            }
        }

        /// <summary>
        /// Applies only when the owner is a VPComponentCpu whose own owner is a VPCpu300Device.
        /// </summary>
        private void CheckHardwareComponents()
        {
            if (HardwareConfiguration.ItemOwner is VPComponentCpu ownerCpu)
            {
                (ownerCpu.ItemOwner as VPCpu300Device)?.MoveVirtuellComponents();
            }
        }

        /// <summary>
        /// Only centralized racks get these blocks. Each distinct rack number among all components
        /// maps to block 100+rack, e.g. rack 2 → 102. The block collects that rack's IO components
        /// with a non-null ElemParameter.
        /// </summary>
        private void CheckForSdbType100(IVPCpuDevice ownerCpuDevice)
        {
            if (ownerCpuDevice.ComponentRackType != EVPDeviceRackType.Centralized)
            {
                return;
            }

            foreach (var rackNumber in ownerCpuDevice.Components.Select(item => item.RackNumber).Distinct())
            {
                var iomodulesOnSameRack = ownerCpuDevice.Components.OfType<ICmpIo>().Where(item => item.ElemParameter != null && item.RackNumber == rackNumber).ToList();
                var sdbNumber = (ushort)(100 + rackNumber);
                // A rack without such IO loses any existing block, so no empty block remains.
                if (!iomodulesOnSameRack.Any())
                {
                    if (this[sdbNumber] != null)
                    {
                        RemoveSystemDataBlock(this[sdbNumber]);
                    }
                }
                else
                {
                    VPS7SystemDataBlock010X targetSdb;
                    if (this[sdbNumber] == null)
                    {
                        targetSdb = new VPS7SystemDataBlock010X(sdbNumber);
                        AppendNewSystemDataBlock(targetSdb);
                    }
                    else
                    {
                        // Reuses the existing block, clearing its list before refilling it so the
                        // modules are not added twice. The direct cast requires a block with this
                        // number to be a VPS7SystemDataBlock010X.
                        targetSdb = (VPS7SystemDataBlock010X)this[sdbNumber];
                        targetSdb.Components.Clear();
                    }

                    iomodulesOnSameRack.ForEach(targetSdb.Components.Add);
                }
            }
        }

        private void CheckForSdbType150(IVPCpuDevice ownerCpuDevice)
        {
            // Es wird z.Z. nur die erste CPU unterstützt
            if (!(ownerCpuDevice.Plcs.ElementAt(0) is VPComponentCpu ownerInsertedCpu))
            {
                return;
            }

            // Block 150 exists only while the CPU has onboard Vbus IOs, and it is given that CPU
            // component.
            if (ownerInsertedCpu.OnBoardVbusIos.Any())
            {
                VPS7SystemDataBlock0150 sdbType150;

                if (this[150] != null)
                {
                    // The as-cast leaves sdbType150 null if block 150 is of another type, in which
                    // case no CpuComponent is set.
                    sdbType150 = this[150] as VPS7SystemDataBlock0150;
                }
                else
                {
                    sdbType150 = new VPS7SystemDataBlock0150(150);
                    AppendNewSystemDataBlock(sdbType150);
                }

                if (sdbType150 != null)
                {
                    sdbType150.CpuComponent = ownerInsertedCpu;
                }
            }
            else
            {
                if (this[150] != null)
                {
                    RemoveSystemDataBlock(this[150]);
                }
            }
        }

        internal void CheckForSdbType3100(IVPDevice ownerCpuDevice)
        {
            if (ownerCpuDevice is IVPCpu200Device)
            {
                if (!ownerCpuDevice.Components.Any(item => item.Elements.OfType<IVPElementCpEthernet>().Any(item2 => item2.NetWithPgOp)))
                {
                    return;
                }
            }

            var sdbs3002 = new List<VPS7SystemDataBlock3002>();
            var sdbs3100 = new List<VPS7SystemDataBlock3100>();
            var sdbs3003 = new List<VPS7SystemDataBlock3003>();
            var sdbs3107 = new List<VPS7SystemDataBlock3107>();
            var sdbs3119 = new List<VPS7SystemDataBlock3119>();
            var sdbs3118 = new List<VPS7SystemDataBlock3118>();

            // Selects components with at least one Ethernet CP element that is either not a
            // PN-via-PG/OP master or whose owning bus component sits in a slot above 2.
            var components = ownerCpuDevice.Components.Where(cmp => cmp.Elements.OfType<IVPElementCpEthernet>().Any(p => !(p is IVPPnViaPgOpMasterElement ipPnViaPgOpMasterElement) || ipPnViaPgOpMasterElement.OwnerBusComponent.SlotNumber > 2));
            foreach (var cpComponent in components)
            {
                //eine 3118 für jede Netzwerkkarte
                var sdbType = new VPS7SystemDataBlock3118
                {
                    CpComponent = cpComponent as VPComponentCp,
                    Version = 0,
                    SubSystemDataBlocks = new Collection<VPS7SystemDataBlock>()
                };
                // Each 3118 also gathers that CP's sub-blocks in SubSystemDataBlocks, while the
                // per-type lists drive the numbering below.
                sdbs3118.Add(sdbType);

                //eine 3002 für jede Netzwerkkarte
                var sdb3002 = new VPS7SystemDataBlock3002
                {
                    CpuDevice = ownerCpuDevice as VPDevice,
                    CpComponent = cpComponent as VPComponentCp,
                    Version = 0
                };
                sdbs3002.Add(sdb3002);
                sdbType.SubSystemDataBlocks.Add(sdb3002);

                var sdb3100 = new VPS7SystemDataBlock3100
                {
                    CpComponent = cpComponent as VPComponentCp,
                    CpElement = cpComponent.Elements.OfType<IVPElementCpEthernet>().First(),
                    Version = 0
                };
                sdbs3100.Add(sdb3100);
                sdbType.SubSystemDataBlocks.Add(sdb3100);

                if (VPS7SystemDataBlock3003.ShouldBeCreated(cpComponent, HardwareConfiguration.ConnectionManager.Connections))
                {
                    var sdb3003 = VPS7SystemDataBlock3003.Create(cpComponent, HardwareConfiguration.ConnectionManager.Connections);
                    sdbs3003.Add(sdb3003);
                    sdbType.SubSystemDataBlocks.Add(sdb3003);
                }

                // 3107 and 3119 are considered only for CPs with no NetWithPgOp element.
                if (!cpComponent.Elements.OfType<IVPElementCpEthernet>().Any(item2 => item2.NetWithPgOp))
                {
                    if (VPS7SystemDataBlock3107.ShouldBeCreated(cpComponent, HardwareConfiguration.ConnectionManager.Connections))
                    {
                        var sdb3107 = VPS7SystemDataBlock3107.Create(cpComponent, HardwareConfiguration.ConnectionManager.Connections);
                        sdbs3107.Add(sdb3107);
                        sdbType.SubSystemDataBlocks.Add(sdb3107);
                    }

                    if (VPS7SystemDataBlock3119.ShouldBeCreated(cpComponent, HardwareConfiguration.ConnectionManager.Connections))
                    {
                        var sdb3119 = VPS7SystemDataBlock3119.Create(cpComponent, HardwareConfiguration.ConnectionManager.Connections);
                        sdbs3119.Add(sdb3119);
                        sdbType.SubSystemDataBlocks.Add(sdb3119);
                    }
                }
            }

            // Blocks are numbered by type: every 3002, then 3100, 3003, 3107, 3119 and finally
            // 3118. Each is appended right away, so the next probe skips it. Two CPs with only
            // 3002/3100 and nothing from 1000 up give 1000–1001, 1002–1003, then 3118s at
            // 1004–1005.
            sdbs3002.ForEach(sdb3002 =>
                             {
                                 sdb3002.Header.BlockNumber = GetFreeNumberOfSdbType(1000);
                                 AppendNewSystemDataBlock(sdb3002);
                             });
            sdbs3100.ForEach(sdb3100 =>
                             {
                                 sdb3100.Header.BlockNumber = GetFreeNumberOfSdbType(1000);
                                 AppendNewSystemDataBlock(sdb3100);
                             });
            sdbs3003.ForEach(sdb3003 =>
                             {
                                 sdb3003.Header.BlockNumber = GetFreeNumberOfSdbType(1000);
                                 AppendNewSystemDataBlock(sdb3003);
                             });
            sdbs3107.ForEach(sdb3107 =>
                             {
                                 sdb3107.Header.BlockNumber = GetFreeNumberOfSdbType(1000);
                                 AppendNewSystemDataBlock(sdb3107);
                             });
            sdbs3119.ForEach(sdb3119 =>
                             {
                                 sdb3119.Header.BlockNumber = GetFreeNumberOfSdbType(1000);
                                 AppendNewSystemDataBlock(sdb3119);
                             });
            sdbs3118.ForEach(sdb3118 =>
                             {
                                 sdb3118.Header.BlockNumber = GetFreeNumberOfSdbType(1000);
                                 AppendNewSystemDataBlock(sdb3118);
                             });
        }
    }
}
