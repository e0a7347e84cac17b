// Part of PageUpX.Core, the maker's framework that is missing from the repository: the container
// behind Pux.IoC, with what 003's register helpers and data accessors call.
using System;
using System.Collections.Concurrent;

namespace PageUpX.Core.IoC
{
    /// <summary>
    /// Builds the type registered for a type through its parameterless constructor, as 003's
    /// accessors resolve their DTOs; a singleton is built once.
    /// </summary>
    public class PuxIoCContainer : IPuxIoCContainer
    {
        private readonly ConcurrentDictionary<Type, Func<object>> _factories = new ConcurrentDictionary<Type, Func<object>>();

        public void Register<TInterface, TImplementation>() where TImplementation : class, TInterface
            => _factories[typeof(TInterface)] = () => Activator.CreateInstance<TImplementation>();

        public void RegisterSingleton<TInterface, TImplementation>() where TImplementation : class, TInterface
        {
            var instance = new Lazy<TImplementation>(Activator.CreateInstance<TImplementation>);
            _factories[typeof(TInterface)] = () => instance.Value;
        }

        public void RegisterConcreteType<TImplementation>() where TImplementation : class
            => Register<TImplementation, TImplementation>();

        public void RegisterConcreteTypeSingleton<TImplementation>() where TImplementation : class
            => RegisterSingleton<TImplementation, TImplementation>();

        public T Resolve<T>()
            => _factories.TryGetValue(typeof(T), out var factory) ? (T)factory() : throw new InvalidOperationException($"No registration for {typeof(T).FullName}.");
    }
}
