namespace Pelnolia.VPSystem.VPTypes.Observer
{
    /// <summary>
    /// Interface to a observable pattern
    /// </summary>
    public interface IVPObservable
    {
        /// <summary>
        /// Attach a observer to a observable object
        /// </summary>
        /// <param name="observer">The observer</param>
        void AttachObserver(IVPObserver observer);

        /// <summary>
        /// Detach a observer from a observable object
        /// </summary>
        /// <param name="observer">The observer</param>
        void DetachObserver(IVPObserver observer);
      
        /// <summary>
        /// Notify all observers with the given parameter
        /// </summary>
        /// <param name="observerParameter">The parameter for all observers</param>
        void NotifyObservers(IVPObserverParameter observerParameter);

        /// <summary>
        /// Clears all observers from a observable object.
        /// </summary>
        void ClearObservers();
    }
}
