// Part of PageUpX.Core, the maker's framework that is missing from the repository: the IoC
// container that 003's data accessors and register helpers call.
namespace PageUpX.Core.IoC
{
    /// <summary>
    /// Registers types under an interface or as themselves, transient or singleton, and builds
    /// them.
    /// </summary>
    public interface IPuxIoCContainer
    {
        void Register<TInterface, TImplementation>() where TImplementation : class, TInterface;

        void RegisterSingleton<TInterface, TImplementation>() where TImplementation : class, TInterface;

        void RegisterConcreteType<TImplementation>() where TImplementation : class;

        void RegisterConcreteTypeSingleton<TImplementation>() where TImplementation : class;

        T Resolve<T>();
    }
}
