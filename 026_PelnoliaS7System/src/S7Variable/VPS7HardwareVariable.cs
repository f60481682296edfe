/*
 * Hardware-side project variable whose Name and Address setters return early when the value has
 * not changed, otherwise store it, run the base class observers and raise property-change
 * notifications. The address text lives in AddressInfo.RawAddress and is read back through
 * AddressInfo.ToString().
 */
using System;

namespace Pelnolia.S7System.S7Variable
{
    public class VPS7HardwareVariable : VPS7ProjectVariableBase
    {
        private string _name;

        #region key values

        /// <summary>
        ///   Gets or sets the name.
        /// </summary>
        /// <value>
        ///   The name.
        /// </value>
        public override string Name
        {
            get { return _name; }
            set
            {
                if (Equals(_name, value)) return;

                _name = value.Trim();
                ExecuteObservers();
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        ///   Gets the key.
        /// </summary>
        /// <value>
        ///   The key.
        /// </value>
        public override string Address
        {
            get { return AddressInfo.ToString(); }
            set
            {
                // Spaces and letter case are ignored, so "M 0.1" and "m0.1" count as equal and
                // nothing fires. A null RawAddress always takes the new value, and with no
                // AddressInfo the setter does nothing.
                if (AddressInfo == null || AddressInfo.RawAddress != null && string.Equals(AddressInfo.RawAddress.Replace(" ", ""), value.Replace(" ", ""), StringComparison.InvariantCultureIgnoreCase)) return;

                AddressInfo.RawAddress = value;

                ExecuteObservers();
                OnPropertyChanged(nameof(Address));
                OnPropertyChanged(nameof(AddressInfo));
            }
        }

        #endregion key values
    }
}
