namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// Enumeration describing the command to transfer across classes via notification.
    /// Notification via calling the Notify(object sender) method.
    /// </summary>
    public enum EVPStatusChangeType
    {
        /// <summary>
        /// The change notification
        /// </summary>
        Change,
        /// <summary>
        /// Indicates that an device was added
        /// </summary>
        Adddevice,
        /// <summary>
        /// Indicates that an device was removed
        /// </summary>
        Removedevice,
        /// <summary>
        /// Indicates that an device was moved
        /// </summary>
        Movedevice,
        /// <summary>
        /// The notification sent when device is updated
        /// </summary>
        DeviceUpdate,
        /// <summary>
        /// Indicates that an error has occurred
        /// </summary>
        Error,
        /// <summary>
        /// Indicates that an item was saved
        /// </summary>
        Saved,
        /// <summary>
        /// Indicates that an item value has changed
        /// </summary>
        Value,
        /// <summary>
        /// Indicates that an item format has changed
        /// </summary>
        Format,

        // Names under which the callers use the changes above.
        Changed = Change,
        Add = Adddevice,
        ItemAdded = Adddevice,
        Remove = Removedevice,
        Move = Movedevice,
        Valued = Value,

        NameChanged = 9,
        CommentChanged,
        PathChanged,
        ClassicChanged,
        NewAddress,
        AllPropertiesSet,
        RaisePropertyChanged,
        Initialize,
        IsRequired
    };
}
