namespace Pelnolia.VPSystem.VPObjects.Bus
{
    /// <summary>
    /// Describes the access type of an address.
    /// </summary>
    public enum EVPAccessType
    {
        /// <summary>
        /// Input address.
        /// </summary>
        Input = 0,

        /// <summary>
        /// Output address.
        /// </summary>
        Output = 1,

        /// <summary>
        /// Diagnostic address.
        /// </summary>
        Diagnostic = 2,

        // Names the S7 address manager uses.
        InputAccess = Input,
        OutputAccess = Output,

        // Names the PROFINET model uses: read/incoming is the input side, write/outgoing the
        // output side of the controller.
        Read = Input,
        Write = Output,
        Incoming = Input,
        Outgoing = Output,
        PROCESS_INPUT = Input,
        PROCESS_OUTPUT = Output,
    }
}
