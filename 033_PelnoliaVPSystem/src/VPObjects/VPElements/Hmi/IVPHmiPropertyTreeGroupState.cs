/*
 * Tracks which property-tree group elements exist and whether each is expanded, keyed by an SVG id
 * and a group type name; removal takes only the SVG id.
 */
namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiPropertyTreeGroupState
    {
        bool CheckIfPropertyTreeGroupElementExist(string svgId, string groupTypeName);
        bool IsPropertyTreeGroupElementExpanded(string svgId, string groupTypeName);
        void InsertElementToPropertyTreeGroupElements(string svgId, string groupTypeName, bool isExpanded);
        void RemoveElementFromPropertyTreeGroupElements (string svgId);
    }
}
