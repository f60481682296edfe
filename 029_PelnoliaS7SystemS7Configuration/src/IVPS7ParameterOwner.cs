/*
 * Owner contract shared by parameters, through their Owner, and by groups, which extend it: XML
 * definition, parameter start index, byte stream, lookup by identifier and a value-change
 * callback.
 */
using System.Xml.Linq;

namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7ParameterOwner
    {
        System.Xml.Linq.XContainer Definition { get; set; }
        int ParameterStartIndex { get; }
        byte[] Stream { get; set; }

        IVPS7Parameter this[int parameterIdentifier] { get; }

        void OnChangedParamValue(IVPS7ParameterValue parameterValue);
    }
}
