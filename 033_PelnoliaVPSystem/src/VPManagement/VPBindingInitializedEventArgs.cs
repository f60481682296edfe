/*
 * Event arguments that carry one binding object of any type, set at construction and replaceable
 * through its setter.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement
{
    public class VPBindingInitializedEventArgs : EventArgs
    {
        public object BindingObject { get; set; }
        public VPBindingInitializedEventArgs(object bindingObject)
        {
            this.BindingObject = bindingObject;
        }
    }
}
