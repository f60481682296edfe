using System;
using System.Diagnostics;
using System.Collections.ObjectModel;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks.BlockInformations;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPObjects;
using Pelnolia.VPSystem.VPObjects.Bus;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.S7System.S7Configuration.SystemDataBlocks;

namespace Pelnolia.S7System.S7Configuration.SystemDataBlocks
{
    /// <summary>
    /// Diese Interne Klasse repräsentiert den 0150 Systembaustein
    /// </summary>
    [DebuggerDisplay("SDB 0150 default", Name="CP Information")]
    internal class VPS7SystemDataBlock0150 : VPS7SystemDataBlock
    {
        #region 0150 mapping constants

        /// <summary>
        /// Die Größe des fest strukturierten Teils vom 150 Baustein.
        /// </summary>
        internal const int SIZE_OF_FIXED_BLOCK = 54;

        /// <summary>
        /// Ein Partner Block in der Länge von 48 Bytes.
        /// </summary>    
        internal const int SIZE_OF_SECTION_BLOCK = 48;

        #endregion

        #region properties 

        /// <summary>
        /// Die Hardware Komponenten der CPU kann optional mit dem SDB 150 Baustein ausgelesen werden und im Prjekt hinterlegt werden
        /// </summary>
        public VPComponentCpu CpuComponent { get; set; }

        /// <summary>
        /// Der Header des SDB 150 Bausteins
        /// </summary>
        public VPS7150Header Header150 { get; set; }

        /// <summary>
        /// Eine Stukturliste für alle im SDB 150 Baustein definierten Partner(Destinations)
        /// Jeder Partnerdefinitionsblock entspricht einem TcpIp Port. Unter dem Tcpip Hardware Modul stehen die Tcpip Komponenten als
        /// logische Devices. Die Ports aufeinander abgleichen und Informationen eintragen
        /// </summary>
        public Collection<VPS7150Section> Sections { get; set; }

        #endregion

        /// <summary>
        /// Erstellt den Systembaustein SDB 150 --> CpConections inner Project/Loaded
        /// </summary>
        /// <param name="blockType"></param>
        /// <param name="blockNumber"></param>
        /// <param name="stream"></param>
        public VPS7SystemDataBlock0150(byte blockType, 
                                   UInt16 blockNumber, 
                                   byte[] stream) : 
                                   base(blockType, blockNumber, stream, 150, 0)
        {

        }

        /// <summary>
        /// Erstellt den Systembaustein SDB 150 inner Project
        /// </summary>
        /// <param name="blockNumber"></param>
        public VPS7SystemDataBlock0150(UInt16 blockNumber) :
            base(null, null, null, 0x0B, blockNumber, 150, 0) { }

        /// <summary>
        /// Eine Zeichenkette mit allen Sdb relevanten Inhalten
        /// </summary>
        /// <returns></returns>
        public override string ToExtendedString()
        {
            // Formatting is left entirely to VPInformationSdb0150, which receives this block
            // itself, and this override adds no text of its own. Both constructors pass 150 to the
            // base; the one without a stream also fixes block type 0x0B. To change what the
            // diagnosis shows for an SDB 150, change that builder rather than this method.
            return VPInformationSdb0150.CreateInformations(this);
        }
    }
}
