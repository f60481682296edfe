namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;

    /// <summary>
    /// Tree item base definition
    /// </summary>
    public interface IVPTreeItem
    {
        /// <summary>
        /// Gets the automation id.
        /// </summary>
        string AutomationId { get; }

        /// <summary>
        /// Gets or sets the UI property for this item interface.
        /// </summary>
        IVPItemUI ItemUI { get; set; }

        /// <summary>
        /// Gets or sets the parent item of this item. If there is no parent item this object is null.
        /// </summary>
        IVPTreeItem TreeItemOwner { get; set; }

        /// <summary>
        /// Gets or sets the caption of this item.
        /// </summary>
        string TreeCaption { get; set; }

        /// <summary>
        /// Gets an enumerator for the subtree items of this item.
        /// </summary>
        IEnumerable<object> TreeItems { get; }

        /// <summary>
        /// Gets an enumerator for the subtree items of this item.
        /// </summary>
        IEnumerable<object> TreeItemsSingle { get; }

        /// <summary>
        /// Gets an enumerator for the subtree items of this item.
        /// </summary>
        IEnumerable<VPObject> TreeBusinessItems { get; }

        /// <summary>
        /// Gets or sets a value whether an item in item tree is expanded.
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item is selected.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item is visible.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item is active.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item has tree items.
        /// </summary>
        bool HasTreeItems { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item has business tree items.
        /// </summary>
        bool HasTreeBusinessItems { get; set; }

        /// <summary>
        /// Gets a value whether an item has an command
        /// </summary>
        bool HasCommand { get; }

        /// <summary>
        /// Gets or sets the help topic id.
        /// </summary>
        string HelpTopic { get; set; }

        /// <summary>
        /// Gets the unique node identifier.
        /// </summary>
        Guid NodeId { get; }
        
        /// <summary>
        /// Calls this method to notify an property chaged event.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        void OnPropertyChanged(string propertyName);

        /// <summary>
        /// Call this function from last action
        /// </summary>
        void OnDispose();

        /// <summary>
        /// Sets the special node identifier. If an not available project tree item reads a node id (attribute) from file,
        /// then this node identifier shall be asigned to this item object in range of initialization
        /// (if the id is not available, is defined Guid.Empty)
        /// </summary>
        /// <param name="nodeId">Speicifc node identifier</param>
        void SetSpecialNodeId(Guid nodeId);
    }
}
