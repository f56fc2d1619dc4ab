// Stand-in for MvvmCross (not served here): the navigation service: routes "mvx://Name[/?key=value&...]"
// to the view model type of that name, builds it through the view model loader and hands it to the
// view dispatcher.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation
{
    public class MvxNavigationService : IMvxNavigationService
    {
        private const string Scheme = "mvx://";

        private readonly IMvxIoCProvider _IoC;
        private readonly IMvxViewModelLoader _Loader;
        private readonly Dictionary<string, Type> _Routes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public MvxNavigationService(IMvxIoCProvider ioc, IMvxViewModelLoader loader, IEnumerable<Assembly> viewModelAssemblies)
        {
            _IoC = ioc;
            _Loader = loader;
            // Routes are built from the name of every view model type in the given assemblies,
            // both alone and with the last segment of its namespace. MvvmCross itself matches a
            // URL only against the regular-expression routes declared with its MvxNavigation
            // attribute.
            foreach (var type in viewModelAssemblies.SelectMany(a => a.CreatableTypes()).Where(t => typeof(IMvxViewModel).IsAssignableFrom(t)))
            {
                _Routes[type.Name] = type;
                // Types of the same name in sibling namespaces are told apart by their last segment: mvx://K2/MeasuresListViewModel.
                _Routes[type.Namespace.Split('.').Last() + "/" + type.Name] = type;
            }
        }

        /// <summary>
        /// This stub raises only DidNavigate. The MvvmCross service also raises WillNavigate before
        /// a navigation, and WillClose and DidClose around closing.
        /// </summary>
        public event EventHandler<IMvxNavigateEventArgs> DidNavigate;

        private IMvxViewDispatcher ViewDispatcher => _IoC.Resolve<IMvxViewDispatcher>();

        /// <summary>
        /// The route's name is the view model type name; the query holds the parameters as
        /// key=value pairs (values are not URL-encoded): a JSON value ends where the JSON ends, any
        /// other value at the next "&amp;key=". An unknown route
        /// gives false.
        /// </summary>
        public async Task<bool> Navigate(string path, IMvxBundle presentationBundle = null)
        {
            if (!TryParseRoute(path, out Type viewModelType, out IMvxBundle parameters))
                return false;

            var request = new MvxViewModelRequest(viewModelType, parameters, presentationBundle);
            var viewModel = _Loader.LoadViewModel(request, null);
            return await Show(viewModel, presentationBundle);
        }

        public async Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null)
        {
            var request = new MvxViewModelRequest(viewModelType, null, presentationBundle);
            var viewModel = _Loader.LoadViewModel(request, null);
            return await Show(viewModel, presentationBundle);
        }

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel
        {
            return Navigate(typeof(TViewModel), presentationBundle);
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null) where TViewModel : IMvxViewModel<TParameter>
        {
            var request = new MvxViewModelRequest(typeof(TViewModel), null, presentationBundle);
            var viewModel = _Loader.LoadViewModel(request, param, null);
            return await Show(viewModel, presentationBundle);
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            return ViewDispatcher.ChangePresentation(new MvxClosePresentationHint(viewModel));
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            return ViewDispatcher.ChangePresentation(hint);
        }

        private async Task<bool> Show(IMvxViewModel viewModel, IMvxBundle presentationBundle)
        {
            var request = new MvxViewModelInstanceRequest(viewModel) { PresentationValues = presentationBundle?.Data };
            bool shown = await ViewDispatcher.ShowViewModel(request);
            DidNavigate?.Invoke(this, new MvxNavigateEventArgs(viewModel));
            return shown;
        }

        private bool TryParseRoute(string path, out Type viewModelType, out IMvxBundle parameters)
        {
            viewModelType = null;
            parameters = null;
            if (path == null || !path.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
                return false;

            string rest = path.Substring(Scheme.Length);
            string query = null;
            int queryIndex = rest.IndexOf('?');
            if (queryIndex >= 0)
            {
                query = rest.Substring(queryIndex + 1);
                rest = rest.Substring(0, queryIndex);
            }

            string name = rest.Trim('/');
            if (!_Routes.TryGetValue(name, out viewModelType))
                return false;

            var data = new Dictionary<string, string>();
            int position = 0;
            while (!string.IsNullOrEmpty(query) && position < query.Length)
            {
                var key = Regex.Match(query.Substring(position), @"^([A-Za-z_][A-Za-z0-9_]*)=");
                if (!key.Success)
                    break;
                int start = position + key.Length;
                int end = JsonValueEnd(query, start);
                if (end < 0)
                {
                    var next = Regex.Match(query.Substring(start), @"&[A-Za-z_][A-Za-z0-9_]*=");
                    end = next.Success ? start + next.Index : query.Length;
                }
                data[key.Groups[1].Value] = query.Substring(start, end - start);
                position = end + 1;
            }
            parameters = new MvxBundle(data);
            return true;
        }

        /// <summary>
        /// The end of a JSON value starting at start when one is there and is followed by "&amp;"
        /// or the end of the query, else -1.
        /// </summary>
        private static int JsonValueEnd(string query, int start)
        {
            string rest = query.Substring(start);
            var bytes = Encoding.UTF8.GetBytes(rest);
            try
            {
                var reader = new Utf8JsonReader(bytes, new JsonReaderOptions { AllowMultipleValues = true });
                if (!reader.Read())
                    return -1;
                reader.Skip();
                int length = Encoding.UTF8.GetCharCount(bytes, 0, (int)reader.BytesConsumed);
                if (length == rest.Length || rest[length] == '&')
                    return start + length;
            }
            catch (JsonException)
            {
            }
            return -1;
        }
    }
}
