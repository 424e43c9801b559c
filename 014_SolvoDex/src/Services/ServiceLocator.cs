using System;
using System.Collections.Generic;

namespace SolvoDex.Services
{
    /// <summary>
    /// The application's registry of services, one object per service interface; the program
    /// registers them at start-up and the model asks for them by interface.
    /// </summary>
    public class ServiceLocator
    {
        private static readonly ServiceLocator m_instance = new ServiceLocator();
        private readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();

        public static ServiceLocator Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// A service registered again replaces the earlier one.
        /// </summary>
        public void AddService<T>(T service)
        {
            lock (m_services)
            {
                m_services[typeof(T)] = service;
            }
        }

        /// <summary>
        /// Returns null when no service of that interface is registered.
        /// </summary>
        public T GetService<T>() where T : class
        {
            object service;
            lock (m_services)
            {
                m_services.TryGetValue(typeof(T), out service);
            }
            return service as T;
        }
    }
}
