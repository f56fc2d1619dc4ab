// Stand-in for MvvmCross (not served here): an IoC container with singletons, lazy singletons,
// types built per resolve and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly object _Lock = new object();
        private readonly Dictionary<Type, Func<object>> _Resolvers = new Dictionary<Type, Func<object>>();

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), theObject);
        }

        public void RegisterSingleton(Type tInterface, object theObject)
        {
            lock (_Lock)
                _Resolvers[tInterface] = () => theObject;
        }

        /// <summary>
        /// The constructor runs on the first resolve only; later resolves return the same object.
        /// </summary>
        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            var lazy = new Lazy<object>(theConstructor, true);
            lock (_Lock)
                _Resolvers[tInterface] = () => lazy.Value;
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            RegisterSingleton(typeof(TInterface), () => IoCConstruct(typeof(TType)));
        }

        public bool CanResolve(Type type)
        {
            lock (_Lock)
                return _Resolvers.ContainsKey(type);
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            if (TryResolve(type, out object resolved))
                return resolved;
            throw new MvvmCross.Exceptions.MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            bool ok = TryResolve(typeof(T), out object obj);
            resolved = obj as T;
            return ok;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_Lock)
                _Resolvers.TryGetValue(type, out resolver);

            resolved = resolver?.Invoke();
            return resolver != null;
        }

        public T IoCConstruct<T>() where T : class
        {
            return (T)IoCConstruct(typeof(T));
        }

        /// <summary>
        /// Builds the type through the public constructor with the most parameters that can all be
        /// resolved (a parameter with a default value may stay unresolved).
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length);

            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var arguments = new object[parameters.Length];
                bool resolvedAll = true;
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (TryResolve(parameters[i].ParameterType, out object value))
                        arguments[i] = value;
                    else if (parameters[i].HasDefaultValue)
                        arguments[i] = parameters[i].DefaultValue;
                    else
                    {
                        resolvedAll = false;
                        break;
                    }
                }

                if (resolvedAll)
                    return constructor.Invoke(arguments);
            }

            throw new MvvmCross.Exceptions.MvxIoCResolveException("Failed to construct {0}: no constructor whose parameters can all be resolved", type.FullName);
        }
    }
}
