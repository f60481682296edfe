/*
 * Contract for a block owning parameter groups: an XML definition and a value-change callback.
 */
namespace Pelnolia.S7System.S7Configuration
{
    public interface IVPS7BlockParameterGroupOwner
    {
        System.Xml.Linq.XContainer Definition { get; set; }

        void OnChangedParamValue(IVPS7ParameterValue parameterValue);
    }
}
