using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// LINQ to SQL column mapping shared by result child rows. Each row carries an int link and a
    /// Guid id. Storage names the backing field the mapper writes to, so implementing classes must
    /// declare fields with exactly these names.
    /// </summary>
    public interface IVPResultChildSelection
    {
        #region Child data members

        /// <summary>
        /// Integer key of the child row. Its column name is child_id, not link, so queries must use
        /// the column name.
        /// </summary>
        [Column(Name = "child_id", Storage = "_childId", DbType = "Int NOT NULL")]
        int Link { get; set; }

        /// <summary>
        /// Guid identity of the child. It is NOT NULL, so every row needs a Guid.
        /// </summary>
        [Column(Name = "child_guid", Storage = "_childGuid", DbType = "UniqueIdentifier NOT NULL")]
        Guid Id { get; set; }

        #endregion
    }

    /// <summary>
    /// Tree variant of a result child. It adds the parent reference and the catalog data needed to
    /// build tree nodes.
    /// </summary>
    public interface IVPResultTreeChildSelection : IVPResultChildSelection
    {
        #region Child data members

        /// <summary>
        /// Integer link to the parent row. Its DbType is NOT NULL, so root rows still need a value
        /// here.
        /// </summary>
        [Column(Name = "child_parent", Storage = "_childParent", DbType = "Int NOT NULL")]
        int ParentLink { get; set; }

        /// <summary>
        /// The only parent column without NOT NULL, unlike ParentLink. The property itself is a
        /// non-nullable Guid.
        /// </summary>
        [Column(Name = "child_parent_guid", Storage = "_childParentGuid", DbType = "UniqueIdentifier")]
        Guid ParentId { get; set; }

        /// <summary>
        /// The name, template name and order number columns are limited to 255 characters and may
        /// not be NULL.
        /// </summary>
        [Column(Name = "child_name", Storage = "_childName", DbType = "NVarChar(255) NOT NULL")]
        string Name { get; set; }

        [Column(Name = "child_templ_name", Storage = "_childTemplName", DbType = "NVarChar(255) NOT NULL")]
        string TemplateName { get; set; }

        [Column(Name = "child_order_no", Storage = "_childOrderNumber", DbType = "NVarChar(255) NOT NULL")]
        string OrderNumber { get; set; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        [Column(Name = "child_icon", Storage = "_childIcon", DbType = "VarBinary(MAX)")]
        Binary Icon { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        [Column(Name = "child_picture", Storage = "_childPicture", DbType = "VarBinary(MAX)")]
        Binary Picture { get; set; }


        /// <summary>
        /// Gets the item class
        /// </summary>
        /// <value>
        /// item class
        /// </value>
        [Column(Name = "class", Storage = "_class", DbType = "NVarChar(100) NOT NULL")]
        string Class { get; set; }

        /// <summary>
        /// Gets the derived base type.
        /// </summary>
        /// <value>
        /// The derived base type.
        /// </value>
        [Column(Name = "base_type", Storage = "_baseType", DbType = "NVarChar(100) NOT NULL")]
        string BaseType { get; set; }

        /// <summary>
        /// Gets the derived type.
        /// </summary>
        /// <value>
        /// The derived type.
        /// </value>
        [Column(Name = "type", Storage = "_type", DbType = "NVarChar(100) NOT NULL")]
        string Type { get; set; }

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        [Column(Name = "category", Storage = "_category", DbType = "NVarChar(100) NOT NULL")]
        string Category { get; set; }

        /// <summary>
        /// Gets the group.
        /// </summary>
        /// <value>
        /// The item derived group.
        /// </value>
        [Column(Name = "group", Storage = "_group", DbType = "NVarChar(100) NOT NULL")]
        string Group { get; set; }

        /// <summary>
        /// Gets the sort.
        /// </summary>
        /// <value>
        /// The sort.
        /// </value>
        [Column(Name = "sort", Storage = "_sort", DbType = "NVarChar(100) NOT NULL")]
        string Sort { get; set; }

        /// <summary>
        /// Gets the item derived id.
        /// </summary>
        /// <value>
        /// The item derived id.
        /// </value>
        [Column(Name = "data_template_link", Storage = "_itemDerivedLink", DbType = "Int NOT NULL")]
        int DataTemplateLink { get; set; }

        /// <summary>
        /// Gets the item derived guid.
        /// </summary>
        /// <value>
        /// The item derived guid.
        /// </value>
        [Column(Name = "data_template_guid", Storage = "_itemDerivedGuid", DbType = "UniqueIdentifier NOT NULL")]
        Guid DataTemplateGuid { get; set; }

        /// <summary>
        /// Gets and sets the device catalog description
        /// </summary>
        [Column(Name = "device_catalogDescription", Storage = "_device_catalogDescription", DbType = "XML")]
        XElement DeviceCatalogDescription { get; set; }

        #endregion

        #region For TreeView Childs

        /// <summary>
        /// Not mapped to a column. It holds the tree view control's own cached object for this
        /// child.
        /// </summary>
        object Tag { get; set; } //wird benötigt zum Caching im TreeViewControl

        #endregion
    }
}
