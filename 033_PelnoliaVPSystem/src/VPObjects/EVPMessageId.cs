namespace Pelnolia.VPSystem.VPObjects
{
    /// <summary>
    /// The message ids that items send to their sub items (see IVPMessages). The numbers are the
    /// ones the receivers test for.
    /// </summary>
    public static class EVPMessageId
    {
        /// <summary>
        /// The project was saved; receivers store the settings that belong to the saved state.
        /// </summary>
        public const uint IsSaved = 2u;

        /// <summary>
        /// The items were added to a project; receivers start their consistency checks.
        /// </summary>
        public const uint AddedToProject = 3u;

        /// <summary>
        /// The items were changed; receivers queue a consistency check.
        /// </summary>
        public const uint IsChanged = 6u;

        /// <summary>
        /// The device will be deleted; receivers release what they hold outside it, e.g. a subnet.
        /// </summary>
        public const uint WillDelete = 7u;
    }
}
