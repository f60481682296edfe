namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Content row with a base type, element type, category and sort key. Sort is a string, so
    /// ordering by it is textual: "10" sorts before "9".
    /// </summary>
    public interface IVPDataContent : IVPDataBaseInfo
    {
        /// <summary>
        /// Gets or sets the baseclass or vpif context
        /// </summary>
        /// <value>The base.</value>
        string Basetype{get;set;}

        /// <summary>
        /// Gets or sets the type of the element.
        /// </summary>
        /// <value>The type of the element.</value>
        string Type{get;set;}

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>The category.</value>
        string Category { get; set; }

        /// <summary>
        /// Gets or sets the sort.
        /// </summary>
        /// <value>The sort.</value>
        string Sort{get;set;}
    }
}
