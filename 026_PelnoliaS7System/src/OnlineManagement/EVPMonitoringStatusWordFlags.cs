namespace Pelnolia.S7System.OnlineManagement
{
    #region Using Directives


    #endregion Using Directives

    /// <summary>
    /// Monitoring flags describing the different statuses of the PLC.
    /// </summary>
    public enum EVPMonitoringStatusWordFlags
    {
        /// <summary>
        /// Values are bit positions in the status word, not masks; use 1 &lt;&lt; value to test a
        /// bit.
        /// </summary>
        Er = 0,

        Vke = 1,

        Sta = 2,

        Or = 3,

        Os = 4,

        Ov = 5,

        A0 = 6,

        A1 = 7,

        /// <summary>
        /// Bie is the highest bit position, 8.
        /// </summary>
        Bie = 8,
    }
}
