namespace Pelnolia.VPSystem.VPObjects.VPActionObjects
{
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Provides access to access UI componstents
    /// </summary>
    public interface IVPItemUI
    {
        /// <summary>
        /// Gets or sets the context information of the UI item
        /// </summary>
        int Context { get; set; }

        /// <summary>
        /// Gets the caption of the menu entry and project tree. This is the fix caption.
        /// To get the dynamic caption you have to use IVPTreeItem.TreeCaption.
        /// </summary>
        string UiCaption { get; }

        /// <summary>
        /// Gets or sets the image source of this item.
        /// </summary>
        string ImageSource { get; set; }

        /// <summary>
        /// Gets or sets the image object. This is the final object which will show the image control.
        /// </summary>
        Image ImageObject { get; set; }

        /// <summary>
        /// Gets or sets the bitMap image of this item.
        /// </summary>
        BitmapImage BitmapImage { get; set; }

        /// <summary>
        /// Gets or sets the expanded image source of this item.
        /// </summary>
        string ExpandedImageSource { get; set; }

        /// <summary>
        /// Gets or sets the drag image source of this item.
        /// </summary>
        string DragImageSource { get; set; }

        /// <summary>
        /// Gets or sets the hover image source of this item.
        /// </summary>
        string HoverImageSource { get; set; }

        /// <summary>
        /// Gets the reference to parent item which is implementing UI Interface property ItemUI
        /// </summary>
        IVPItemUIOwner ItemUIOwner { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item is item tree.
        /// </summary>
        bool IsItemTree { get; set; }

        /// <summary>
        /// Gets or sets a value whether an item is item info.
        /// </summary>
        bool IsItemInfo { get; set; }
        
        /// <summary>
        /// Gets or sets the value for tree properties for an item object.
        /// </summary>
        IVPTreeItem ItemTree { get; set; }

        /// <summary>
        /// Gets the menu entry for this item. If there is no menu entry defined the property will return null.
        /// </summary>
        IVPMenuItem ItemMenu { get; }

        /// <summary>
        /// Gets or sets the value for info properties for an item object.
        /// </summary>
        IVPItemUIInfo ItemInfo { get; set; }

        /// <summary>
        /// Gets a value indicating whether the notification should process 
        /// </summary>
        bool IsObjectChangeNotificationSuspended { get; }

        /// <summary>
        /// This is the main action function for an item object.
        /// </summary>
        void OnAction();

        /// <summary>
        /// This function is implemented to do special commands if menu item can not be displayed (for example, if object is invisible).
        /// </summary>
        /// <param name="cmd">Command execute string.</param>
        void DoCommand(string cmd);

        /// <summary>
        /// Gets or sets the reference to the external representation file.
        /// If an item has a connection to an external representation file i.e. libraries then this member will be used
        /// to track this item i.e an library cu.
        /// </summary>
        string ExternalFileLink { get; set; }

        /// <summary>
        /// Call this function at the end of last action
        /// </summary>
        void OnDispose();
        
        /// <summary>
        /// This function suspend from all notification
        /// </summary>
        void SuspendNotification();
        
        /// <summary>
        /// This function sets the notification service back to default behavior.
        /// </summary>
        void UnSuspendNotification();
    }
}
