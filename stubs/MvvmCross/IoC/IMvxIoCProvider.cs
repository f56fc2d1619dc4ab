// Stand-in for MvvmCross (not served here): the IoC container contract.
using System;

namespace MvvmCross.IoC
{
    /// <summary>
    /// MvvmCross's contract also has RegisterType and CallbackWhenRegistered, which this stub
    /// lacks.
    /// </summary>
    public interface IMvxIoCProvider
    {
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
    }
}
