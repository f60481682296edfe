namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// The enum EVPItemStatus represents the status of class VpItem
    /// </summary>
    public enum EVPItemStatus
    {
        /// <summary>
        /// The unknown status
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Indicates that an item is loading
        /// </summary>
        Loading = 0x0002,
        /// <summary>
        /// Indicates that an item is empty
        /// </summary>
        Empty = 0x0001,
        /// <summary>
        /// Indicates that an item not changed
        /// </summary>
        Unchanged = 0x0003,
        /// <summary>
        /// Indicates that an item was added
        /// </summary>
        Added = 0x0004,
        /// <summary>
        /// Indicates that an item was changed
        /// </summary>
        Changed = 0x0005,
        /// <summary>
        /// Indicates that an item was deleted
        /// </summary>
        Deleted = 0x0006,
        /// <summary>
        /// Indicates that an item was saved
        /// </summary>
        Saved = 0x0010,
        /// <summary>
        /// Indicates that an item is inconsistent
        /// </summary>
        Inconsistent = 0x0020,

        // Names under which the callers use the states above.
        Undefined = Unknown,
        UNDETERMINDED = Unknown,
        None = Unknown,
        UNCHANGED = Unchanged,
        NotModified = Unchanged,
        NoChange = Unchanged,
        NEW = Added,
        New = Added,
        Created = Added,
        MODIFIED = Changed,
        Modified = Changed,
        Modify = Changed,
        Dirty = Changed,
        DELETED = Deleted,
        Delete = Deleted,
        Remove = Deleted,
        Removed = Deleted,
        REMOVED = Deleted,

        // Further states; they lie above the SAVED and INCONSISTENT bits, so a combination with
        // one of those bits stays apart from them.
        Initial = 0x0100,
        Current,
        UpToDate,
        Clean,
        Ok,
        Off,
        OLD,
        Obsolete,
        Revised,
        Updated,
        Generated,
        Instantiated,
        Copy,
        AddUndo,
        edit,
        Modifying,
        ModifiedNotCompiled,
        ChangedNotCompiled,
        ClassicChanged,
        StructureNew,
        To_Create,
        To_CreateWithDependend,
        InUse,
        Physical,
        System,
        Serialize,
        DO_SAVE,
        Discarded,
        Disposed,
        ParentItemIsNotAlive,
        INOFFLINE,
        ReadOnly,
        READONLY,
        READONLY_DIRTY,
        WRITABLE_DIRTY
    };
}
