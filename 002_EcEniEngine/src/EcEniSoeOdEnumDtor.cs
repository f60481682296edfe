using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// The named values of an enum parameter.
    /// </summary>
    public class EcEniSoeOdEnumDtor
    {
        public EcEniSoeOdEnumDtor()
        {
            Constants = new List<EcEniSoeOdEnumConstant>();
        }

        public string Name { get; set; }
        public List<EcEniSoeOdEnumConstant> Constants { get; private set; }
    }
}
