using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.VPSystem.VPObjects.ObserverClasses
{
    /// <summary>
    /// The parameters for the observer.
    /// </summary>
    public class VPHmiWebseverConfigurationChangedObserverParameter : IVPObserverParameter
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VPHmiWebseverConfigurationChangedObserverParameter"/>.
        /// </summary>
        /// <param name="item">The instance of the item, whose attribute was changed.</param>
        /// <param name="propertyName">The name of the attribute wich was changed.</param>
        public VPHmiWebseverConfigurationChangedObserverParameter(object item, string propertyName)
        {
            // Both values are stored as given; null is not rejected.
            this.Item = item;
            this.PropertyName = propertyName;
        }

        /// <summary>
        /// Gets or sets the item, whose configuratiuon was changed.
        /// </summary>
        public object Item { get; set; }

        /// <summary>
        /// Gets or sets the name of the parameter, wich was changed.
        /// </summary>
        public string PropertyName { get; set; }
    }
}
