// Stand-in for MvvmCross (not served here): building a view model through the IoC and running its
// start lifecycle (Init with the parameters, ReloadState, Start, Prepare, Initialize).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState);
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        private readonly IMvxIoCProvider _IoC;

        public MvxViewModelLoader(IMvxIoCProvider ioc)
        {
            _IoC = ioc;
        }

        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
                return instanceRequest.ViewModelInstance;

            // A constructor or lifecycle call that throws lets its exception out unchanged here,
            // unlike MvvmCross, which wraps the failure in an MvxException.
            var viewModel = (IMvxViewModel)_IoC.IoCConstruct(request.ViewModelType);
            RunLifecycle(viewModel, request, savedState, null);
            return viewModel;
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
                return instanceRequest.ViewModelInstance;

            var viewModel = (IMvxViewModel)_IoC.IoCConstruct(request.ViewModelType);
            RunLifecycle(viewModel, request, savedState, () => ((IMvxViewModel<TParameter>)viewModel).Prepare(param));
            return viewModel;
        }

        private static void RunLifecycle(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState, Action prepareWithParameter)
        {
            var parameters = new MvxBundle(request.ParameterValues);
            viewModel.Init(parameters);
            CallBundleMethods(viewModel, "Init", parameters);

            if (savedState != null)
            {
                viewModel.ReloadState(savedState);
                CallBundleMethods(viewModel, "ReloadState", savedState);
            }

            viewModel.Start();
            viewModel.Prepare();
            prepareWithParameter?.Invoke();
            viewModel.InitializeTask = MvxNotifyTask.Create(() => viewModel.Initialize());
        }

        /// <summary>
        /// Calls each public method of that name whose parameters are named in the bundle (a
        /// parameter with a default value may be missing), converting the text to the parameter
        /// type.
        /// </summary>
        private static void CallBundleMethods(IMvxViewModel viewModel, string methodName, IMvxBundle bundle)
        {
            var methods = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == methodName)
                .Where(m => !m.GetParameters().Any(p => typeof(IMvxBundle).IsAssignableFrom(p.ParameterType)))
                .Where(m => m.GetParameters().Length > 0);

            foreach (var method in methods)
            {
                var parameters = method.GetParameters();
                var arguments = new object[parameters.Length];
                bool complete = true;
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (bundle.Data.TryGetValue(parameters[i].Name, out string text))
                        arguments[i] = Convert(text, parameters[i].ParameterType);
                    else if (parameters[i].HasDefaultValue)
                        arguments[i] = parameters[i].DefaultValue;
                    else
                    {
                        complete = false;
                        break;
                    }
                }

                if (complete)
                    method.Invoke(viewModel, arguments);
            }
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(string) || text == null)
                return text;

            var converter = TypeDescriptor.GetConverter(type);
            return converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
        }
    }
}
