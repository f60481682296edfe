namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    /// <summary>
    /// A catalog entry that shows a graphic; the catalog view stretches its container.
    /// </summary>
    public interface IVPCatalogItemGraphical : IVPCatalogItem
    {
    }
}
