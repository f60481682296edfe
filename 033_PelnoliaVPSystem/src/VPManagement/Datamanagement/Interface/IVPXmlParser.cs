/*
 * Reads solution and project structure from an XDocument. It checks for both nodes and returns the
 * solution node or the root. It also reads an attribute from any XContainer.
 */
using System.Xml.Linq;
namespace Pelnolia.VPSystem.VPManagement.Datamanagement.Interface
{
    public interface IVPXmlParser
    {
        #region Concrete Methods

        bool ExistsSolutionNode(XDocument xSource);
        bool ExistsProjectNode(XDocument xSource);
        XElement SolutionNode(XDocument xSource);
        XElement Root(XDocument xSource);
        string GetXmlElementObjectDataAttribut(XContainer srcNode, string attrib);
        #endregion Concrete Methods
    }
}
