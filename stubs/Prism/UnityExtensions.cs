// Stand-in for Prism.Unity's RegisterTypeForNavigation: registers a view type under its class name.
using Microsoft.Practices.Unity;

namespace Prism.Unity
{
    public static class UnityExtensions
    {
        public static IUnityContainer RegisterTypeForNavigation<T>(this IUnityContainer container)
        {
            return container.RegisterType(typeof(object), typeof(T), typeof(T).Name);
        }
    }
}
