/*
 * Disposable token that removes one observer from the shared observer list it was handed, ending
 * that subscription. The list is held by reference, so the removal affects the subscriber's own
 * list, and a second Dispose finds nothing to remove.
 */
using System;
using System.Collections.Generic;

namespace Pelnolia.S7System.S7Variable
{
    internal class VPVariableChangedUnsubscriber<IVPS7ProjectVariable> : IDisposable
    {
        private readonly IObserver<IVPS7ProjectVariable>       _observer;
        private readonly List<IObserver<IVPS7ProjectVariable>> _observers;

        internal VPVariableChangedUnsubscriber(List<IObserver<IVPS7ProjectVariable>> observers, IObserver<IVPS7ProjectVariable> observer)
        {
            _observers = observers;
            _observer  = observer;
        }

        public void Dispose()
        {
            if (_observers.Contains(_observer))
                _observers.Remove(_observer);
        }
    }
}
