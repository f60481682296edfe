/*
 * Declares feature info; short info, description and both warnings are integers, not strings.
 */
namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet
{
    public interface IVPFeatureInfo
    {
        int ShortInfo { get; }

        int Description { get; }
       
        int ActivationWarning { get; }
       
        int DeactivationWarning { get; }
    }
}
