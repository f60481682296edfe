using System.Collections.Generic;
using System.Data.Linq;
using System.Xml.Linq;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Parameter row. Value holds binary data, XValue holds XML, and Items is a get-only list, so
    /// entries are added to it instead of replacing it.
    /// </summary>
    public interface IVPDataParameter : IVPDataBaseInfo, IVPCreatableDataSourceObject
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
        Binary Value { get; set; }
        /// <summary>
        /// Gets or sets the X value.
        /// </summary>
        /// <value>The X value.</value>
        XElement XValue{get;set;}
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>The items.</value>
        List<IVPDataParameterItem> Items {get;} 
    }
}
