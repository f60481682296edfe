using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

namespace Pelnolia.VPSystem.VPTypes.Interfaces
{
    /// <summary>
    /// Represents a ViewModel instance, extends the ViewModel interface <see cref="INotifyPropertyChanged"/>
    /// with an extended set of handler registration methods for change & error notification.
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public interface IVPViewModel : INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// Adds an <see cref="PropertyChanged"/>-handler for explicit removal via <see cref="RemoveAnyPropertyChangedHandler"/>.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <remarks><see cref="PropertyChanged"/> is hidden and should not be used directly.</remarks>
        void AddAnyPropertyChangedHandler(EventHandler<PropertyChangedEventArgs> handler);

        /// <summary>
        /// Adds an <see cref="ICommand.CanExecuteChanged"/>-handler for explicit removal via
        /// <see cref="RemoveCanExecuteChangedHandlerFromCommand"/>.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="handler">The handler.</param>
        /// <remarks>There is no WeakEvent for ICommand.CanExecuteChanged.</remarks>
        void AddCanExecuteChangedHandlerToCommand(ICommand command, EventHandler<EventArgs> handler);

        /// <summary>
        /// Adds an <see cref="INotifyCollectionChanged.CollectionChanged"/>-handler for explicit removal via
        /// <see cref="RemoveCollectionChangedHandler"/>.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="handler">The handler.</param>
        /// <remarks>There is no WeakEvent for INotifyCollectionChanged.CollectionChanged.</remarks>
        void AddCollectionChangedHandler(INotifyCollectionChanged collection, EventHandler<NotifyCollectionChangedEventArgs> handler);

        /// <summary>
        /// Adds an <see cref="INotifyDataErrorInfo.ErrorsChanged"/>-handler for explicit removal via
        /// <see cref="RemoveDataErrorsChangedHandler"/>.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="handler">The handler.</param>
        /// <remarks>There is no WeakEvent for <see cref="INotifyDataErrorInfo.ErrorsChanged"/>.</remarks>
        void AddDataErrorsChangedHandler(INotifyDataErrorInfo source, EventHandler<DataErrorsChangedEventArgs> handler);

        /// <summary>
        /// Adds an <see cref="PropertyChanged"/>-handler for the given property name for explicit removal via
        /// <see cref="RemovePropertyChangedHandler"/>.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="handler">The handler.</param>
        /// <remarks><see cref="PropertyChanged"/> is hidden and should not be used directly.</remarks>
        void AddPropertyChangedHandler(string propertyName, EventHandler<PropertyChangedEventArgs> handler);

        /// <summary>
        /// Adds a weakly referencing event handler for explicit removal via <see cref="RemoveWeakEventHandler{TEventSource,TEventArgs}"/>.
        /// </summary>
        /// <typeparam name="TEventSource">The type of the event source.</typeparam>
        /// <typeparam name="TEventArgs">The type of the event arguments.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="handler">The handler.</param>
        void AddWeakEventHandler<TEventSource, TEventArgs>(TEventSource source, string eventName, EventHandler<TEventArgs> handler)
        where TEventArgs : EventArgs;

        /// <summary>
        /// Removes an <see cref="PropertyChanged"/>-handler that was previously added with
        /// <see cref="AddAnyPropertyChangedHandler"/>.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <remarks><see cref="PropertyChanged"/> is hidden and should not be used directly.</remarks>
        void RemoveAnyPropertyChangedHandler(EventHandler<PropertyChangedEventArgs> handler);

        /// <summary>
        /// Removes an <see cref="ICommand.CanExecuteChanged"/>-handler that was previously added with
        /// <see cref="AddCanExecuteChangedHandlerToCommand"/>.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="handler">The handler.</param>
        /// <remarks>There is no WeakEvent for ICommand.CanExecuteChanged.</remarks>
        void RemoveCanExecuteChangedHandlerFromCommand(ICommand command, EventHandler<EventArgs> handler);

        /// <summary>
        /// Removes an <see cref="INotifyCollectionChanged.CollectionChanged"/>-handler that was previously added with
        /// <see cref="AddCollectionChangedHandler"/>.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="handler">The handler.</param>
        /// <remarks>There is no WeakEvent for INotifyCollectionChanged.CollectionChanged.</remarks>
        void RemoveCollectionChangedHandler(INotifyCollectionChanged collection, EventHandler<NotifyCollectionChangedEventArgs> handler);

        /// <summary>
        /// Removes an <see cref="INotifyDataErrorInfo.ErrorsChanged"/>-handler that was previously added with
        /// <see cref="AddDataErrorsChangedHandler"/>.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="handler">The handler.</param>
        /// <remarks>There is no WeakEvent for <see cref="INotifyDataErrorInfo.ErrorsChanged"/>.</remarks>
        void RemoveDataErrorsChangedHandler(INotifyDataErrorInfo source, EventHandler<DataErrorsChangedEventArgs> handler);

        /// <summary>
        /// Removes an <see cref="PropertyChanged"/>-handler that was previously added with
        /// <see cref="AddPropertyChangedHandler"/>.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="handler">The handler.</param>
        /// <remarks><see cref="PropertyChanged"/> is hidden and should not be used directly.</remarks>
        void RemovePropertyChangedHandler(string propertyName, EventHandler<PropertyChangedEventArgs> handler);

        /// <summary>
        /// Removes a weakly subscribed event handler.
        /// </summary>
        /// <typeparam name="TEventSource">The type of the event source.</typeparam>
        /// <typeparam name="TEventArgs">The type of the event arguments.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="handler">The handler.</param>
        void RemoveWeakEventHandler<TEventSource, TEventArgs>(TEventSource source, string eventName, EventHandler<TEventArgs> handler)
        where TEventArgs : EventArgs;

        #endregion
    }
}
