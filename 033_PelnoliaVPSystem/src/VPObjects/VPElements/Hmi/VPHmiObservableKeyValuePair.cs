using System.ComponentModel;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    /// <summary>
    /// Key/value pair of an observable dictionary; a change of the value is announced.
    /// </summary>
    public class VPHmiObservableKeyValuePair<TKey, TValue> : INotifyPropertyChanged
    {
        private TValue _value;

        public VPHmiObservableKeyValuePair(TKey key, TValue value)
        {
            Key = key;
            _value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The key is fixed at construction; only changes of Value are announced.
        /// </summary>
        public TKey Key { get; }

        public TValue Value
        {
            get { return _value; }
            set
            {
                // object.Equals treats two nulls as equal, so storing an equal value, null over
                // null included, raises no PropertyChanged.
                if (Equals(_value, value))
                    return;
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }
}
