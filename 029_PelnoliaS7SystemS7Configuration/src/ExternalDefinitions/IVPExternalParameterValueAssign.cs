/*
 * One value assignment: a settable text id and raw content, plus a read-only text.
 */
namespace Pelnolia.S7System.S7Configuration.ExternalDefinitions
{
    public interface IVPExternalParameterValueAssign
    {
        // Assign TEXT-REF
        string TextId { get; set; }

        string Text { get; }
        string RawContent { get; set; }
    }
}
