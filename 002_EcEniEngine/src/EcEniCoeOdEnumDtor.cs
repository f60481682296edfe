using System.Collections.Generic;

namespace EcEniEngine
{
    /// <summary>
    /// The named values of an enum entry.
    /// </summary>
    public class EcEniCoeOdEnumDtor
    {
        public EcEniCoeOdEnumDtor()
        {
            Constants = new List<EcEniCoeOdEnumConstant>();
        }

        public string Name { get; set; }
        public List<EcEniCoeOdEnumConstant> Constants { get; private set; }
    }
}
