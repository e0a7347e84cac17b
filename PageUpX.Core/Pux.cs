// Part of PageUpX.Core, the maker's framework that is missing from the repository: the global
// container that accessors fall back on.
using PageUpX.Core.IoC;

namespace PageUpX.Core
{
    /// <summary>
    /// Global access to the framework's IoC container.
    /// </summary>
    public static class Pux
    {
        public static IPuxIoCContainer IoC { get; set; } = new PuxIoCContainer();
    }
}
