using System;
using System.Collections.Generic;
using System.Linq;


using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;

using Pelnolia.VPSystem.VPObjects.VPFactories;
using Pelnolia.VPSystem.VPObjects.VPData.Values;

using Pelnolia.VPSystem.VPManagement.Extension;

using Pelnolia.VPSystem.VPFunctions;

using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// HardwareView device <see cref="VPItemDataObject"/>
    /// </summary>
    public class VPItemDataObjectComponent : VPItemDataObject
    {
        /// <summary>
        /// Sentinel written into a result row's Link. It marks a row that was already created out
        /// of order as a parent, so it is skipped when the loop reaches it.
        /// </summary>
        public const int ChildAlreadyProcessedIndicator = -666;

        /// <summary>
        /// Gets or sets the value of DataGuid
        /// </summary>
        public override Guid DataGuid
        {
            get
            {
                return this.ItemData.GetGuidValue("id");
            }
            set
            {
                this.ItemData.SetValue("id", value);

                // Children are owned by this component, so a new id is passed to them as their
                // OwnerId.
                foreach (var child in this.SubObjects.Where(item => item.Status != EVPItemStatus.Disposed))
                {
                    child.OwnerId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of DataLink
        /// </summary>
        public override int DataLink
        {
            get
            {
                return this.ItemData.GetValue<int>("link");
            }
            set
            {
                this.ItemData.SetValue("link", value);

                // A new link is passed to the children as their OwnerLink for the same reason.
                foreach (var child in this.SubObjects.Where(item => item.Status != EVPItemStatus.Disposed))
                {
                    child.OwnerLink = value;
                }
            }
        }


        /// <summary>
        /// This property is a instance of the last parentitem object
        /// </summary>
        private VPItemDataObject LastParent { get; set; }

        #region ----------   Constructors   ----------

        public VPItemDataObjectComponent()
            : base()
        {
        }

        /// <summary>
        /// Creates a instance of <see cref="VPItemDataObjectComponent"/> using a predefined content
        /// </summary>
        /// <param name="manager">Data manager</param>
        /// <param name="accessor">Data accessor</param>
        /// <param name="id">Data link</param>
        public VPItemDataObjectComponent(IVPDataManagement manager, IVPDataAccessor accessor, int id)
            : base(manager, accessor, id)
        {
        }


        /// <summary>
        /// Creates a instance of <see cref="VPItemDataObjectComponent"/> using a predefined content
        /// </summary>
        /// <param name="manager">Data manager</param>
        /// <param name="accessor">Data accessor</param>
        /// <param name="id">Data link</param>
        public VPItemDataObjectComponent(IVPDataManagement manager, IVPDataAccessor accessor, Guid id)
            : base(manager, accessor, id)
        {
        }

        #endregion ----------   Constructors   ----------

        /// <inheritdoc />
        public override bool Init(int subObjectLevel)
        {
            if (Init())
            {
                if (subObjectLevel != 0)
                    InitSubData(subObjectLevel);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Loads every element under this component in one query, then rebuilds the hierarchy from
        /// each row's parent link.
        /// </summary>
        internal override void InitSubData(int subObjectLevel)
        {
            // Clears the children first, so a reload does not add duplicates.
            this.SubObjects.Clear();
            this.LastParent = null;

            int link = this.DataLink;

            // Link 0 has no stored children to query.
            if (link == 0)
                return;

            //Exit if required parameter are not initialized
            if (this.DataManager == null || this.Accessor == null)
                return;

            //Initialize defaults
            var nextAccessorLevel = this.Accessor.DataSource.CreateAccessor(VPAccessorDataContext.EVPDataSourceBaseContext.Element);

            //Get sub objects
            List<IVPResultTreeChildSelection> subList = this.DataManager.GetTreeSubObjectList(
                nextAccessorLevel,
                link,
                -1,  //On default we want to catch all elements using type 'element', because we have sort the hierarchy on a next step!
                0, //Always zero, because the template is not visible through a component (configuration item)
                this);

            if (subList == null)
                return;

            if (subList.Count <= 0)
                return;

            // Passes a copy of the list. Link changes made on rows during recursion still show in
            // both, because the rows are shared references.
            subList.ForEach(child =>
            {
                //Create first order children
                AddSubItem(child, nextAccessorLevel, subList.ToList());
            });
        }

        /// <inheritdoc />
        protected override bool SaveChilds()
        {
            foreach (IVPItemDataObject subObject in this.SubObjects)
            {
                // Only element children are reassigned to this component. Other child types keep
                // their own owner.
                if (subObject is VPItemDataObjectElement)
                {
                    subObject.OwnerId = DataGuid;
                    subObject.OwnerLink = DataLink;
                }

                // Stops at the first failed child and passes its exception up.
                if (!subObject.SaveFromStrategy())
                {
                    this.Accessor.AccessorException = subObject.Accessor.AccessorException;
                    this.ItemUiOwner?.SetObjectSaveFailed(subObject.Accessor.AccessorException);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Defines a sub item
        /// </summary>
        private void AddSubItem(IVPResultTreeChildSelection child,
                                IVPDataAccessor nextAccessorLevel,
                                List<IVPResultTreeChildSelection> resultSet)
        {
            //CREATE CHILD SKIP ONCE !!!
            if (child.Link == ChildAlreadyProcessedIndicator)
                return;

            VPItemDataObject obj = VPItemDataObjectFactory.Instance.CreateDataObject(this.DataManager, nextAccessorLevel, child.Id);
            obj.DataLink = child.Link;
            obj.Name = child.Name;
            obj.Image = child.Icon == null ? null : child.Icon.ToArray().ConvertToString();
            obj.Tag = child.Tag;

            obj.ItemClass.Value = child.Class;
            obj.ItemBaseType.Value = child.BaseType;
            obj.ItemType.Value = child.Type;
            obj.ItemCategory.Value = child.Category;
            obj.ItemGroup.Value = child.Group;

            obj.TemplateItemLink = this.TemplateItemLink;
            // Unlike the element loader, the owner item is this component itself.
            obj.OwnerItem = this;

            obj.DataTemplateLink = child.DataTemplateLink;
            obj.DataTemplateGuid = child.DataTemplateGuid;

            // LastParent carries over between rows. This component is the starting point and the
            // fallback.
            if (LastParent == null)
                LastParent = this;

            //If item contains a parent pointer which is differ from lastparent create
            if (child.ParentId != Guid.Empty && LastParent.DataGuid != child.ParentId && LastParent.DataTemplateGuid != child.ParentId)
            {
                // Looks up the parent among the objects already created.
                LastParent = GetParent(child.ParentId);

                //Parent not found by message, because of unsorted data
                if (LastParent == null)
                {
                    //Search in result set, because it is not khown until the current point of time
                    IVPResultTreeChildSelection potentialParent = resultSet.FirstOrDefault(rs => rs.Link == child.ParentLink);

                    // The parent row may come later in the result. It is created now, which can
                    // recurse further up the chain, and then the lookup is tried again.
                    if (potentialParent != null)
                    {
                        //Create parent item manually
                        AddSubItem(potentialParent, nextAccessorLevel, resultSet);
                        // Set after the recursive call, so the parent is created before its row is
                        // marked and then skipped by the outer loop.
                        potentialParent.Link = ChildAlreadyProcessedIndicator; //Mark as already processed to prevent duplication

                        //Cross finger and hope this time	
                        LastParent = GetParent(child.ParentId);
                    }
                }
            }

            // If the parent is still not found, the row is attached directly to this component.
            if (LastParent == null)
                LastParent = this;

            // The first templated row under a parent with BaseLink 0 becomes the base, and its own
            // link is used. Otherwise the parent's BaseLink is inherited.
            if (LastParent.BaseLink == 0 && child.DataTemplateLink > 0)
            {
                obj.BaseLink = child.Link;
            }
            else
            {
                obj.BaseLink = LastParent.BaseLink;

            }

            obj.Parent = LastParent;

            // Element-level accessors give the child this component as owner, matching SaveChilds.
            if (nextAccessorLevel.Context == VPAccessorDataContext.EVPDataSourceBaseContext.Element ||
                nextAccessorLevel.Context == VPAccessorDataContext.EVPDataSourceBaseContext.ElementTemplate ||
                nextAccessorLevel.Context == VPAccessorDataContext.EVPDataSourceBaseContext.ElementGroup) //did the redefine the dataguid
            {
                obj.OwnerId = DataGuid;
                obj.OwnerLink = DataLink;
            }

            // Marked Current after setup, so loading does not count as a change.
            obj.Status = EVPItemStatus.Current;
            // Added to the resolved parent, which builds the nested tree.
            this.LastParent.SubObjects.Add(obj);
        }

    }
}
