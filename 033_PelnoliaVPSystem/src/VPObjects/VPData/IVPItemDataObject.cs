/*
 * Declares a persistent item data object. It holds content, definition and configuration parts,
 * item classification attributes, a data accessor and data manager, identity and relation links,
 * and name, image, status and a free Tag. It forms a tree through Parent and the observable
 * SubObjects, and offers Changes, UnionOfChilds and CountOfAllChilds over its children. Its
 * lifecycle runs through Init, saving, ReLoad and Dispose, and it can be cloned or bound to
 * another data source.
 */
using System;
using System.Collections.ObjectModel;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;
using static Pelnolia.VPSystem.VPManagement.VPAccessorDataContext;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    public interface IVPItemDataObject : IVPWriteableObject, IVPReadableObject, IDisposable
    {
        VPItemDataContent Data { get; set; }
        VPItemDataDefinition Definitions { get; }
        VPItemDataConfiguration Configurations { get; }
        bool HasCpu { get; }
        VPItemBaseTypeAttribute ItemBaseType { get; }
        VPItemCategoryAttribute ItemCategory { get; }
        VPItemClassAttribute ItemClass { get; }
        VPItemGroupAttribute ItemGroup { get; }
        VPItemSortAttribute ItemSort { get; }
        VPItemTypeAttribute ItemType { get; }
        IVPDataAccessor Accessor { get; set; }
        IVPDataManagement DataManager { get; set; }

        /// <summary>
        /// Data, owner and parent relations each appear twice, as a Guid and as an Int32 link.
        /// </summary>
        Guid DataGuid { get; set; }
        Int32 DataLink { get; set; }

        Guid OwnerId { get; set; }
        Int32 OwnerLink { get; set; }

        Guid ParentId { get; set; }
        Int32 ParentLink { get; set; }

        string Name { get; set; }

        string Image { get; set; }

        Object OwnerItem { get; set; }

        ObservableCollection<IVPItemDataObject> SubObjects { get; }

        Int32 BaseLink { get; set; }

        Int32 TemplateItemLink { get; set; }

        Int32 DataTemplateLink { get; set; }

        Guid DataTemplateGuid { get; set; }

        EVPItemStatus Status { get; set; }

        object Tag { get; set; }

        IVPItemDataObject Parent { get; set; }

        bool Init();

        bool Init(int subObjectLevel);

        /// <summary>
        /// Marked obsolete; the attribute text directs callers to save over a strategy provider, as
        /// SaveFromStrategy does.
        /// </summary>
        [Obsolete("Use save over strategy provider!")]
        bool Save();

        bool SaveFromStrategy();

        void ReLoad();

        void InitObjectAttribut();

        /// <summary>
        /// By default the subitems move to the target data context as well; pass false to leave
        /// them in place.
        /// </summary>
        VPItemDataObject Clone(EVPDataSourceBaseContext targetDataContext, Boolean changeDatacontextSubitems = true);

        VPItemDataObject Clone();

        bool DataSourceChange(EVPBindingType newDataSource);

        bool DataSourceChange(Guid connectorId, EVPBindingType newDataSource);

        /// <summary>
        /// The constraint limits the source list to VPItem-derived types.
        /// </summary>
        bool Validate<TObjectType>(System.Collections.Generic.IEnumerable<TObjectType> sourceList) where TObjectType : VPItem;

        string GetObjectPath();

        void SetAccessorRecursive(IVPDataAccessor accessor);

        System.Collections.Generic.IEnumerable<IVPItemDataObject> Changes();

        System.Collections.Generic.IEnumerable<IVPItemDataObject> UnionOfChilds();

        int CountOfAllChilds();
    }
}
