/*
 * A list of configuration nodes that adds lookups by node, by name, or by an attribute name and
 * value pair, each returning only whether a match exists.
 */
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPManagement.ConfigurationsManagement
{
    public interface IVPConfigurationNodeCollection : IList<IVPConfigurationNode>
    {
        #region Public Methods

        void Add(IVPConfigurationNode node);
        bool Exists(IVPConfigurationNode nodeContent);
        bool Exists(string nodeName);
        bool Exists(string attribName, string value);

        #endregion //Public Methods
    }
}
