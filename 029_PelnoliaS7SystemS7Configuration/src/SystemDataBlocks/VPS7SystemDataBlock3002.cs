using System;
using System.Collections.Generic;
using System.Diagnostics;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.Block3002;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Diese Interne Klasse repräsentiert den 3002 Systembaustein
    /// </summary>
    [DebuggerDisplay("SDB 3002 default", Name="BusProfil Information")]
    internal class VPS7SystemDataBlock3002 : VPS7SystemDataBlock
    {

        /// <summary>
        /// The explicit values 10 and 11 are what the members convert to; keep them fixed when
        /// adding members.
        /// </summary>
        internal enum EVPBlockIdTypes
        {
            LocalPortId = 10,
            RemotePortId = 11
        }
        #region properties 

        // Das Busprofil des Hardware-DeviceSystem
        public VPDevice CpuDevice { get; set; }

        // LocalSubNetCount
        public int LocalSubNetCount { get; set; }

        // RemoteSubNetCount
        public int RemoteSubNetCount { get; set; }

        /// <summary>
        /// Die gegenstelle der Systemdaten onboard definition -> von aussen gesetzt
        /// </summary>
        public VPComponentCp CpComponent { get; set; }

        /// <summary>
        /// Ein Baustein, beschrieben in einem 3002 Systembaustein enthält "n" SubNetInformationen
        /// </summary>
        public VPS7SdbExtensionComponentHeader ExtensionHeader { get; set; }

        /// <summary>
        /// Der Zuweisungsbaustein enthält die Zuweisungsinformationen
        /// </summary>
        public List<VPSdb3002SubNetDefinition> SubNetDefinitions { get; set; }

        #endregion

        /// <summary>
        /// Uses block type 0x0B and block number 0x3E8, which is 1000. This is the same default
        /// number VPS7SystemDataBlock3118 writes in decimal.
        /// </summary>
        public VPS7SystemDataBlock3002():base(0x0B, 0x3E8, 3002, 0)
        {

        }

        /// <summary>
        /// Only the block number varies; type 0x0B and the 3002 passed to the base stay fixed.
        /// </summary>
        public VPS7SystemDataBlock3002(UInt16 blockNumber):
            base(0x0B, blockNumber, 3002, 0)
        {

        }

        /// <summary>
        /// Text comes entirely from VPInformationSdb3002, which receives this block, so output
        /// changes belong there.
        /// </summary>
        public override string ToExtendedString()
        {
            return VPInformationSdb3002.CreateInformations(this);
        }

    }
}
