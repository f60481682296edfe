using System;

namespace Pelnolia.VPSystem.VPTypes.BaseTypes
{
    /// <summary>
    /// Event arguments for a value that changed.
    /// </summary>
    /// <typeparam name="T">Type of the value.</typeparam>
    public class VPValueChangedEventArgs<T> : EventArgs
    {
        public VPValueChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; }
    }
}
