using System;
using System.Collections.Generic;

namespace EcViewModel.DialogService
{
    /// <summary>
    /// Holds one instance per service interface; the program registers the services at its
    /// start and removes them when it ends.
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        public static void RegisterSingleton<TInterface, TImplementation>()
            where TImplementation : TInterface, new()
        {
            lock (Services)
                Services[typeof(TInterface)] = new TImplementation();
        }

        /// <summary>
        /// Removes the service only while it is an instance of TImplementation.
        /// </summary>
        public static void UnRegisterSingleton<TInterface, TImplementation>()
            where TImplementation : TInterface
        {
            lock (Services)
            {
                object service;
                if (Services.TryGetValue(typeof(TInterface), out service) && service is TImplementation)
                    Services.Remove(typeof(TInterface));
            }
        }

        public static T Resolve<T>()
        {
            lock (Services)
            {
                object service;
                if (!Services.TryGetValue(typeof(T), out service))
                    throw new InvalidOperationException("No service registered for " + typeof(T).Name);
                return (T)service;
            }
        }
    }
}
