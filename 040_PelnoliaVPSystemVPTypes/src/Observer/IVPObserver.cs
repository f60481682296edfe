namespace Pelnolia.VPSystem.VPTypes.Observer
{
    /// <summary>
    /// Interface for a observable pattern
    /// </summary>
    public interface IVPObserver
    {
        /// <summary>
        /// Update the observer
        /// </summary>
        /// <param name="observerParameter">Parameter for the observer</param>
        void Update(IVPObserverParameter observerParameter);
    }
}
