using System;
using System.Collections.Generic;

namespace Pelnolia.VPSystem.VPTypes.Observer
{
    /// <summary>
    /// Returned by Subscribe: disposing it removes the observer from the observable's list.
    /// </summary>
    /// <typeparam name="T">The type of the notifications.</typeparam>
    public class VPSystemObserverUnsubscriber<T> : IDisposable
    {
        private readonly List<IObserver<T>> _observers;
        private readonly IObserver<T> _observer;

        public VPSystemObserverUnsubscriber(List<IObserver<T>> observers, IObserver<T> observer)
        {
            _observers = observers;
            _observer = observer;
        }

        public void Dispose()
        {
            if(_observer != null && _observers != null)
            {
                _observers.Remove(_observer);
            }
        }
    }
}
