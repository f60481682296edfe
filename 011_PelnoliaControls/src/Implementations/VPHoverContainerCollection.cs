using System.Collections.ObjectModel;
using System.Linq;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;

namespace Pelnolia.Controls.Implementations
{
    /// <summary>Die Collection der Hovercontainer, bei der immer nur einer aktiv sein kann und die übrigen auf inaktiv schaltet.</summary>
    /// <typeparam name="T"></typeparam>
    public class VPHoverContainerCollection<T> : ObservableCollection<T>, IVPGlobalEventCacheOwner where T : CVPHoverContainer
    {
        /// <summary>
        /// Fügt den Container mit dem übergebenen Modus zur Collection hinzu.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="activationMode"></param>
        public void Add(T container, EVPHoverContainerActivationMode activationMode)
        {
            // The container is added in every mode; only DontKeepActivated connects the handler
            // that deactivates the other containers.
            this.Add(container);
            if (activationMode != EVPHoverContainerActivationMode.DontKeepActivated)
            {
                return;
            }

            // The command captures this collection and this container, so a container that is
            // removed later keeps calling back into the collection.
            container.ActiveChangedCommand = new VPDelegateCommand<bool>(can => true, state => OnChangedActiveState(container, state));
        }

        /// <summary>
        /// Solange ein Container ausgewählt wird, schalten die anderen auf inaktiv.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="state"></param>
        public virtual void OnChangedActiveState(T sender, bool state)
        {
            // Reacts only when a non-null sender becomes active; deactivating a container never
            // changes the others.
            if (sender == null)
            {
                return;
            }
            if (!state)
            {
                return;
            }

            // Compares with Equals, so containers that count as equal to the sender are not
            // deactivated either; this includes the same instance added twice.
            foreach (T container in this.Where(container => !(sender).Equals(container)))
            {
                container.IsActive = false;
            }
        }

        /// <summary>
        /// Überschreibbar. Kinder des ProjectHeaders -> true oder in der Statusleiste -> false
        /// </summary>
        public virtual bool IsProjectChildren => true;
    }
}
