using System;
using System.ComponentModel;
using EcCore;
using EcResources;
using EcResources.Language;

namespace EcViewModel
{
    /// <summary>
    /// Base of every view model: property-change notification for WPF bindings, the language
    /// table, a display name, disposal, and the hooks that the main dialog calls on the view model
    /// of the active tab (activation, refresh, device notifications).
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the view model asks its window or tab to close.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Texts of the active language.
        /// </summary>
        public EcLanguageManager LangMan
        {
            get { return EcLanguageManager.Instance; }
        }

        public EcOemDataManager OemDataManager
        {
            get { return EcOemDataManager.Instance; }
        }

        /// <summary>
        /// Whether a dialog of this view model may be closed (cancel); not while it is disposed.
        /// </summary>
        public virtual bool CanClose
        {
            get { return !IsDisposing; }
        }

        public virtual string DisplayName { get; protected set; }

        /// <summary>
        /// Called when the view of this view model becomes visible.
        /// </summary>
        public virtual void OnActivation()
        {
        }

        /// <summary>
        /// Called when the user asks to read the shown data again.
        /// </summary>
        public virtual void OnRefresh()
        {
        }

        /// <summary>
        /// Called for every notification of the device while this view model is shown.
        /// </summary>
        public virtual void OnGenericDeviceNotification(NotificationCode code, object data, string msg)
        {
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnRequestClose()
        {
            EventHandler handler = RequestClose;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set once Dispose has begun; members then stop reaching the model.
        /// </summary>
        public bool IsDisposing { get; private set; }

        public void Dispose()
        {
            if (IsDisposing)
                return;
            IsDisposing = true;
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
