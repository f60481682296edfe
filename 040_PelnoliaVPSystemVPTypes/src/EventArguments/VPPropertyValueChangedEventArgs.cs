using System;

namespace Pelnolia.VPSystem.VPTypes.EventArguments
{
    /// <summary>
    /// Change of a property: its name, the sender and the new and old values.
    /// </summary>
    public class VPPropertyValueChangedEventArgs<T> : EventArgs
    {
        public VPPropertyValueChangedEventArgs(T newValue, T oldValue, object sender, string propertyName)
        {
            NewValue = newValue;
            OldValue = oldValue;
            Sender = sender;
            PropertyName = propertyName;
        }

        public T NewValue { get; }

        public T OldValue { get; }

        public object Sender { get; }

        public string PropertyName { get; }
    }
}
