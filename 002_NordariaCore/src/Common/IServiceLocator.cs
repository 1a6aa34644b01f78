namespace Nordaria.Core.Common
{
    /// <summary>
    /// Service Locator
    /// </summary>
    /// <remarks>
    /// A service locator keeps track of domain specific services (classes or interfaces).<br/>
    /// The service locator commonly uses a factory to create new Service Instances.
    /// </remarks>
    public interface IServiceLocator
    {
        /// <summary>
        /// Resolves the provided service (reference type)
        /// </summary>
        /// <exception cref="NullReferenceException">If the Service is not available</exception>
        T Resolve<T>() where T : class;

        /// <summary>
        /// Adds a <see cref="factory">Service Factory</see> as <see cref="T"/> type to the known services.<br/>
        /// The existing factory with the same type will be overwritten.
        /// </summary>
        void Add<T>(Func<T> factory) where T : class;

        /// <summary>
        /// Adds a <see cref="factory">Service Factory</see> as <see cref="T"/> type <see cref="C"/> to the known services.<br/>
        /// The existing factory with the same type will be overwritten.
        /// </summary>
        void Add<T, C>() where T : class where C : T, new();
        
        /// <summary>
        /// Adds a <see cref="factory">Service Factory</see> as a singleton to the known services.<br/>
        /// The existing factory with the same type will be overwritten.
        /// </summary>
        void AddSingleton<T>(Func<T> factory) where T : class;


        /// <summary>
        /// Adds an object as a singleton to the known services.<br/>
        /// The existing factory with the same type will be overwritten.
        /// </summary>
        void AddSingleton<T>(T singletonObject) where T : class;

        /// <summary>
        /// Checks if a service has already been registered
        /// </summary>
        bool HasService<T>() where T : class;
    }
}
