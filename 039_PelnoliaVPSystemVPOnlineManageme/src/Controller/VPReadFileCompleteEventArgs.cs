/*
 * Event arguments for a finished file read: each constructor passes a status to the base class
 * along with a VPReadFileData built from the block type and, optionally, a number and raw bytes.
 */
using System;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Extension;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPOnlineManagement.Controller
{
    public class VPReadFileCompleteEventArgs : VPOnlineControllerChangedEventArgs<VPReadFileData>
    {
        public VPReadFileCompleteEventArgs(EVPComStatus status, IVPBlockType blockType) : base(status, new VPReadFileData(blockType))
        {

        }

        public VPReadFileCompleteEventArgs(EVPComStatus status, IVPBlockType blockType, ushort number) : base(status, new VPReadFileData(blockType, number))
        {
        }

        public VPReadFileCompleteEventArgs(EVPComStatus status, IVPBlockType blockType, ushort number, byte[] binaryData) : base(status, new VPReadFileData(blockType, number, binaryData))
        {
        }
    }

    public class VPReadFileData
    {
        public IVPBlockType BlockType { get; set; }

        public ushort Number { get; set; }

        public byte[] BinaryData { get; set; }

        /// <summary>
        /// When left out, Number defaults to 0 and BinaryData to null, which is what the two
        /// shorter event-args constructors rely on.
        /// </summary>
        public VPReadFileData(IVPBlockType blockType, ushort number = 0, byte[] binaryData = null)
        {
            // Stores the result of ToIVPBlockType on the given block's Type and IsVBlock; a null
            // blockType throws a NullReferenceException here.
            BlockType = blockType.Type.ToIVPBlockType(blockType.IsVBlock);
            Number = number;
            BinaryData = binaryData;
        }
    }
}
