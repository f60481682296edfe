namespace Pelnolia.Fieldbus.EtherCAT.Addon
{
    //*********************************************************************
    /// <summary>
    /// Klasse VPEaAddresses
    /// </summary>
    //*********************************************************************
    public sealed class VPEaAddresses
    {
        private long _inputAddressBegin;
        //*********************************************************************
        /// <summary>
        /// Adresse des Diagnoseslots.
        /// </summary>
        //*********************************************************************
        public long DiagnosticAddress;
        //*********************************************************************
        /// <summary>
        /// Gets or sets the number der Station
        /// </summary>
        /// <value>The slot number.</value>
        //*********************************************************************
        public int SlotNumber { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the modul address type.
        /// </summary>
        /// <value>The type of the address.</value>
        //*********************************************************************
        public EVPVpeaAddressTypes AddressType { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the input address begin.
        /// </summary>
        /// <value>The input address begin.</value>
        //*********************************************************************
        public long InputAddressBegin
        {
            get { return _inputAddressBegin; }
            set
            {
                // Moving the input start keeps the current input span: the end shifts by the same
                // amount. Setting InputAddressEnd afterwards overrides this.
                var oldInputSize = InputAddressEnd - _inputAddressBegin;

                _inputAddressBegin = value;
                InputAddressEnd = _inputAddressBegin + oldInputSize;
            }
        }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the input address end.
        /// </summary>
        /// <value>The input address end.</value>
        //*********************************************************************
        public long InputAddressEnd { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the output address begin.
        /// </summary>
        /// <value>The output address begin.</value>
        //*********************************************************************
        public long OutputAddressBegin { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the output address end.
        /// </summary>
        /// <value>The output address end.</value>
        //*********************************************************************
        public long OutputAddressEnd { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the size of the input address.
        /// </summary>
        /// <value>The size of the input address.</value>
        //*********************************************************************
        public long InputAddressSize { get; set; }
        //*********************************************************************
        /// <summary>
        /// Gets or sets the size of the output address.
        /// </summary>
        /// <value>The size of the output address.</value>
        //*********************************************************************
        public long OutputAddressSize { get; set; }
        //*********************************************************************
        /// <summary>
        /// Klasse EVPVpeaAddressTypes
        /// </summary>
        //*********************************************************************
        public enum EVPVpeaAddressTypes
        {
            Input,
            Output,
            Diagnostic
        }

    }
}
