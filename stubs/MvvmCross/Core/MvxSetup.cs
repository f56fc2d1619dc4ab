// Stand-in for MvvmCross (not served here): the setup that builds the container, the application, the
// view lookup, the navigation and the app start. The platform supplies the views container and the
// view dispatcher.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    public interface IMvxSetup
    {
        void InitializePrimary();
        void InitializeSecondary();
    }

    public abstract class MvxSetup : IMvxSetup
    {
        private static Type _SetupType;
        private static MvxSetup _Instance;

        public static void RegisterSetupType<TMvxSetup>(params Assembly[] assemblies) where TMvxSetup : MvxSetup, new()
        {
            _SetupType = typeof(TMvxSetup);
        }

        /// <summary>
        /// The registered setup, built once.
        /// </summary>
        public static MvxSetup Instance()
        {
            if (_Instance == null)
            {
                if (_SetupType == null)
                    throw new MvvmCross.Exceptions.MvxException("No setup type registered");
                _Instance = (MvxSetup)Activator.CreateInstance(_SetupType);
            }
            return _Instance;
        }

        protected IMvxIoCProvider IocProvider { get; private set; }

        public virtual void InitializePrimary()
        {
            IocProvider = new MvxIoCProvider();
            Mvx.IoCProvider = IocProvider;
            IocProvider.RegisterSingleton<IMvxSetup>(this);

            InitializeFirstChance(IocProvider);
            InitializeLoggingServices(IocProvider);
        }

        public virtual void InitializeSecondary()
        {
            var app = CreateApp(IocProvider);
            IocProvider.RegisterSingleton<IMvxApplication>(app);

            var loader = new MvxViewModelLoader(IocProvider);
            IocProvider.RegisterSingleton<IMvxViewModelLoader>(loader);
            var navigation = new MvxNavigationService(IocProvider, loader, GetViewModelAssemblies());
            IocProvider.RegisterSingleton<IMvxNavigationService>(navigation);

            app.Initialize();

            var views = CreateViewsContainer(IocProvider);
            IocProvider.RegisterSingleton<IMvxViewsContainer>(views);
            views.AddAll(GetViewModelViewLookup());

            var dispatcher = CreateViewDispatcher();
            IocProvider.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
            IocProvider.RegisterSingleton<MvvmCross.Base.IMvxMainThreadAsyncDispatcher>(dispatcher);

            InitializeLastChance(IocProvider);
        }

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
        }

        protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
        }

        /// <summary>
        /// Both logging factories return null here, so nothing is registered unless a setup
        /// overrides them; in MvvmCross both are abstract, so each setup must supply them.
        /// </summary>
        protected virtual ILoggerProvider CreateLogProvider()
        {
            return null;
        }

        protected virtual ILoggerFactory CreateLogFactory()
        {
            return null;
        }

        protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);

        protected abstract IMvxViewsContainer CreateViewsContainer(IMvxIoCProvider iocProvider);

        protected abstract IMvxViewDispatcher CreateViewDispatcher();

        /// <summary>
        /// Views live in the assembly of the program's setup.
        /// </summary>
        protected virtual IEnumerable<Assembly> GetViewAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual IEnumerable<Assembly> GetViewModelAssemblies()
        {
            return MvxAssemblies.WithReferences(GetType().Assembly);
        }

        /// <summary>
        /// Views (IMvxView) named by their MvxViewFor attribute, else by name: "XView" serves
        /// "XViewModel".
        /// </summary>
        protected virtual IDictionary<Type, Type> GetViewModelViewLookup()
        {
            var viewModelsByName = new Dictionary<string, Type>();
            foreach (var type in GetViewModelAssemblies().SelectMany(a => a.CreatableTypes()).Where(t => typeof(IMvxViewModel).IsAssignableFrom(t)))
                viewModelsByName[type.Name] = type;

            var lookup = new Dictionary<Type, Type>();
            foreach (var view in GetViewAssemblies().SelectMany(a => a.CreatableTypes()).Where(t => typeof(IMvxView).IsAssignableFrom(t)))
            {
                var viewFor = view.GetCustomAttribute<MvxViewForAttribute>(false);
                if (viewFor != null)
                    lookup[viewFor.ViewModel] = view;
                else if (viewModelsByName.TryGetValue(view.Name + "Model", out Type viewModel) && !lookup.ContainsKey(viewModel))
                    lookup[viewModel] = view;
            }
            return lookup;
        }

        private void InitializeLoggingServices(IMvxIoCProvider iocProvider)
        {
            var factory = CreateLogFactory();
            if (factory != null)
                iocProvider.RegisterSingleton<ILoggerFactory>(factory);

            var provider = CreateLogProvider();
            if (provider != null)
                iocProvider.RegisterSingleton<ILoggerProvider>(provider);
        }
    }

    public abstract class MvxSetup<TApplication> : MvxSetup where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider)
        {
            return iocProvider.IoCConstruct<TApplication>();
        }
    }

    public static class MvxSetupExtensions
    {
        public static void RegisterSetupType<TMvxSetup>(this object platformApplication, params Assembly[] assemblies) where TMvxSetup : MvxSetup, new()
        {
            MvxSetup.RegisterSetupType<TMvxSetup>(assemblies);
        }
    }
}
