using System;

namespace Pelnolia.VPSystem.VPManagement.OutputManagement
{
    /// <summary>
    /// Provides EventArgs for controller events.
    /// </summary>
    public class VPOutputControllerEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the Controller
        /// </summary>
        public IVPOutputController Controller { get; private set; }

        /// <summary>
        /// Gets the EventType
        /// </summary>
        public EVPOutputControllerEventType EventType { get; private set; }

        /// <summary>
        /// Initializes a new VPOutputControllerEventArgs
        /// </summary>
        /// <param name="controller">Controller</param>
        /// <param name="eventType">Event type</param>
        public VPOutputControllerEventArgs(IVPOutputController controller, EVPOutputControllerEventType eventType)
        {
            // Holds the controller that raised the event and what kind of event it was.
            Controller = controller;
            EventType = eventType;
        }
    }

}
