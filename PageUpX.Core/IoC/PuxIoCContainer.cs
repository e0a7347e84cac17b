// Part of PageUpX.Core, the maker's framework that is missing from the repository: a small
// container with constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PageUpX.Core.IoC
{
    /// <summary>
    /// Builds registered types through their public constructor with the most parameters that it
    /// can fill; singletons are built once.
    /// </summary>
    public class PuxIoCContainer : IPuxIoCContainer
    {
        private readonly Dictionary<Type, (Type implementation, bool singleton)> _registrations = new Dictionary<Type, (Type, bool)>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly object _lock = new object();

        public void Register<TInterface, TImplementation>() where TImplementation : class, TInterface
            => Add(typeof(TInterface), typeof(TImplementation), false);

        public void RegisterSingleton<TInterface, TImplementation>() where TImplementation : class, TInterface
            => Add(typeof(TInterface), typeof(TImplementation), true);

        public void RegisterConcreteType<TImplementation>() where TImplementation : class
            => Add(typeof(TImplementation), typeof(TImplementation), false);

        public void RegisterConcreteTypeSingleton<TImplementation>() where TImplementation : class
            => Add(typeof(TImplementation), typeof(TImplementation), true);

        public T Resolve<T>() => (T)Resolve(typeof(T));

        /// <summary>
        /// Builds the type registered for <paramref name="type"/>, or the type itself when it is a
        /// concrete class; throws when nothing can be built.
        /// </summary>
        public object Resolve(Type type)
        {
            lock (_lock)
            {
                if (_registrations.TryGetValue(type, out var registration))
                {
                    if (!registration.singleton)
                        return Build(registration.implementation);
                    if (!_singletons.TryGetValue(type, out var instance))
                        _singletons[type] = instance = Build(registration.implementation);
                    return instance;
                }
                if (type.IsClass && !type.IsAbstract)
                    return Build(type);
                throw new InvalidOperationException($"No registration for {type.FullName}.");
            }
        }

        private void Add(Type service, Type implementation, bool singleton)
        {
            lock (_lock)
            {
                _registrations[service] = (implementation, singleton);
                _singletons.Remove(service);
            }
        }

        private object Build(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(x => x.GetParameters().Length)
                .FirstOrDefault(x => x.GetParameters().All(CanFill))
                ?? throw new InvalidOperationException($"No constructor of {type.FullName} can be filled.");
            var arguments = constructor.GetParameters()
                .Select(x => _registrations.ContainsKey(x.ParameterType) || !x.HasDefaultValue ? Resolve(x.ParameterType) : x.DefaultValue)
                .ToArray();
            return constructor.Invoke(arguments);
        }

        private bool CanFill(System.Reflection.ParameterInfo parameter)
            => parameter.HasDefaultValue || _registrations.ContainsKey(parameter.ParameterType)
               || (parameter.ParameterType.IsClass && !parameter.ParameterType.IsAbstract && parameter.ParameterType != typeof(string));
    }
}
