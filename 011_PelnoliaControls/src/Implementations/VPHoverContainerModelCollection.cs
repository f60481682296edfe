/*
 * Observable collection of network container items that can wire each added item for single
 * activation. When one container becomes active, every other one is made inactive.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Controls.Implementations
{
    public class VPHoverContainerModelCollection<T> : ObservableCollection<T> where T : class, IVPNetworkContainerItem
    {
        public void Add(T container, EVPHoverContainerActivationMode activationMode)
        {
            Add(container);

            if (activationMode != EVPHoverContainerActivationMode.Single)
                return;

            // Only Single mode sets the command. Other modes, and the inherited Add and Insert,
            // leave ActiveChangedCommand as it was.
            container.ActiveChangedCommand = new VPDelegateCommand<bool>(can => true, state => OnChangedActiveState(container, state));
        }

        public void Insert(T container, int position, EVPHoverContainerActivationMode activationMode)
        {
            Insert(position, container);

            if (activationMode != EVPHoverContainerActivationMode.Single)
                return;

            container.ActiveChangedCommand = new VPDelegateCommand<bool>(can => true, state => OnChangedActiveState(container, state));
        }

        public virtual void OnChangedActiveState(T sender, bool state)
        {
            if (sender == null) return;
            sender.IsActive = state;

            if (!state) return;

            // Deactivation updates only the sender. Activation clears IsActive on every other
            // item, compared with Equals.
            foreach (var container in this.Where(container => !Equals(sender, container)))
                container.IsActive = false;
        }

        public VPHoverContainerModelCollection()
        {
        }
    }
}
