using System;
using System.Threading.Tasks;
using AASW15.Models;
using AASW15.ViewModels.J1;
using AASW15.ViewModels.WPF.H2;
using EllaLio.Core.Data.Analyzer;
using Xunit;

using static AASW17.Tests.JobsHarness;

namespace AASW17.Tests
{
    public class ViewModelTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test and disposes it, so End runs after every
        /// test.
        /// </summary>
        public void Dispose() => End();

        [Fact]
        public async Task CustomerListBuiltByTheLoaderListsTheArchiveJ1CustomersOnly()
        {
            var memories = NewRun();
            // A QR memory that the customer list must leave out.
            await memories.AddNewMemoryQR("{\"FW\":\"1.08\"}", name: "Qr");
            await memories.SaveCustomer(new TabCustomer { Family = e_AnalyzerType.J1, Name = "Rossi" });

            var vm = await Open<CustomerListViewModel>();

            Assert.Equal("Rossi", Assert.Single(vm.Customers).Name);
            Assert.False(vm.CustomersIsEmpty);
            Assert.False(vm.Busy);
        }

        [Fact]
        public async Task H2PeriodicSettingsSavedOnOneScreenOpenOnTheNext()
        {
            NewRun();
            var first = await Open<H2PeriodicConfigViewModel>();
            // Picks a value different from the current one so the save is observable.
            ushort pause = (ushort)(first.PauseMinutes == 17 ? 23 : 17);
            first.PauseMinutes = pause;
            first.SaveCommand.Execute(null);

            var second = await Open<H2PeriodicConfigViewModel>();
            Assert.Equal(pause, second.PauseMinutes);
        }
    }
}
