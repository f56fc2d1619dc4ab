// Stand-in for MvvmCross (not served here): the core application: its service registration and the
// custom app start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Creatable types of the application's assembly and of the program's own assemblies it
        /// references (its shared core is a separate assembly here).
        /// </summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return MvxAssemblies.WithReferences(GetType().Assembly).SelectMany(a => a.CreatableTypes());
        }

        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
        }
    }

    public static class MvxAssemblies
    {
        /// <summary>
        /// The assembly and the assemblies it references, leaving out the runtime's, the
        /// framework's (System.*, Microsoft.*) and this library's.
        /// </summary>
        public static IEnumerable<Assembly> WithReferences(Assembly assembly)
        {
            var result = new List<Assembly> { assembly };
            foreach (var name in assembly.GetReferencedAssemblies())
            {
                if (name.Name.StartsWith("System", StringComparison.Ordinal) || name.Name.StartsWith("Microsoft.", StringComparison.Ordinal)
                    || name.Name.StartsWith("MvvmCross", StringComparison.Ordinal) || name.Name == "netstandard" || name.Name == "mscorlib")
                    continue;

                try
                {
                    result.Add(Assembly.Load(name));
                }
                catch (Exception)
                {
                }
            }
            return result.Distinct();
        }
    }
}
