using Pelnolia.VPSystem.VPObjects.VPData;

namespace Pelnolia.VPSystem.VPObjects.VPElements
{
    /// <summary>
    /// Class: VPBusinessObjectWrapperElement.
    /// </summary>
    /// <typeparam name="TBusinessObject">The type of the t business object.</typeparam>
    /// <seealso cref="VPSystem.VPObjects.VPElement" />
    public class VPBusinessObjectWrapperElement<TBusinessObject> : VPElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VPBusinessObjectWrapperElement{TBusinessObject}"/> class.
        /// </summary>
        /// <param name="businessObject">The business object.</param>
        public VPBusinessObjectWrapperElement(TBusinessObject businessObject) : base(null, null, null)
        {
            // Constructed with a null owner, null data and a null project, so base members that
            // depend on those have nothing to work with.
            this.BusinessObject = businessObject;
        }

        /// <summary>
        /// Gets the business object.
        /// </summary>
        /// <value>
        /// The business object.
        /// </value>
        public TBusinessObject BusinessObject { get; private set; }
    }
}
