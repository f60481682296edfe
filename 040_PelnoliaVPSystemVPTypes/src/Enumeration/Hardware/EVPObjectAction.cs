namespace Pelnolia.VPSystem.VPTypes.Enumeration.Hardware
{
    /// <summary>
    /// The enum represents the action to take place on template
    /// </summary>
    public enum EVPObjectAction
    {
        /// <summary>
        /// The add
        /// </summary>
        Add,
        /// <summary>
        /// The remove
        /// </summary>
        Remove,
        /// <summary>
        /// The move
        /// </summary>
        Move,
        /// <summary>
        /// The changed
        /// </summary>
        Changed,
        /// <summary>
        /// OpenLeft, OpenRight and Compiled take implicit values 4, 5, 6; append after Compiled.
        /// </summary>
        OpenLeft,
        OpenRight,
        Compiled,

        // Names under which the observers use the actions above.
        Added = Add,
        Append = Add,
        Inserted = Add,
        Removed = Remove,
        Delete = Remove,
        Deleted = Remove,
        ItemDeleted = Remove,
        Moved = Move,
        MoveSlot = Move,
        ElementMoved = Move,
        Change = Changed,
        Modify = Changed,
        DataChanged = Changed,
        PropertyChanged = Changed,
        PropertyEdited = Changed,
        NotifyModified = Changed,
        Update = Changed,
        UpdateData = Changed,

        Swap = 7,
        BeginUpdate,
        ChangeAddress,
        ChangeIpAddress,
        OpenedElement,
        PastAndChangePackage,
        PastAndKeepPackageAddress,
        PastAndRemovePackage
    }
}
