using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using AASW15.Interfaces;
using AASW15.Services;

using AASW17.Mvvm;

using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace AASW17.Interfaces
{
    /// <summary>
    /// Maps Shell-style routes onto MvvmCross URI navigation and remembers the shown view
    /// models for closing.
    /// </summary>
    internal class MvxBridgeNavigationService : IShellNavigationService, IMixedNavigationService
    {
        private IMvxNavigationService _mvxNavi;
        private IMvxApplication _app;
        private IMvxViewModel? _currentVm;
        private readonly Stack<IMvxViewModel> _previousVms = new Stack<IMvxViewModel>();

        public MvxBridgeNavigationService(IMvxNavigationService navi, IMvxApplication app)
        {
            _mvxNavi = navi;
            _app = app;
            _currentVm = null;

            // The most recently navigated view model is current; earlier ones are stacked below it.
            _mvxNavi.DidNavigate += (sender, args) =>
            {
                if (_currentVm != null)
                    _previousVms.Push(_currentVm);
                _currentVm = args.ViewModel;
            };
        }

        public Task NavigateToAsync(string route, IDictionary<string, object>? routeParameters = null)
        {
            // A route starting with ".." only closes the current view model, whatever follows it.
            // A leading slash marks a root route and every "//" is stripped, so "//Home" becomes
            // "Home".
            if (route.StartsWith(".."))
            {
                /*
                    Close current page route
                */
                return this.PopAsync();
            }
            else if (route.StartsWith("/"))
            {
                /*
                 * Root Menu Page
                */
                route = route.Replace("//", "");
            }

            if (routeParameters != null)
            {
                // Parameters become a query string with JSON-encoded values, so {id: 5, name: "a"}
                // on "Page" yields Page/?id=5&name="a".
                route += "/?";

                bool isFirst = true;
                foreach (var kvp in routeParameters)
                {
                    if (!isFirst)
                    {
                        route += "&";
                    }

                    route += kvp.Key + "=" + JsonConvert.SerializeObject(kvp.Value);

                    isFirst = false;
                }
            }

            return _mvxNavi.Navigate("mvx://" + route);
        }

        public Task PopAsync()
        {
            if (_currentVm != null)
            {
                var vm = _currentVm;
                // The previous view model is restored before closing, so the stack shrinks by one
                // per pop. With an empty stack, current becomes null and later pops do nothing.
                _currentVm = _previousVms.Count > 0 ? _previousVms.Pop() : null;
                return _mvxNavi.Close(vm);
            }

            return Task.CompletedTask;
        }

        public async Task PopToRootAsync()
        {
            // Stops once the stack is empty, leaving the first navigated view model open.
            while (_currentVm != null && _previousVms.Count > 0)
                await PopAsync();
        }

        public async Task GoBackFullScreen()
        {
            // The resolved hint must already hold all five hint keys, or SetPresentationHints logs
            // an error and leaves the go-back flag unset.
            var config = Microsoft.Maui.Controls.DependencyService.Resolve<MvvmCross.ViewModels.MvxPresentationHint>();
            config.SetPresentationHints(AASW17.Mvvm.MvvmExtension.e_MvxAction.GoBackFullScreen, 1, null);
            await _mvxNavi.ChangePresentation(config);
        }

        public IMvxNavigationService NavigationService => _mvxNavi;
    }
}
