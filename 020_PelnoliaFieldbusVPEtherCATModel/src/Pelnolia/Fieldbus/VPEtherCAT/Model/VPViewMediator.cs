/*
 * Routes UI events by EVPEventType to four private multicast delegates, one per type that can be
 * subscribed. Views call RegisterHandler and UnRegisterHandler with a type and an Action<T>.
 * Producers call Invoke with a type and a slave value, which runs every handler currently added
 * for that type in the order they were added. RegisterHandler and UnRegisterHandler accept only
 * SlaveAddressChanged, UpdateMainDialog, ShowWaitCursor and UpdateIpAddresses; any other type is
 * dropped without notice.
 */
using System;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    public class VPViewMediator<T> : IVPEthercatHandler<T>
    {
        /// <summary>
        /// These delegates are private events, so they can only be raised from inside this class,
        /// through Invoke.
        /// </summary>
        private event Action<T> NewAddressApplied;
        private event Action<T> UpdateMainDialog;
        private event Action<T> UpdateCursor;
        private event Action<T> UpdateIpAddress;

        /// <summary>
        /// Adding the same handler twice makes it run twice per Invoke. Types not listed below,
        /// including AddressSpaceModelChanged, register nothing.
        /// </summary>
        public void RegisterHandler(EVPEventType eventType, Action<T> handler)
        {
            switch (eventType)
            {
                case EVPEventType.SlaveAddressChanged:
                    this.NewAddressApplied += handler;
                    break;
                case EVPEventType.UpdateMainDialog:
                    this.UpdateMainDialog += handler;
                    break;
                case EVPEventType.ShowWaitCursor:
                    this.UpdateCursor += handler;
                    break;
                case EVPEventType.UpdateIpAddresses:
                    this.UpdateIpAddress += handler;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Removal matches an equal delegate and drops its last added occurrence. Removing a
        /// handler that was never added leaves the delegate unchanged. A lambda that was not kept
        /// in a variable cannot be passed again for removal.
        /// </summary>
        public void UnRegisterHandler(EVPEventType eventType, Action<T> handler)
        {
            switch (eventType)
            {
                case EVPEventType.SlaveAddressChanged:
                    this.NewAddressApplied -= handler;
                    break;
                case EVPEventType.UpdateMainDialog:
                    this.UpdateMainDialog -= handler;
                    break;
                case EVPEventType.ShowWaitCursor:
                    this.UpdateCursor -= handler;
                    break;
                case EVPEventType.UpdateIpAddresses:
                    this.UpdateIpAddress -= handler;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Events with no subscribers are skipped, and an unknown type is ignored. A slave's new
        /// start address (AddressSpaceModelChanged) and a recalculation of all addresses
        /// (EtherCatMasterAddressesUpdated) reach the handlers of SlaveAddressChanged.
        /// </summary>
        public void Invoke(EVPEventType eventType, T slave)
        {
            // If a handler throws, the exception reaches the caller and the handlers after it in
            // the list do not run.
            switch (eventType)
            {
                case EVPEventType.SlaveAddressChanged:
                case EVPEventType.AddressSpaceModelChanged:
                case EVPEventType.EtherCatMasterAddressesUpdated:
                    this.NewAddressApplied?.Invoke(slave);
                    break;
                case EVPEventType.UpdateMainDialog:
                    this.UpdateMainDialog?.Invoke(slave);
                    break;
                case EVPEventType.ShowWaitCursor:
                    this.UpdateCursor?.Invoke(slave);
                    break;
                case EVPEventType.UpdateIpAddresses:
                    this.UpdateIpAddress?.Invoke(slave);
                    break;
            }
        }
    }
}
