/*
 * Drives view models through the shared JobsHarness. Each test starts a fresh run with NewRun,
 * opens screens through the harness and checks what they load, save or show. Dispose ends the run
 * after every test. The tests reach the harness's Analyzer, Session and Dialog state directly.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels.J1;
using AASW15.ViewModels.WPF.H2;
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Utility.Core;
using Xunit;

using static AASW17.Tests.JobsHarness;

namespace AASW17.Tests
{
    public class ViewModelTests : IDisposable
    {
        public void Dispose() => End();

        [Fact]
        public async Task CustomerListBuiltByTheLoaderListsTheArchiveJ1CustomersOnly()
        {
            var memories = NewRun();
            // The QR memory is an archive entry besides the customer, and only the customer may
            // appear in the list.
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
            // Picks a value different from whatever the screen loaded: 17, or 23 if it already is
            // 17. That way a screen that never saved cannot pass.
            ushort pause = (ushort)(first.PauseMinutes == 17 ? 23 : 17);
            first.PauseMinutes = pause;
            first.SaveCommand.Execute(null);

            var second = await Open<H2PeriodicConfigViewModel>();
            Assert.Equal(pause, second.PauseMinutes);
        }

        [Fact]
        public async Task H2SensorSaveTappedAgainWhileTheFirstRunsStaysBusy()
        {
            NewRun();
            await Home();
            // Copies the session's private addon value into the fake analyzer through reflection.
            Analyzer.CrcAddon = (string)typeof(SessionService).GetMethod("GetAddonD", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Session, null);
            // Builds a sensor record from 204 zero bytes; only the sensor name and gas are then
            // set.
            var data = Utility.FromRawByte<DataStructs.SENSOR_DATA>(new byte[204]);
            (data.id.sensor_name, data.id.gas) = (SENS_NAME_ENUM.SENS_AAS10P, SENS_GAS_TYPE_ENUM.SENS_GAS_CxHy);
            var h2 = await Open<H2SensorViewModel>(new H2SensorEditInfo(new Sensor(Utility.ToRawByte(data))));

            Analyzer.Mute = true;   // the first save waits for the analyzer's reply
            h2.LinearSaveCommand.Execute(null);
            // This second tap arrives while the first save is still waiting. The screen must stay
            // Busy and, once done, raise no prompt.
            h2.LinearSaveCommand.Execute(null);
            Assert.True(h2.Busy);
            Analyzer.Mute = false;
            await Until(() => !h2.Busy);
            Assert.Empty(JobsHarness.Dialog.Prompts);
        }
    }
}
