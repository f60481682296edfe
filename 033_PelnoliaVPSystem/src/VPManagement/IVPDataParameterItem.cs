namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// Parameter entry that adds a type name to an attribute row.
    /// </summary>
    public interface IVPDataParameterItem : IVPDataAttribut
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        string Type{get;set;}
    }
}
