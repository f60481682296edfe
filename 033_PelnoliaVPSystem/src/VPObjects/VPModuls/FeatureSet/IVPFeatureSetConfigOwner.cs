namespace Pelnolia.VPSystem.VPObjects.VPModuls.FeatureSet
{
    /// <summary>
    /// Interface of an entity being able to handle feature set configurations
    /// </summary>
    public interface IVPFeatureSetConfigOwner
    {
        /// <summary>
        /// Returns the path to the feature set configuration template
        /// </summary>
        string FeatureSetConfigTemplatePath { get; }
    }
}
