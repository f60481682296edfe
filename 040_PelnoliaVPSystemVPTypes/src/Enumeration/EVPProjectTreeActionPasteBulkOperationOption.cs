namespace Pelnolia.VPSystem.VPTypes.Enumeration
{
    /// <summary>
    /// This enumeration defines the possible options during a paste of blocks in the project tree
    /// </summary>
    public enum EVPProjectTreeActionPasteBulkOperationOption
    {
        /// <summary>
        /// The undefined option. This must be the first value.
        /// </summary>
        Nothing = 0,
        /// <summary>
        /// The cancel of the operation. 
        /// </summary>
        Cancel,
        /// <summary>
        /// The overwrite of an existing block in the given folder.
        /// </summary>
        Overwrite,
        /// <summary>
        ///  Create a new block copy with incremented block number and same block name.
        /// </summary>
        CreateNew
    }
}
