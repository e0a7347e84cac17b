// Stand-in for Prism (Prism.Core/Prism.Forms, not served here): the container contracts (IContainerRegistry,
// IContainerProvider) and a small constructor-injection container with the page-name registry for navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>Registration side of the container.</summary>
    public interface IContainerRegistry
    {
        /// <summary>Registers <typeparamref name="TTo"/> as a new instance per resolution of <typeparamref name="TFrom"/>.</summary>
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        /// <summary>Registers <typeparamref name="T"/> as a new instance per resolution.</summary>
        IContainerRegistry Register<T>();

        /// <summary>Registers a factory called on every resolution of <typeparamref name="T"/>.</summary>
        IContainerRegistry Register<T>(Func<IContainerProvider, T> factory);

        /// <summary>Registers <typeparamref name="TTo"/> as the single shared instance of <typeparamref name="TFrom"/>.</summary>
        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        /// <summary>Registers <typeparamref name="T"/> as a single shared instance.</summary>
        IContainerRegistry RegisterSingleton<T>();

        /// <summary>Registers a factory called once; its result is shared.</summary>
        IContainerRegistry RegisterSingleton<T>(Func<IContainerProvider, T> factory);

        /// <summary>Registers an existing instance of <typeparamref name="T"/>.</summary>
        IContainerRegistry RegisterInstance<T>(T instance);

        /// <summary>Whether <typeparamref name="T"/> was registered.</summary>
        bool IsRegistered<T>();

        /// <summary>Registers a page for navigation under <paramref name="name"/> (default: the type name).</summary>
        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;

        /// <summary>Registers a page and its view model for navigation under <paramref name="name"/> (default: the view's type name).</summary>
        IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page where TViewModel : class;
    }

    /// <summary>Resolution side of the container.</summary>
    public interface IContainerProvider
    {
        /// <summary>Resolves <typeparamref name="T"/> (registered, or any concrete class by constructor injection).</summary>
        T Resolve<T>();

        /// <summary>Resolves <paramref name="type"/>.</summary>
        object Resolve(Type type);

        /// <summary>Resolves <paramref name="type"/>, using <paramref name="parameters"/> for constructor parameters of those types.</summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    /// <summary>A page registered for navigation.</summary>
    internal sealed class ViewRegistration
    {
        public string Name { get; set; }
        public Type ViewType { get; set; }
        public Type ViewModelType { get; set; }
    }

    /// <summary>The container: transient, singleton, instance and factory registrations with constructor injection.</summary>
    internal sealed class PrismContainer : IContainerRegistry, IContainerProvider
    {
        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly Dictionary<string, ViewRegistration> _views = new Dictionary<string, ViewRegistration>();
        private readonly object _gate = new object();

        private sealed class Registration
        {
            public Type Implementation;
            public Func<IContainerProvider, object> Factory;
            public bool IsSingleton;
            public bool HasInstance;
            public object Instance;
        }

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom => Register(typeof(TFrom), typeof(TTo));

        public IContainerRegistry Register<T>() => Register(typeof(T), typeof(T));

        public IContainerRegistry Register(Type from, Type to) => Add(from, new Registration { Implementation = to });

        public IContainerRegistry Register<T>(Func<IContainerProvider, T> factory) => Add(typeof(T), new Registration { Factory = c => factory(c) });

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom => RegisterSingleton(typeof(TFrom), typeof(TTo));

        public IContainerRegistry RegisterSingleton<T>() => RegisterSingleton(typeof(T), typeof(T));

        public IContainerRegistry RegisterSingleton(Type from, Type to) => Add(from, new Registration { Implementation = to, IsSingleton = true });

        public IContainerRegistry RegisterSingleton<T>(Func<IContainerProvider, T> factory) => Add(typeof(T), new Registration { Factory = c => factory(c), IsSingleton = true });

        public IContainerRegistry RegisterInstance<T>(T instance) => RegisterInstance(typeof(T), instance);

        public IContainerRegistry RegisterInstance(Type type, object instance) => Add(type, new Registration { IsSingleton = true, HasInstance = true, Instance = instance });

        public bool IsRegistered<T>() => IsRegistered(typeof(T));

        public bool IsRegistered(Type type)
        {
            lock (_gate)
            {
                return _registrations.ContainsKey(type);
            }
        }

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page => AddView(typeof(TView), null, name);

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>(string name = null) where TView : Page where TViewModel : class
            => AddView(typeof(TView), typeof(TViewModel), name);

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type) => Resolve(type, Array.Empty<(Type, object)>());

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            return Resolve(type, parameters ?? Array.Empty<(Type, object)>(), new Stack<Type>());
        }

        /// <summary>Finds the page registered as <paramref name="name"/>.</summary>
        internal bool TryGetView(string name, out ViewRegistration registration)
        {
            lock (_gate)
            {
                return _views.TryGetValue(name, out registration);
            }
        }

        private IContainerRegistry Add(Type from, Registration registration)
        {
            lock (_gate)
            {
                _registrations[from] = registration;
            }
            return this;
        }

        private IContainerRegistry AddView(Type view, Type viewModel, string name)
        {
            name = string.IsNullOrEmpty(name) ? view.Name : name;
            lock (_gate)
            {
                _views[name] = new ViewRegistration { Name = name, ViewType = view, ViewModelType = viewModel };
                if (!_registrations.ContainsKey(view))
                {
                    _registrations[view] = new Registration { Implementation = view };
                }
            }
            return this;
        }

        private object Resolve(Type type, (Type Type, object Instance)[] parameters, Stack<Type> path)
        {
            foreach (var parameter in parameters)
            {
                if (parameter.Type == type)
                {
                    return parameter.Instance;
                }
            }
            if (type == typeof(IContainerProvider) || type == typeof(IContainerRegistry))
            {
                return this;
            }
            Registration registration;
            lock (_gate)
            {
                _registrations.TryGetValue(type, out registration);
            }
            if (registration == null)
            {
                if (!IsConstructible(type))
                {
                    throw new ResolutionFailedException(type, path, "it is not registered and is not a concrete class");
                }
                return Construct(type, parameters, path);
            }
            if (!registration.IsSingleton)
            {
                return registration.Factory != null ? registration.Factory(this) : Construct(registration.Implementation, parameters, path);
            }
            lock (registration)
            {
                if (!registration.HasInstance)
                {
                    // Singletons never see per-page overrides: they outlive the page being built.
                    registration.Instance = registration.Factory != null
                        ? registration.Factory(this)
                        : Construct(registration.Implementation, Array.Empty<(Type, object)>(), path);
                    registration.HasInstance = true;
                }
                return registration.Instance;
            }
        }

        private static bool IsConstructible(Type type)
        {
            // Forms elements (pages, views) are never made up: a page must come from RegisterForNavigation.
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type) && !typeof(BindableObject).IsAssignableFrom(type);
        }

        private object Construct(Type type, (Type Type, object Instance)[] parameters, Stack<Type> path)
        {
            if (path.Contains(type))
            {
                throw new ResolutionFailedException(type, path, "of a circular dependency");
            }
            path.Push(type);
            try
            {
                var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                    .OrderByDescending(c => c.GetParameters().Length)
                    .ToList();
                if (constructors.Count == 0)
                {
                    throw new ResolutionFailedException(type, path, "it has no public constructor");
                }
                ResolutionFailedException firstFailure = null;
                foreach (var constructor in constructors)
                {
                    var arguments = new List<object>();
                    try
                    {
                        foreach (var parameter in constructor.GetParameters())
                        {
                            arguments.Add(ResolveArgument(parameter, parameters, path));
                        }
                    }
                    catch (ResolutionFailedException failure)
                    {
                        firstFailure ??= failure;
                        continue;
                    }
                    try
                    {
                        return constructor.Invoke(arguments.ToArray());
                    }
                    catch (TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        throw new InvalidOperationException($"The constructor of {type.FullName} threw: {ex.InnerException.Message}", ex.InnerException);
                    }
                }
                throw firstFailure;
            }
            finally
            {
                path.Pop();
            }
        }

        private object ResolveArgument(ParameterInfo parameter, (Type Type, object Instance)[] parameters, Stack<Type> path)
        {
            var type = parameter.ParameterType;
            var canUse = parameters.Any(p => p.Type == type) || IsRegistered(type) || type == typeof(IContainerProvider)
                || type == typeof(IContainerRegistry) || IsConstructible(type);
            if (!canUse && parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }
            if (!canUse)
            {
                throw new ResolutionFailedException(type, path, $"parameter '{parameter.Name}' has an unregistered type");
            }
            return Resolve(type, parameters, path);
        }
    }

    /// <summary>A type could not be built by the container.</summary>
    public class ResolutionFailedException : Exception
    {
        /// <summary>Creates the exception for <paramref name="type"/>, needed along <paramref name="path"/>.</summary>
        public ResolutionFailedException(Type type, IEnumerable<Type> path, string reason)
            : base($"Cannot resolve {type.FullName} because {reason}"
                + (path.Any() ? " (needed by " + string.Join(" <- ", path.Select(t => t.Name)) + ")" : string.Empty) + ".")
        {
            Type = type;
        }

        /// <summary>The type that could not be built.</summary>
        public Type Type { get; }
    }
}
