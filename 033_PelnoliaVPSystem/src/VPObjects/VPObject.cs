using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Enumeration = Pelnolia.VPSystem.VPTypes.Enumeration;
using System;
using System.ComponentModel;
using System.Threading;

namespace Pelnolia.VPSystem.VPObjects
{
    /// <summary>
    /// Provides the basic functions for a VPObject.
    /// </summary>
    public abstract class VPObject : IVPObject, IVPGlobalEventCacheOwner, INotifyPropertyChanged, IDisposable, IVPDiagnosticalExtension
    {
        public delegate bool VPCheckBoolEventHandler(object sender);

        public event PropertyChangedEventHandler PropertyChanged;

        public delegate void VPObjectChangedEventHandler(object sender, Enumeration.EVPStatusChangeType message);

        public event VPObjectChangedEventHandler ObjectChanged;

        public bool IsDisposed;

        /// <summary>
        /// Get or set the data context of the item.
        /// </summary>
        public virtual object DataContext { get; set; }

        /// <summary>
        /// Returns the status of this object
        /// </summary>
        public virtual bool IsObjectChangeNotificationSuspended { get; protected set; }

        /// <summary>
        /// Repeated calls do nothing. The flag is set before OnDispose, so a dispose triggered
        /// again from inside an override returns at once.
        /// </summary>
        void IVPObject.OnDisposeAsync()
        {
            if(IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            OnDispose();
        }

        /// <summary>
        /// Shuts down the item. This method will be called
        /// when the application unloads the item.
        /// </summary>
        public void Dispose()
        {
            // If the recycle manager takes the object into its queue, teardown is left to that
            // queue. If either manager is null, or the queue declines, the comparison with true
            // fails and teardown runs right here.
            if(VPBindingManager.Instance.ModelViewManager?.RecycleManager?.QueueObjectToDisposing(this) == true)
            {   //has to be executed on a ui thread
                return;
            }
            ((IVPObject)this).OnDisposeAsync();
        }

        /// <summary>
        /// Shuts down the item. This method will be called
        /// when the application unloads the item.
        /// </summary>
        protected virtual void OnDispose()
        {
            // Set first so that ObjectChanged raised by overrides during teardown is dropped.
            IsObjectChangeNotificationSuspended = true;
            DataContext = null;
        }

        /// <summary>
        /// Call this function if a item was changed and the GUI has to force a update.
        /// </summary>
        /// <param name="propertyName">The name of the property where the changes apply for.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Changes made on background threads are dropped, not marshalled, so bindings never
            // see them.
            if(Thread.CurrentThread.IsBackground)
            {
                return;
            }
            // Every exception thrown by a handler is swallowed here, not only cross-thread ones.
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch(Exception)
            {
                //if the thread is not a main ui thread, you'll get an cross thread exception.
                //need to catch that here.
            }
        }

        /// <summary>
        /// Reports a change of no particular kind (EVPStatusChangeType.Change).
        /// </summary>
        public void OnObjectChanged()
        {
            OnObjectChanged(Enumeration.EVPStatusChangeType.Change);
        }

        /// <summary>
        /// Should be called if a item was changed somehow.
        /// This will cause the item to be registered in the configuration.
        /// </summary>
        /// <param name="message"></param>
        public virtual void OnObjectChanged(Enumeration.EVPStatusChangeType message)
        {
            OnObjectChanged(this, message);
        }

        /// <summary>
        /// Should be called if a item was changed somehow.
        /// This will cause the object to be registered in the configuration.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        public virtual void OnObjectChanged(object sender, Enumeration.EVPStatusChangeType message)
        {
            // Nothing is raised with no subscriber, on a background thread, or while suspended,
            // which is always the case after dispose.
            if(ObjectChanged == null || Thread.CurrentThread.IsBackground || IsObjectChangeNotificationSuspended)
            {
                return;
            }
            ObjectChanged.Invoke(sender, message);
        }

        public event VPCheckBoolEventHandler CheckBool;
        /// <summary>
        /// With no subscriber the check passes. With several handlers only the last handler's
        /// result counts.
        /// </summary>
        public virtual bool OnCheckBool() => CheckBool?.Invoke(this) ?? true;

        public virtual string DiagnosticObjectTypeName => this.GetType()?.Name;

        public virtual string DiagnosticObjectName => string.Empty;

        public virtual string DiagnosticObjectOwnerName => string.Empty;

        public virtual bool IsProjectChildren => true;

        public void RemoveCommandBinding(IVPObject ivpobject)
        {
            if(this is IVPCommandExecuter)
            {
                // Assumes ModelViewManager and its CommandManager are set. The type test is made
                // on this object, but the argument is what gets unregistered.
                VPBindingManager.Instance.ModelViewManager.CommandManager.UnregisterCommands(ivpobject as IVPCommandExecuter);
            }
        }
    }
}
