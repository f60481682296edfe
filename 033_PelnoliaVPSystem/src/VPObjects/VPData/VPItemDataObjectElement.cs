/*
 * Loads an element item together with its tree of sub objects, and saves it with owner and parent
 * references filled in first. Init reads the item and, for a nonzero level, InitSubData asks the
 * data manager for the child rows of its link, or of its base link when it is based on a template.
 * AddSubItem then builds one data object per row, hangs it under the most recently found parent
 * held in LastParent, and recurses while levels remain. Before saving, an empty owner is taken
 * from the parent or the owning UI item, and SaveChilds stamps this element's guid and link into
 * each child as its parent before saving that child. Owner changes are passed on to every sub
 * object that is not disposed.
 */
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
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPException;

namespace Pelnolia.VPSystem.VPObjects.VPData
{
    /// <summary>
    /// HardwareView Element item
    /// </summary>
    public class VPItemDataObjectElement : VPItemDataObject
    {
        /// <summary>
        /// While true, the Status setter drops every assignment, so the status stays frozen.
        /// Nothing in this class sets the flag.
        /// </summary>
        internal bool LockStateChange { get; set; }
        /// <inheritdoc />
        public override EVPItemStatus Status
        {
            get
            {
                return base.Status;
            }

            set
            {
                // Returns silently, so a caller cannot tell that the assignment was ignored.
                if (LockStateChange)
                    return;
                base.Status = value;
            }
        }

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
                // Setting the id does not touch the children. They receive owner values only
                // through the OwnerId and OwnerLink setters below.
                this.ItemData.SetValue("id", value);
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
            }
        }

        /// <summary>
        /// Gets or sets the value of OwnerId
        /// </summary>
        public override Guid OwnerId
        {
            get
            {
                return base.OwnerId;
            }
            set
            {
                base.OwnerId = value;
                // Each child's own setter may pass the value further down, so one assignment
                // cascades through all nested elements that are not disposed.
                foreach (var child in this.SubObjects.Where(item => item.Status != EVPItemStatus.Disposed))
                {
                    child.OwnerId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of OwnerLink
        /// </summary>
        public override int OwnerLink
        {
            get
            {
                return base.OwnerLink;
            }
            set
            {
                base.OwnerLink = value;
                // Works like OwnerId: disposed children are skipped, and the others forward the
                // link to their own children.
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

        public VPItemDataObjectElement()
            : base()
        {
        }

        public VPItemDataObjectElement(IVPDataManagement manager, IVPDataAccessor accessor, int id)
            : base(manager, accessor, id)
        {
        }

        public VPItemDataObjectElement(IVPDataManagement manager, IVPDataAccessor accessor, Guid id)
            : base(manager, accessor, id)
        {
        }

        #endregion ----------   Constructors   ----------


        /// <inheritdoc />
        [Obsolete("Use save over strategy provider!")]
        public override bool Save()
        {
            // The owner counts as missing when the guid is empty or the link is zero or negative.
            // A valid owner is kept as it is.
            if (OwnerId == Guid.Empty || OwnerLink <= 0)
            {
                if (Parent == null)
                {
                    // A missing Parent is taken from the owning UI item's owner data, but only
                    // when that data has the item class "element".
                    if (OwnerItem is IVPItem item && item.ItemOwner != null && item.ItemOwner.ItemData.ItemClass.Value == "element")
                    {
                        Parent = item.ItemOwner.ItemData;
                    }
                }

                if (Parent != null)
                {
                    OwnerId = Parent.OwnerId;
                    OwnerLink = Parent.OwnerLink;
                }
                else if (OwnerItem is IVPItem item && item.ItemOwner != null)
                {
                    // Without any parent, the owner values of the owning UI item's owner data are
                    // copied instead.
                    OwnerId = item.ItemOwner.ItemData.OwnerId;
                    OwnerLink = item.ItemOwner.ItemData.OwnerLink;
                }
            }

            // When neither source exists, the owner stays empty and the base save still runs.
            return base.Save();
        }

        /// <inheritdoc />
        public override bool SaveFromStrategy()
        {
            if (OwnerId == Guid.Empty || OwnerLink <= 0)
            {
                if (Parent == null)
                {
                    if (OwnerItem is IVPItem item && item.ItemOwner != null && item.ItemOwner.ItemData.ItemClass.Value == "element")
                    {
                        Parent = item.ItemOwner.ItemData;
                    }
                }

                if (Parent != null)
                {
                    OwnerId = Parent.OwnerId;
                    OwnerLink = Parent.OwnerLink;
                }
                else if (OwnerItem is IVPItem item && item.ItemOwner != null)
                {
                    // When the owning item is a component that sits directly under a device, the
                    // component itself is the owner. For device > component > element, the element
                    // gets the component's DataGuid and DataLink rather than the component's own
                    // owner values.
                    if (item.ItemOwner?.ItemData?.ItemClass.Value == "component" &&
                        item.ItemOwner?.ItemOwner?.ItemData?.ItemClass.Value == "device")
                    {
                        OwnerId = item.ItemOwner.ItemData.DataGuid;
                        OwnerLink = item.ItemOwner.ItemData.DataLink;
                    }
                    else
                    {
                        OwnerId = item.ItemOwner.ItemData.OwnerId;
                        OwnerLink = item.ItemOwner.ItemData.OwnerLink;
                    }
                }
            }

            return base.SaveFromStrategy();
        }

        /// <inheritdoc />
        protected override bool SaveChilds()
        {
            foreach (IVPItemDataObject subObject in this.SubObjects)
            {
                // The parent relation is rewritten on every save, so a child moved under this
                // element picks up its current guid and link.
                subObject.Parent = this;
                subObject.ParentId = this.DataGuid;
                subObject.ParentLink = this.DataLink;

                // A link of zero or less would give the child a parent link of zero or less, so
                // the save aborts. The check sits inside the loop, so an element without children
                // passes.
                if (DataLink <= 0)
                {
                    var msg = "----> CRITICAL DATA ERROR: We have a massive problem with the element hierarchy! (see following details)\n" +
                        MakeRelationErrorMsgDetail(subObject);

                    VPLoggingFunctions.Error(this, msg);
                    // Localized texts with fallback wording. The exception is stored and shown but
                    // not thrown.
                    var ex = new VPSystemException(this, "SaveChilds", VPGlobalLanguageManager.Instance
                        .GetText(7000045, "@Project can not be saved, because it's detected an system data error!"))
                    {
                        MessageDetail = VPGlobalLanguageManager.Instance
                        .GetText(7000046, "@Please export the opened project and contact the PELNOLIA Support.")
                    };

                    this.Accessor.AccessorException = ex;
                    this.ItemUiOwner?.SetObjectSaveFailed(ex);
                    ex.ShowError();
                    return false;

                }

                // The first failing child stops the loop, so later children stay unsaved. Its
                // accessor exception is copied up to this element.
                if (!subObject.SaveFromStrategy())
                {
                    this.Accessor.AccessorException = subObject.Accessor.AccessorException;
                    this.ItemUiOwner?.SetObjectSaveFailed(subObject.Accessor.AccessorException);
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public override bool Init(int subObjectLevel)
        {
            // A level of zero loads only this item. Any other value also loads sub objects.
            if (Init())
            {
                if (subObjectLevel != 0)
                    InitSubData(subObjectLevel);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns a readonly collection of sub objects and the current object
        /// </summary>
        public override IEnumerable<IVPItemDataObject> UnionOfChilds()
        {
            // Yields only this element and none of its sub objects.
            yield return this;
        }




        /// <inheritdoc />
        internal override void InitSubData(int subObjectLevel)
        {
            // Clearing the list and resetting LastParent makes a reload start from this element.
            // The level is then decremented, so Init(1) builds direct children only. A negative
            // level never reaches zero, so it loads every depth.
            this.SubObjects.Clear();
            this.LastParent = null;

            //Set next level
            subObjectLevel -= 1;

            //Initialize defaults
            int templateLink = this.DataTemplateLink;
            int link = this.DataLink;

            // For a template-based element, the rows are looked up by BaseLink instead of
            // DataLink, with the template link passed along.
            if (templateLink > 0 && this.BaseLink > 0)
            {
                link = this.BaseLink; //Template repesents as link 0, so we have to search it using the baselink
            }

            if (link == 0)
                return;

            //Exit if required parameter are not initialized
            if (this.DataManager == null || this.Accessor == null)
                return;

            //Get sub objects
            List<IVPResultTreeChildSelection> subList = this.DataManager.GetTreeSubObjectList(
                this.Accessor,
                0,
                link,
                templateLink,
                this);

            // A null or empty result leaves SubObjects empty. Rows are handled in list order,
            // which LastParent tracking relies on.
            if (subList?.Count > 0)
            {
                //Create first order children
                subList.ForEach(child => this.AddSubItem(child, subObjectLevel));
            }
        }



        /// <summary>
        /// Defines a sub item
        /// </summary>
        private void AddSubItem(IVPResultTreeChildSelection child, int subObjectLevel)
        {
            // Every child shares this element's manager and accessor.
            VPItemDataObject obj = VPItemDataObjectFactory.Instance.CreateDataObject(this.DataManager,
                                                                                     this.Accessor,
                                                                                     child.Id);
            obj.DataLink = child.Link;
            obj.Name = child.Name;

            // Without an icon, Image keeps whatever value the factory gave it.
            if (child.Icon != null)
                obj.Image = child.Icon.ToArray().ConvertToString();

            obj.Tag = child.Tag;

            obj.ItemClass.Value = child.Class;
            obj.ItemBaseType.Value = child.BaseType;
            obj.ItemType.Value = child.Type;
            obj.ItemCategory.Value = child.Category;
            obj.ItemGroup.Value = child.Group;

            obj.TemplateItemLink = this.TemplateItemLink;
            obj.DataTemplateLink = child.DataTemplateLink;
            obj.DataTemplateGuid = child.DataTemplateGuid;
            obj.OwnerItem = this.OwnerItem;

            // LastParent survives between calls, so consecutive rows with the same parent reuse it
            // without a lookup.
            if (LastParent == null)
                LastParent = this;

            // A lookup happens only when the row names a parent that matches LastParent neither by
            // guid nor by template guid. If GetParent finds nothing, the next check falls back to
            // this element.
            if (child.ParentId != Guid.Empty && LastParent.DataGuid != child.ParentId && LastParent.DataTemplateGuid != child.ParentId)
                LastParent = GetParent(child.ParentId);

            if (LastParent == null)
                LastParent = this;

            // Example: LastParent.BaseLink is 0, child DataTemplateLink is 5 and child Link is 42,
            // so BaseLink becomes 42. In every other case the child inherits LastParent's
            // BaseLink.
            obj.BaseLink = LastParent.BaseLink == 0 && child.DataTemplateLink > 0 ? child.Link : LastParent.BaseLink;
            obj.OwnerItem = this.OwnerItem;
            obj.Parent = LastParent;
            // The stored parentid and parentlink are copied from LastParent's own stored parent
            // values, not from LastParent's id and link.
            obj.ItemData.SetValue("parentid", LastParent.ItemData.GetGuidValue("parentid"));
            obj.ItemData.SetValue("parentlink", LastParent.ItemData.GetValue<int>("parentlink"));
            // The owner is set before recursion, so grandchildren inherit it through the same
            // path.
            obj.OwnerId = LastParent.OwnerId;
            obj.OwnerLink = LastParent.OwnerLink;

            // The object loads its own sub data before it is marked current and added.
            if (subObjectLevel != 0)
                obj.InitSubData(subObjectLevel);

            obj.Status = EVPItemStatus.Current;

            // The object goes into LastParent's list, which may be a nested element rather than
            // this one.
            this.LastParent.SubObjects.Add(obj);
        }

        /// <summary>
        /// Builds diagnostic text for a data object and then, recursively, for each parent up the
        /// chain until Parent is null.
        /// </summary>
        static string MakeRelationErrorMsgDetail(IVPItemDataObject objectData)
        {
            var result = "";
            try
            {
                result = $"\nObjekt: {objectData.Data.GetValue("name")} [Guid: {objectData.Data.GetGuidValue("id")}]\n";
                result += $"Name: {objectData.Configurations.Name}\n";
                result += $"Status: {objectData.Data.Status}\n";
                foreach (var entrie in objectData.Data.Data)
                {
                    result += $"\nProperty: {entrie.Key} - Value: {entrie.Value.Value} ({entrie.Value.ValueType})";
                }
                result += $"Owner: {objectData.OwnerLink} [Guid: {objectData.OwnerId}]";

                if (objectData.Parent != null)
                {
                    result += "\nParent: " + MakeRelationErrorMsgDetail(objectData.Parent);
                }
            }
            catch (Exception e)
            {
                // Any failure replaces everything collected so far with just the exception
                // message, including the text of parents already added.
                result = "!!!Exception into method!!!: " + e.Message;
            }

            return result;
        }

    }

}
