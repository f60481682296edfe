using System;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// The base dates of the S7 time formats: DATE and DATE_AND_TIME count from 1990-01-01, block
    /// time stamps from 1984-01-01.
    /// </summary>
    public static class VPBaseDateTimestamps
    {
        /// <summary>
        /// 1990-01-01, the first day of DATE and DATE_AND_TIME.
        /// </summary>
        public static readonly DateTime TimeStampBase90 = new DateTime(1990, 1, 1);

        public static readonly DateTime S7TimestampBase90Instance = TimeStampBase90;

        /// <summary>
        /// The last moment of DATE_AND_TIME: 2089-12-31 23:59:59.999.
        /// </summary>
        public static readonly DateTime TimeStampS7Max = new DateTime(2089, 12, 31, 23, 59, 59, 999);

        public static readonly DateTime S7TimestampBase90MaxInstance = TimeStampS7Max;

        /// <summary>
        /// 1984-01-01 (UTC), the base of the time stamps in block headers.
        /// </summary>
        public static readonly DateTime TimeStampBase84 = new DateTime(1984, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static readonly DateTime S7TimestampBase84Instance = TimeStampBase84;
    }
}
