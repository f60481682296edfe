using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.Block3118;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPElements;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Diese Interne Klasse repräsentiert den 3118 Systembaustein
    /// </summary>
    [DebuggerDisplay("SDB 3118 default", Name="Komponentenadress Information")]
    internal class VPS7SystemDataBlock3118 : VPS7SystemDataBlock
    {
        #region properties 

        /// <summary>
        /// Ein Baustein, beschrieben in einem SDB 3118 Systembaustein enthält oder enthalten "n" Teilsystem Informationen
        /// In dieser Collection stecken solche Teilsysteme
        /// </summary>
        public Collection<VPS7SystemDataBlock> SubSystemDataBlocks { get; set; }

        /// <summary>
        /// Die Projektierung der Komponente, welche den Baustein beeinflusst.
        /// </summary>
        public VPComponentCp CpComponent { get; set; }

        /// <summary>
        /// Ein Baustein, beschrieben in einem SDB 3118 Systembaustein enthält oder enthalten "n" SDB Informationen
        /// </summary>
        public List<VPSdb3118SdbInfo> SdbInfos { get; set; }

        /// <summary>
        /// Der Erweiterungs-Header der Komponente
        /// </summary>
        public VPS7SdbExtensionComponentHeader ExtensionHeader { get; set; }
        #endregion

        /// <summary>
        /// The default block number 1000 equals the 0x3E8 used by VPS7SystemDataBlock3002, and the
        /// block type is 0x0B in both constructors.
        /// </summary>
        public VPS7SystemDataBlock3118():base(0x0B, 1000, 3118, 0)
        {

        }

        /// <summary>
        /// Only the block number varies; type 0x0B and the 3118 passed to the base stay fixed.
        /// </summary>
        public VPS7SystemDataBlock3118(UInt16 blockNumber):
            base(0x0B, blockNumber, 3118, 0)
        {

        }

        /// <summary>
        /// Text comes entirely from VPInformationSdb3118, which receives this block, so output
        /// changes belong there.
        /// </summary>
        public override string ToExtendedString()
        {
            return VPInformationSdb3118.CreateInformations(this);
        }
    }

}
