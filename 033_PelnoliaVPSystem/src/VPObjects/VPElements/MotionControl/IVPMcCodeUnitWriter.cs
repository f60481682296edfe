/*
 * Builds XML for generated code: single variables, a container and a variables block. The two
 * SetValue overloads differ in return type and argument order.
 */
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPObjects.VPElements.MotionControl
{
    public interface IVPMcCodeUnitWriter
    {
        bool ChangeFlag { get; set; }
        XElement CreateVariable(string name, string dataType, string defaultValue, string comment, XElement xDefinitionNode = null);
        XElement CreateXmlContainer();
        XElement CreateVariables(XElement varNode);
        bool SetValue(object variable, string entryName, object newValue);
        void SetValue(object variable, object newValue, string entryName);
    }
}
