namespace Pelnolia.VPSystem.VPTypes.Observer
{
    /// <summary>
    /// Marker interface for the parameter that an observable hands to its observers.
    /// </summary>
    public interface IVPObserverParameter
    {
    }
}
