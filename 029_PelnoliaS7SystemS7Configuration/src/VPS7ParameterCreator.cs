/*
 * Static helpers that create empty parameter groups, parameters and parameter values, passing null
 * for the XML source; the casts on null pick which constructor overload is called.
 */
using System.Xml.Linq;
using Pelnolia.S7System.S7Configuration.Implementations;

namespace Pelnolia.S7System.S7Configuration
{
    public class VPS7ParameterCreator
    {
        public static IVPS7ParameterGroup CreateParameterGroup()
        {
            return new VPS7ParameterGroup(null, (XContainer) null);
        }

        public static IVPS7Parameter CreateParameter(IVPS7ParameterOwner owner)
        {
            return new VPS7Parameter(owner);
        }

        public static IVPS7ParameterValue CreateParameterValue()
        {
            return new VPS7ParameterValue((XNode) null, null);
        }
    }
}
