/*
 * Caches service lookups by type on top of Caliburn.Micro's IoC container. It remembers both the
 * instances it found and the types whose lookup threw, so IoC is asked about a type at most once
 * until Dispose clears both caches. AddService stores an instance directly, unless the type is
 * already cached as found. The instance is created lazily, and its constructor registers it with
 * an IGrimReaper if one can be found.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Utilities
{
    public class ServiceLocator : IDisposable
    {
        private static ServiceLocator _instance;
        Dictionary<Type, object> _alreadyFoundServices = new Dictionary<Type, object>();
        HashSet<Type> _servicesNotFound = new HashSet<Type>();

        ServiceLocator()
        {
            // The constructor runs before _instance is assigned, so this lookup goes through the
            // new object's own empty caches.
            IGrimReaper reaper = GetService<IGrimReaper>();
            if(reaper != null)
            {
                reaper.EnsureEventualDoom(this);
            }
        }

        public static ServiceLocator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ServiceLocator();
                }
                return _instance;
            }
        }

        public T GetService<T>() where T : class
        {
            Type t = typeof(T);
            if (_alreadyFoundServices.ContainsKey(t))
            {
                // Instances stored with AddService<T> are also returned here. The cast throws if
                // the stored object is not a T.
                return (T)_alreadyFoundServices[t];
            }

            if (_servicesNotFound.Contains(t))
            {
                return null;
            }

            try
            {
                var service = IoC.Get<T>();
                _alreadyFoundServices.Add(t, service);
                return service;
            }
            catch
            {
                // Any exception from IoC.Get marks the type as missing, so later calls return null
                // without asking IoC again.
                _servicesNotFound.Add(t);
            }

            return null;
        }

        public void AddService<T>(object instance)
        {
            Type t = typeof(T);
            if (_alreadyFoundServices.ContainsKey(t))
            {
                // A type cached as not found can still be added. GetService checks the found
                // services first, so the added instance wins.
                throw new Exception("Service already added");
            }
            _alreadyFoundServices.Add(t, instance);
        }

        public void Dispose()
        {
            _alreadyFoundServices.Clear();
            _servicesNotFound.Clear();
        }

        /// <summary>
        /// Clears the caches and drops the instance, so the next Instance access builds a fresh
        /// locator.
        /// </summary>
        public static void UnitTesting_ResetServiceLocator()
        {
            if (_instance != null)
            {
                _instance.Dispose();
                _instance = null;
            }
        }
    }
}
