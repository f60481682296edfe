/*
 * Bit flags that qualify a data item's TypeCode, such as Guid on a string. Scalar through
 * Undef0X80 each take one bit and combine with bitwise or.
 */
using System;
using System.Runtime.Serialization;

namespace Pelnolia.Diagnostic.Server.Contract.Types.Enumeration
{
    [DataContract(Name = "DataValueSubTypeCode"),
    Flags]
    public enum EVPDataValueSubTypeCodeEnum
    {
        [EnumMember] Scalar = 0x00000001,
        [EnumMember] Array = 0x00000002,
        [EnumMember] TimeSpan = 0x00000004,
        [EnumMember] DateTime = 0x00000008,
        [EnumMember] Guid = 0x00000010,
        [EnumMember] VapJobType = 0x00000020,
        [EnumMember] Undef0X40 = 0x00000040,
        [EnumMember] Undef0X80 = 0x00000080,
        /// <summary>
        /// 0x01 | 0x80 gives 0x81.
        /// </summary>
        [EnumMember] MoreToBeDefineHere = Scalar | Undef0X80,
    }
}
