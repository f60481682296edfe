using System;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
    /// <summary>
    /// Separates one part of the application from the other so to the different components
    /// doesn't need to reference directly
    /// </summary>
    public interface IVPEthercatHandler<T>
    {
        /// <summary>
        /// Adds a event handler as Action
        /// <param name="eventType">The event type where the action should be registered</param>
        /// <param name="handler">method that should be added</param>
        /// </summary>
        void RegisterHandler(EVPEventType eventType, Action<T> handler);

        /// <summary>
        /// Removes the event handler 
        /// <param name="eventType">The event type where the action should be unregistered</param>
        /// <param name="handler">method that should be removed</param>
        /// </summary>
        void UnRegisterHandler(EVPEventType eventType, Action<T> handler);

        /// <summary>
        /// Fires the special event
        /// <param name="eventType">The event type that should be executed</param>
        /// </summary>
        void Invoke(EVPEventType eventType, T slave);
    }
}
