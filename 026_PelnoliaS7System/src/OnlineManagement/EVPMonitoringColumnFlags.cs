namespace Pelnolia.S7System.OnlineManagement
{
    #region Using Directives

    using System;

    #endregion Using Directives

    /// <summary>
    /// Flags indicating the monitoring columns a project as to display.
    /// </summary>
    [FlagsAttribute]
    public enum EVPMonitoringColumnFlags : ushort
    {
        /// <summary>
        /// Each column takes one bit, so several columns combine with bitwise OR; ushort leaves
        /// room for up to 16 flags.
        /// </summary>
        Vke = 1 << 0,

        Sta = 1 << 1,

        Statuswort = 1 << 2,

        Akku1 = 1 << 3,

        Akku2 = 1 << 4,

        AdressRegister1 = 1 << 5,

        AdressRegister2 = 1 << 6,

        DbRegister1 = 1 << 7,

        DbRegister2 = 1 << 8,

        Indirect = 1 << 9,

        /// <summary>
        /// Standard is a flag of its own and not a mix of the other bits.
        /// </summary>
        Standard = 1 << 10
    }
}
