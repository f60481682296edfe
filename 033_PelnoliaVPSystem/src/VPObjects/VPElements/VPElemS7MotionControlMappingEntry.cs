using System;
using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    /// <summary>
    /// Class: VPElemS7MotionControlMappingEntry.
    /// </summary>
    /// <seealso cref="VPSystem.VPObject" />
    /// <seealso cref="VPSystem.VPObjects.VPElements.IVPElemS7MotionControlMappingEntry" />
    public class VPElemS7MotionControlMappingEntry : VPObject, IVPElemS7MotionControlMappingEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPElemS7MotionControlMappingEntry"/> class.
        /// </summary>
        public VPElemS7MotionControlMappingEntry()
        {
            // Placeholder caption shown by Info when both the address and the name are empty.
            UiCaption = "--:";
            UiVisible = false;
        }

        private string _uiCaption;
        private uint _mappingS7AddressOffset;

        /// <summary>
        /// Gets or sets the IP variable name.
        /// </summary>
        /// <value>
        /// The IP variable name.
        /// </value>
        public string MappingEntryName { get; set; }

        /// <summary>
        /// Gets or sets the S7 variable address.
        /// </summary>
        /// <value>
        /// The S7 variable address.
        /// </value>
        public string MappingS7Address { get; set; }

        /// <summary>
        /// Gets or sets the lenght of the IP variable in bytes.
        /// </summary>
        /// <value>
        /// The mapping byte length.
        /// </value>
        public uint MappingByteLenght { get; set; }

        /// <summary>
        /// Gets an information string concatenating the <see cref="MappingS7Address"/> and the <see cref="MappingEntryName"/>.
        /// </summary>
        /// <value>
        /// The information as <see cref="string"/>.
        /// </value>
        public string Info
        {
            get
            {
                // Falls back to UiCaption only when both parts are empty. If just one part is set,
                // the result still contains " : ".
                if (String.IsNullOrEmpty(MappingS7Address) && String.IsNullOrEmpty(MappingEntryName)) return UiCaption;
                else return MappingS7Address + " : " + MappingEntryName;
            }
        }

        /// <summary>
        /// Gets or sets the mapping s7 address offset.
        /// </summary>
        /// <value>
        /// The mapping s7 address offset in IP-Bytes.
        /// </value>
        public uint MappingS7AddressOffset
        {
            get { return _mappingS7AddressOffset; }
            set { _mappingS7AddressOffset = value; }
        }

        /// <summary>
        /// Gets the UI caption.
        /// </summary>
        /// <value>
        /// The UI caption.
        /// </value>
        public string UiCaption { get => _uiCaption; set => _uiCaption = value; }

        /// <summary>
        /// Gets the UI visible.
        /// </summary>
        /// <value>
        /// The UI visibility.
        /// </value>
        public bool UiVisible { get; set; }
    }
}
