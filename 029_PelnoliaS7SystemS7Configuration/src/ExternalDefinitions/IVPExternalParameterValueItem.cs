using System.Collections.Generic;

namespace Pelnolia.S7System.S7Configuration.ExternalDefinitions
{
    public interface IVPExternalParameterValueItem
    {
        // Value Item

        // up to (SE) V5.3
        string Id { get; set; }

        // from (SE) V5.4
        string HelpTextId { get; set; }

        string HelpText { get; }

        List<IVPExternalParameterValueAssign> Assignments { get; set; }
    }
}
