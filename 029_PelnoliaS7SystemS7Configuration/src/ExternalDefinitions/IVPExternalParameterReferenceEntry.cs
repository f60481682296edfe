/*
 * Pairs a reference number with an offset; both are settable.
 */
namespace Pelnolia.S7System.S7Configuration.ExternalDefinitions
{
    public interface IVPExternalParameterReferenceEntry
    {
        int Number { get; set; }

        int Offset { get; set; }
    }
}
