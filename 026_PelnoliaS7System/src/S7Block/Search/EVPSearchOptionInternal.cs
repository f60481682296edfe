namespace Pelnolia.S7System.S7Block.Search
{
    /// <summary>
    /// Tracks whether a found display element still needs to be selected during a search run.
    /// </summary>
    public enum EVPSearchOptionInternal
    {
        /// <summary>
        /// No need to select elements, can be content inside.
        /// </summary>
        ElementNotSelected,

        /// <summary>
        /// Elements that are display elements needs to be selected, but this will happen once.
        /// </summary>
        NeedsToCheckForSelectionOfElement,

        /// <summary>
        /// This is for Continuous Search Down, so after a new SearchRun this IsSelected is called and return true.
        /// </summary>
        ElementSelected
    }
}
