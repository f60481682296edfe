using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// Data types of an object dictionary by name.
    /// </summary>
    public class EcInfoOdDataTypeMap : Dictionary<string, EcInfoOdDataType>
    {
    }
}
