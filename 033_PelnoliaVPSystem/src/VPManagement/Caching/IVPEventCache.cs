using System;
using System.Collections.Generic;
using System.Linq;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPManagement.Caching
{
    /// <summary>
    /// Cache for handler. Need to unregister every event handler saved in this cache at
    /// closing a project. Because there are many handlers to unregister, need to get
    /// them from cache. The cache is a dictionary with a dictionary as value for the
    /// project gui object as key. The value dictionary contains the event name as key
    /// and the event handler as value. Gets event handler by project gui object and event name.
    /// </summary>
    public interface IVPEventCache
    {
        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }

        /// <summary>
        /// Adds the specified handler to cache. The cache key is the event name.
        /// The cache value is the event handler under the event name of project gui object.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="key">The handler key.</param>
        void Add(Delegate handler, object instance, string key);

        /// <summary>
        /// Removes the specifeid handler of event name and project object instance.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="key">The handler key.</param>
        void Remove(Delegate handler, object instance, string key);

        /// <summary>
        /// Clears all handlers. Check if event handlers are mapped to the project.
        /// Than the third level of dictionary will removed for each project.
        /// </summary>
        /// <param name="instance">The instance.</param>
        void ClearDelegates(object instance);

        /// <summary>
        /// Fetches the event handler. Gets event handler of key.
        /// </summary>
        /// <typeparam name="TResult">Type of event args class. TWhat should an event handler.</typeparam>
        /// <param name="instance">Project object instance.</param>
        /// <param name="key">Handler key.</param>
        /// <returns>The event handler if exits, otherwise null.</returns>
        TResult Fetch<TResult>(object instance, string key);

        /// <summary>
        /// Fetches the group of instances and iterate all. Gets event handler of key
        /// for all project instances.
        /// </summary>
        /// <typeparam name="TResult">The type of the e vent arguments.</typeparam>
        /// <param name="key">The key of event name.</param>
        /// <returns>Returns a collection of <see cref="TResult"/></returns>
        IEnumerable<TResult> FetchGroup<TResult>(string key);

        /// <summary>
        /// Garbage collection. The event cache has a dictionary with exists and existing
        /// events. This method removes all event objects which did not exists. This
        /// mechanismus avoids many try-catch-blocks around the register event 
        /// handling.
        ///
        /// Note. 
        /// For industrial plant objects, cancel coupling
        /// of disposed objects with all event handler.
        /// So e.g. dispose protocol item, any event handler which
        /// is related to him, is removed and clean up.
        /// For industrial projects it is not a problem, because
        /// in dispose project all containing items were disposed
        /// and not existing. But for visualisation and suite level
        /// it becomes a problem, because some item stay alive
        /// outside of industrial projects in virtual environment.
        /// </summary>
        void CleanUp();

        /// <summary>
        /// Cleans up the project event mapping.
        /// </summary>
        void CleanUpProjectEventMapping();

        /// <summary>
        /// Gets the entries of event cache.
        /// </summary>
        /// <returns>Dictionary with event cache entries.</returns>
        Dictionary<object, Dictionary<string, Delegate>> GetEntries();
    }
}
