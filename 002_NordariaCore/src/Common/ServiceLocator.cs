/*
 * A static facade over a replaceable IServiceLocator that maps a type key either to a factory,
 * which creates a new instance on each Resolve, or to a singleton. Each facade call first requires
 * the key to be an interface, unless checkForInterfaceType is false, and then forwards to the
 * current instance. By default that instance is a ServiceLocatorBase that keeps one
 * ServiceLocatorItem per type in a dictionary. Registering the same type again replaces the
 * earlier entry.
 */
using System;
using System.Collections.Generic;

namespace Nordaria.Core.Common {
    public class ServiceLocator {
        private static IServiceLocator m_Instance = new ServiceLocatorBase();

        /// <summary>
        /// Replaces the whole registry, so registrations made on the previous locator do not carry
        /// over; passing null makes later calls throw.
        /// </summary>
        public static void SetLocator(IServiceLocator locator) {
            m_Instance = locator;
        }

        public static void Add<T>(Func<T> factory, bool checkForInterfaceType = true) where T : class {
            CheckInitialisation<T>(checkForInterfaceType);
            m_Instance.Add(factory);
        }

        public static void Add<T, C>(bool checkForInterfaceType = true) where T : class where C : T, new() {
            CheckInitialisation<T>(checkForInterfaceType);
            m_Instance.Add<T, C>();
        }

        public static void AddSingleton<T>(Func<T> factory, bool checkForInterfaceType = true) where T : class {
            CheckInitialisation<T>(checkForInterfaceType);
            m_Instance.AddSingleton(factory);
        }

        public static void AddSingleton<T>(T singletonObject, bool checkForInterfaceType = true) where T : class {
            CheckInitialisation<T>(checkForInterfaceType);
            m_Instance.AddSingleton<T>(singletonObject);
        }

        public static T Resolve<T>(bool checkForInterfaceType = true) where T : class {
            CheckInitialisation<T>(checkForInterfaceType);
            return m_Instance.Resolve<T>();
        }

        public static bool HasService<T>(bool checkForInterfaceType = true) where T : class {
            CheckInitialisation<T>(checkForInterfaceType);
            return m_Instance.HasService<T>();
        }

        /// <summary>
        /// The interface check runs first, so with a null locator a class key still gets the
        /// interface error rather than the initialization error.
        /// </summary>
        private static void CheckInitialisation<T>(bool checkForInterfaceType) where T : class {
            if (checkForInterfaceType && !typeof(T).IsInterface) {
                throw new ApplicationException("You must explicitly specify the interface type when calling ServiceLocator functions. Or if the class doesn't implement an interface, set checkForInterfaceType to false.");
            } else if (m_Instance == null) {
                throw new Exception("ServiceLocator is not initialized");
            }
        }
    }

    /// <summary>
    /// Holds either a ready object, a singleton created on first use, or a factory that is called
    /// on every Resolve.
    /// </summary>
    public class ServiceLocatorItem<T> where T : class {
        private bool m_IsSingleton;
        private T m_SingleTonObject;
        private Func<T> m_Factory;

        public ServiceLocatorItem(T singletonObject) {
            m_IsSingleton = true;
            m_SingleTonObject = singletonObject;
        }

        public ServiceLocatorItem(Func<T> factory, bool isSingleton = false) {
            m_Factory = factory;
            m_IsSingleton = isSingleton;
            m_SingleTonObject = default(T);
        }

        /// <summary>
        /// A lazy singleton is built on the first Resolve and cached; if its factory returns null,
        /// it is called again next time, and a singleton registered as a null object always returns
        /// null.
        /// </summary>
        public T Resolve() {
            if (m_IsSingleton) {
                if (m_Factory != null && m_SingleTonObject == null) {
                    m_SingleTonObject = m_Factory();
                }

                return m_SingleTonObject;
            }

            return m_Factory();
        }
    }


    public class ServiceLocatorBase : IServiceLocator {
        /// <summary>
        /// Each value is a ServiceLocatorItem&lt;T&gt; stored as object, with T equal to the key
        /// type, which keeps the cast in Resolve valid.
        /// </summary>
        private Dictionary<Type, object> m_LocatorItems = new Dictionary<Type, object>();

        public void Add<T>(Func<T> factory) where T : class {
            m_LocatorItems[typeof(T)] = new ServiceLocatorItem<T>(factory, false);
        }

        public void Add<T, C>() where T : class where C : T, new() {
            // C must have a parameterless constructor, and each Resolve creates a new C.
            Add<T>(() => new C());
        }

        public void AddSingleton<T>(Func<T> factory) where T : class {
            m_LocatorItems[typeof(T)] = new ServiceLocatorItem<T>(factory, true);
        }

        public void AddSingleton<T>(T singletonObject) where T : class {
            m_LocatorItems[typeof(T)] = new ServiceLocatorItem<T>(singletonObject);
        }

        public bool HasService<T>() where T : class {
            Type type = typeof(T);
            return m_LocatorItems.ContainsKey(type);
        }

        public virtual T Resolve<T>() where T : class {
            Type type = typeof(T);

            if (m_LocatorItems.ContainsKey(type)) {
                ServiceLocatorItem<T> item = (ServiceLocatorItem<T>)m_LocatorItems[type];
                return item.Resolve();
            }

            // An unregistered type throws instead of returning null; call HasService first to test
            // for it.
            throw new Exception("ServiceLocator cannot resolve type " + type.ToString());
        }
    }
}
