/*
 * View model for a project tree node: caption, selection, expansion, visibility, tooltips and
 * child lists for an item reached through ItemUI. Children are produced lazily on each
 * enumeration. They come from the owner's extensions, an external project tree provider, the
 * owner's tree commands, or the tree nodes of its visible sub-items. The constructor subscribes to
 * the owner's SubItems so that changes re-announce TreeItems and TreeBusinessItems. OnDispose
 * unsubscribes and must run while ItemUI still points at the same owner. Change notifications are
 * held back while the item UI reports suspension, but the values themselves still change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Pelnolia.VPSystem.VPFunctions;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;

namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    public class VPTreeItem : VPObject, IVPTreeItem, IVPTreeItemTooltipOwner, IVPTreeItemExtendedCaptionOwner
    {
        /// <summary>
        /// The constructor fills this from the owner's data Guid, and SetSpecialNodeId overwrites
        /// it. NodeId returns it only when _isSpecialNodeId is true.
        /// </summary>
        private Guid _nodeId;
        private bool _isSpecialNodeId;

        #region ctor

        public VPTreeItem(IVPItemUI itemOwner)
        {
            // New nodes are visible and report both kinds of children, so children are listed
            // unless a caller turns the flags off.
            _isVisible = true;
            ItemUI = itemOwner;
            HasTreeItems = HasTreeBusinessItems = true;

            var item = ItemUI?.ItemUIOwner as IVPItem;
            if (item != null)
            {
                // Falls back to Guid.Empty when the owner has no ItemData.
                _nodeId = item.ItemData?.DataGuid ?? Guid.Empty;
                var subItems = item.SubItems;
                // This subscription keeps the child lists in step with sub-item changes. OnDispose
                // removes it.
                if (subItems != null)
                    subItems.CollectionChanged += new NotifyCollectionChangedEventHandler(OwnerSubItemsCollectionChanged);
            }
        }

        #endregion

        #region Dispose

        protected override void OnDispose()
        {
            // Looks up SubItems again through the current owner, so ItemUI and the owner's
            // SubItems must be the same as at construction for the handler to be removed. ItemUI
            // is cleared only after that.
            var subItems = (ItemUI?.ItemUIOwner as IVPItem)?.SubItems;
            if (subItems != null)
                subItems.CollectionChanged -= OwnerSubItemsCollectionChanged;
            ItemUI = null;
            base.OnDispose();
        }

        /// <summary>
        /// An explicit interface implementation that routes IVPTreeItem disposal to the protected
        /// OnDispose.
        /// </summary>
        void IVPTreeItem.OnDispose()
        {
            OnDispose();
        }

        #endregion

        #region ID

        /// <summary>
        /// Use only for construction the TreeItem for the user.
        /// </summary>
        /// <param name="nodeId"></param>
        public void SetSpecialNodeId(Guid nodeId)
        {
            // Nothing resets the flag, so NodeId returns this Guid from then on.
            _isSpecialNodeId = true;
            _nodeId = nodeId;
        }

        /// <summary>
        /// !ATTENTION! Must return something that is reproducible on import
        /// </summary>
        public Guid NodeId
        {
            get
            {
                if (_isSpecialNodeId)
                    return _nodeId;

                // Without a special id, the Guid is read from the owner's data on every call. It
                // is Guid.Empty when any link in the chain is missing.
                return ((ItemUI?.ItemUIOwner as IVPItem)?.ItemData?.DataGuid) ?? Guid.Empty;
            }
        }

        #endregion

        #region VPTreeItem

        /// <summary>
        /// False when there is no item UI, so a detached node still raises notifications.
        /// </summary>
        private bool IsNotificationSuspend => ItemUI?.IsObjectChangeNotificationSuspended ?? false;

        /// <summary>
        /// Equals TreeCaption, so reading it also refreshes the cached caption from the owner.
        /// </summary>
        public string AutomationId => TreeCaption;

        public int LanguageId { get; set; }

        public string Command { get; set; }

        public string Image { get; set; }

        public FontWeight FontWeight { get; set; }

        public bool HasCommand
        {
            get { return false; }
        }

        public string HelpTopic { get; set; }

        public IVPItemUI ItemUI { get; set; }

        public IVPTreeItem TreeItemOwner { get; set; }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (Equals(_isExpanded, value))
                    return;

                if (_isExpanded != value)
                {
                    // The field changes even while notifications are suspended. Only the event is
                    // skipped, so bound views keep the old value until something else triggers a
                    // refresh.
                    _isExpanded = value;
                    if (!IsNotificationSuspend)
                        OnPropertyChanged("IsExpanded");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (Equals(_isSelected, value))
                    return;

                if (_isSelected != value)
                {
                    _isSelected = value;
                    if (!IsNotificationSuspend)
                        OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (Equals(_isVisible, value))
                    return;

                if (_isVisible != value)
                {
                    _isVisible = value;
                    if (!IsNotificationSuspend)
                        OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this item has have subitems.
        /// </summary>
        /// <value><c>true</c> if this instance has tree items; otherwise, <c>false</c>.</value>
        public bool HasTreeItems { get; set; }

        public bool HasTreeBusinessItems { get; set; }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // Has no unchanged-value guard. Every assignment sets FontWeight (bold when
                // active, normal otherwise) and raises both IsActive and FontWeight unless
                // notifications are suspended.
                _isActive = value;
                FontWeight = _isActive ? FontWeights.Bold : FontWeights.Normal;
                if (!IsNotificationSuspend)
                {
                    OnPropertyChanged("IsActive");
                    OnPropertyChanged("FontWeight");
                }
            }
        }

        public virtual string TreeCaption
        {
            get
            {
                // Each read refreshes _caption from the owner. A tree item extension's caption
                // wins; otherwise the name from ItemData's configurations is used. With neither,
                // the last stored caption is returned.
                if (ItemUI?.ItemUIOwner != null)
                {
                    IVPTreeItemExtension extension;
                    if ((extension = ItemUI.ItemUIOwner as IVPTreeItemExtension) != null)
                        _caption = extension.TreeCaption;
                    else if ((ItemUI.ItemUIOwner as IVPItem)?.ItemData != null)
                        _caption = ((IVPItem) ItemUI.ItemUIOwner).ItemData.Configurations.Name;
                }
                return _caption;
            }
            set
            {
                // The value must be non-null because Trim is called on it. For example, " Motor "
                // becomes "Motor".
                string newname = value.Trim();

                IVPTreeItemRename owner = ItemUI?.ItemUIOwner as IVPTreeItemRename;

                if (owner != null)
                {
                    // With a renaming owner, the caption changes only when Rename(old, new)
                    // returns true. The owner is marked as changed whether or not the rename
                    // succeeded.
                    if (owner.Rename(_caption, newname))
                        _caption = newname;

                    VPItemUiHelperExtension.SetObjectAsChanged(ItemUI.ItemUIOwner);
                }
                else
                {
                    _caption = newname;
                }
                if (!IsNotificationSuspend)
                    OnPropertyChanged("TreeCaption");
            }
        }

        public virtual IEnumerable<object> TreeItems
        {
            get
            {
                // With HasTreeItems false, the sequence is empty.
                if (!HasTreeItems)
                {
                    yield break;
                }

                if (ItemUI?.ItemUIOwner != null)
                {
                    // An owner that supplies its own TreeItems still goes through the project tree
                    // provider when the provider accepts the item; otherwise the owner's own list
                    // is used. In both cases the owner itself is filtered out, so a node never
                    // lists itself.
                    if (((ItemUI.ItemUIOwner as IVPTreeItemExtension)?.TreeItems != null))
                    {
                        if (VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectTreeProvider != null &&
                            VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectTreeProvider.CheckItem(ItemUI.ItemUIOwner))
                        {
                            foreach (var item in VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectTreeProvider.TreeItems(ItemUI.ItemUIOwner))
                            {
                                if (item != ItemUI.ItemUIOwner)
                                    yield return item;
                            }
                        }
                        else
                        {
                            foreach (var item in ((IVPTreeItemExtension)ItemUI.ItemUIOwner).TreeItems)
                            {
                                if (item != ItemUI.ItemUIOwner)
                                    yield return item;
                            }
                        }

                    }
                    else
                    {
                        // Without that extension, provider items take precedence. If there is no
                        // provider or it rejects the item, the node lists the owner's commands
                        // placed in the tree, followed by the tree nodes of sub-items whose item
                        // tree exists and is visible.
                        var isExternalProvider = false;
                        if (VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectTreeProvider != null)
                        {
                            isExternalProvider =
                                VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectTreeProvider.CheckItem(
                                    ItemUI.ItemUIOwner);
                            if (isExternalProvider)
                            {
                                foreach (var item in VPBindingManager.Instance.ModelViewManager.ProjectManager.ProjectTreeProvider.TreeItems(ItemUI.ItemUIOwner))
                                {
                                    if (item != ItemUI.ItemUIOwner)
                                        yield return item;
                                }
                            }
                        }

                        if (!isExternalProvider)
                        {
                            var item = ItemUI.ItemUIOwner as IVPCommandExecuter;
                            if (item != null)
                            {
                                foreach (var elem in item.Commands.Where(elem => elem.UiPlacement.IsTree))
                                    yield return elem;
                            }

                            var extItem = ItemUI.ItemUIOwner as IVPItem;
                            if (extItem != null)
                            {
                                foreach (var subitem in extItem.SubItems)
                                {
                                    var ext = subitem as IVPItemUIOwner;
                                    if (ext?.ItemUI != null)
                                    {
                                        if (ext.ItemUI.IsItemTree && ext.ItemUI.ItemTree.IsVisible)
                                            yield return ext.ItemUI.ItemTree;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same order as TreeItems but uses no provider and no commands. It yields the
        /// sub-item business objects themselves rather than their tree nodes.
        /// </summary>
        public virtual IEnumerable<VPObject> TreeBusinessItems
        {
            get
            {
                if (!HasTreeBusinessItems)
                {
                    yield break;
                }

                if (ItemUI != null)
                {
                    if ((ItemUI.ItemUIOwner as IVPTreeItemExtension)?.TreeBusinessItems != null)
                    {
                        foreach (var item in ((IVPTreeItemExtension)ItemUI.ItemUIOwner).TreeBusinessItems)
                        {
                            if (item != ItemUI.ItemUIOwner)
                                yield return item;
                        }
                    }
                    else
                    {
                        var extItem = ItemUI.ItemUIOwner as IVPItem;
                        if (extItem != null)
                        {
                            foreach (var subitem in extItem.SubItems)
                            {
                                var ext = subitem as IVPItemUIOwner;
                                if (ext?.ItemUI != null)
                                {
                                    if (ext.ItemUI.IsItemTree && ext.ItemUI.ItemTree.IsVisible)
                                        yield return subitem;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the single-list extension when the owner supplies one. Otherwise it falls back to
        /// the same visible sub-item tree nodes as TreeItems, again without provider or commands.
        /// </summary>
        public IEnumerable<object> TreeItemsSingle
        {
            get
            {
                if (!HasTreeItems)
                {
                    yield break;
                }

                if (ItemUI?.ItemUIOwner != null)
                {
                    if ((ItemUI.ItemUIOwner as IVPTreeItemSingleExtension)?.TreeItemsSingle != null)
                    {
                        foreach (var item in ((IVPTreeItemSingleExtension) ItemUI.ItemUIOwner).TreeItemsSingle)
                        {
                            if (item != ItemUI.ItemUIOwner)
                                yield return item;
                        }
                    }
                    else
                    {
                        var extItem = ItemUI.ItemUIOwner as IVPItem;
                        if (extItem != null)
                        {
                            foreach (var subitem in extItem.SubItems)
                            {
                                var ext = subitem as IVPItemUIOwner;
                                if (ext?.ItemUI != null)
                                {
                                    if (ext.ItemUI.IsItemTree && ext.ItemUI.ItemTree.IsVisible)
                                        yield return ext.ItemUI.ItemTree;
                                }
                            }
                        }
                    }
                }
            }
        }

        public string TooltipHeader => (ItemUI?.ItemUIOwner as IVPTreeItemTooltipOwner)?.TooltipHeader;

        public string TooltipMessage
        {
            get
            {
                var owner = ItemUI?.ItemUIOwner as IVPTreeItemTooltipOwner;
                // Falls back to TreeCaption when the owner provides no tooltip, so every node
                // shows at least its caption.
                return owner != null ? owner.TooltipMessage : TreeCaption;
            }
        }

        public string TooltipDescription => (ItemUI?.ItemUIOwner as IVPTreeItemTooltipOwner)?.TooltipDescription;

        public string TooltipRemark => (ItemUI?.ItemUIOwner as IVPTreeItemTooltipOwner)?.TooltipRemark;

        public BitmapSource TooltipPreviewImage => (ItemUI?.ItemUIOwner as IVPTreeItemTooltipOwner)?.TooltipPreviewImage;

        /// <summary>
        /// True only when the owner implements the interface and reports true.
        /// </summary>
        public bool HasExtendedTreeCaption => (ItemUI?.ItemUIOwner as IVPTreeItemExtendedCaptionOwner)?.HasExtendedTreeCaption == true;

        public string TreeCaptionExtended
        {
            get
            {
                var owner = ItemUI?.ItemUIOwner as IVPTreeItemExtendedCaptionOwner;

                // Null when the owner is not an extended caption owner or reports that it has no
                // extended caption.
                return owner?.HasExtendedTreeCaption == false ? null : owner?.TreeCaptionExtended;
            }
        }

        /// <summary>
        /// Raises TreeItems and TreeBusinessItems so bound views enumerate both lazy lists again;
        /// TreeItemsSingle is not announced. Nothing is raised while the item UI suspends
        /// notifications.
        /// </summary>
        private void OwnerSubItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ItemUI != null && ItemUI.IsObjectChangeNotificationSuspended)
                return;

            OnPropertyChanged("TreeItems");
            OnPropertyChanged("TreeBusinessItems");
        }

        #region Fields

        private bool _isSelected;
        private bool _isVisible;
        /// <summary>
        /// The cached caption. The TreeCaption getter refreshes it from the owner and the setter
        /// stores the trimmed name.
        /// </summary>
        private string _caption;
        private bool _isActive;
        private bool _isExpanded;

        #endregion

        #endregion


    }
}
