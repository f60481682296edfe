using System.Data.Linq;
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Attribute row of a data object. Value holds the plain value and XValue the XML form;
    /// ValueType is an integer type code, and ParentContext is an integer that points to the owning
    /// context.
    /// </summary>
    public interface IVPDataAttribut : IVPDataBaseInfo, IVPCreatableMappingObject
    {
        /// <summary>
        /// Gets or sets the type of the value.
        /// </summary>
        /// <value>The type of the value.</value>
        int ValueType{get;set;}

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        object Value { get; set; }

        /// <summary>
        /// Gets or sets the X value.
        /// </summary>
        /// <value>The X value.</value>
        XElement XValue{get;set;}

        /// <summary>
        /// Gets or sets the parent context.
        /// </summary>
        /// <value>The parent context.</value>
        int ParentContext{get;set;}
    }
}
