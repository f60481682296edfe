/*
 * Describes one configuration node as a named element holding its XML in XData, child Nodes and a
 * string-keyed attribute map. ExtractNode takes a whole XDocument and reports success as a bool.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement
{
    public interface IVPConfigurationNode
    {
        #region Properties

        XNode XData { get; set; }
        string Name { get; set; }
        IVPConfigurationNodeCollection Nodes { get; }
        IDictionary<string, object> Attributes { get; }

        #endregion //Properties

        #region Public Methods

        bool ExtractNode(XDocument xdata);

        #endregion //Public Methods
    }
}
