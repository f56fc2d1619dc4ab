using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Repositories;
using AASW15.Services;
using AASW15.ViewModels.J1;
using AASW15.ViewModels.WPF.H2;
using AASW17.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using EllaLio.Core.Data.Analyzer;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using Xunit;

namespace AASW17.Tests
{
    public class ViewModelTests
    {
        class TempSave : ISave
        {
            public TempSave(string dir) { DatabasePath = dir; LogDirectory = dir; }
            public string DatabasePath { get; }
            public string LogDirectory { get; }
            public string ShareablePath() => DatabasePath;
        }

        /// <summary>
        /// The services 004 Setup registers that are built so far; the dialog, UI service and
        /// navigation bridge of 004 are not in the build yet and stay empty.
        /// </summary>
        static MvxIoCProvider ViewModelIoC(IMemoriesService memories)
        {
            var ioc = new MvxIoCProvider();
            IPrefService prefs = new PrefService();
            IUtilInfo util = new UtilInfo();
            IMessenger messenger = new WeakReferenceMessenger();
            IVComService vcom = new VComService();
            // Setup registers each service in DependencyService and in the MvvmCross container.
            DependencyService.RegisterSingleton(util);
            DependencyService.RegisterSingleton(prefs);
            DependencyService.RegisterSingleton(messenger);
            DependencyService.RegisterSingleton(memories);
            DependencyService.RegisterSingleton(vcom);
            ioc.RegisterSingleton<ILoggerFactory>(new LoggerFactory());
            ioc.RegisterSingleton(messenger);
            ioc.RegisterSingleton(prefs);
            ioc.RegisterSingleton(util);
            ioc.RegisterSingleton(vcom);
            ioc.RegisterSingleton(memories);
            ioc.RegisterSingleton(typeof(IShellNavigationService), (object)null);
            ioc.RegisterSingleton(typeof(IUIService), (object)null);
            ioc.RegisterSingleton(typeof(IUIDialog), (object)null);
            return ioc;
        }

        [Fact]
        public async Task CustomerListBuiltByTheLoaderListsTheArchiveJ1CustomersOnly()
        {
            JobsHarness.Start();
            var dir = Directory.CreateTempSubdirectory().FullName;
            var memories = new MemoriesService(new MemoriesRepository(new TempSave(dir)), new PrefService());
            await memories.AddNewMemoryQR("{\"FW\":\"1.08\"}", name: "Qr");
            await memories.SaveCustomer(new TabCustomer { Family = e_AnalyzerType.J1, Name = "Rossi" });

            var loader = new MvxViewModelLoader(ViewModelIoC(memories));
            var vm = (CustomerListViewModel)loader.LoadViewModel(new MvxViewModelRequest(typeof(CustomerListViewModel), null, null), null);
            await vm.InitializeTask.Task;

            Assert.Equal("Rossi", Assert.Single(vm.Customers).Name);
            Assert.False(vm.CustomersIsEmpty);
            Assert.False(vm.Busy);
        }

        [Fact]
        public void H2PeriodicSettingsSavedOnOneScreenOpenOnTheNext()
        {
            JobsHarness.Start();
            var dir = Directory.CreateTempSubdirectory().FullName;
            var loader = new MvxViewModelLoader(ViewModelIoC(new MemoriesService(new MemoriesRepository(new TempSave(dir)), new PrefService())));
            var request = new MvxViewModelRequest(typeof(H2PeriodicConfigViewModel), null, null);

            var first = (H2PeriodicConfigViewModel)loader.LoadViewModel(request, null);
            ushort pause = (ushort)(first.PauseMinutes == 17 ? 23 : 17);
            first.PauseMinutes = pause;
            first.SaveCommand.Execute(null);

            var second = (H2PeriodicConfigViewModel)loader.LoadViewModel(request, null);
            Assert.Equal(pause, second.PauseMinutes);
        }
    }
}
