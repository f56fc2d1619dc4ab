/*
 * Edits one fuel entry of the paired analyzer. Init deserializes the incoming JSON into the fuel
 * type for the device family. Prepare keeps that original and a copy, and the copy takes the
 * edits. SaveCommand stamps the copy with Pattern and Version, which are read from the first entry
 * of the analyzer's valid-fuel list. It sends the copy to the device only when its raw bytes
 * differ from the original, and then pops the page.
 */
using System;
using System.Windows.Input;
using EllaLio.Core.Data.Analyzer;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using Microsoft.Maui.Controls;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF
{
    public class FuelEditViewModel : BaseContentViewModel<FuelLib>
	{
        private FuelLib _OriginalFuel;
        private FuelLib _FuelSelected;

        private bool _SaveButtonEnabled;

        public FuelEditViewModel(ILoggerFactory logP, IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, IUIDialog dialog, IShellNavigationService navigation, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true) 
        {
            _SaveButtonEnabled = true;
        }

        public override void Init(string extra)
        {
            FuelLib fuel;
            // K1 devices get K1Combustible, J1 devices get J1Fuel, and any other family gets Fuel.
            // JSON that yields null makes Prepare throw.
            if (_SessionService.PairedDevice.Family == e_AnalyzerType.K1)
            {
                fuel = JsonConvert.DeserializeObject<EllaLio.Core.K1.Data.Analyzer.K1Combustible>(extra);
            }
            else if (_SessionService.PairedDevice.Family == e_AnalyzerType.J1)
            {
                fuel = JsonConvert.DeserializeObject<MITEVEX.J1Comm.Data.J1Fuel>(extra);
            }
            else
            {
                fuel = JsonConvert.DeserializeObject<Fuel>(extra);
            }
            Prepare(fuel);
        }

        public override void Prepare(FuelLib fuel)
        {
            _OriginalFuel = fuel ?? throw new Exception("Null fuel");
            // Edits go to this copy, so _OriginalFuel stays the baseline for the byte comparison
            // in SaveCommand.
            _FuelSelected = fuel?.Copy();
        }

        public FuelLib FuelSelected => _FuelSelected;

        public bool SaveButtonEnabled
        {
            get { return _SaveButtonEnabled; }
            set
            {
                SetProperty(ref _SaveButtonEnabled, value);
            }
        }

        /// <summary>
        /// Density can be edited only when Phase is 0; with no fuel selected it is disabled.
        /// </summary>
        public bool DensityEnabled => _FuelSelected?.Phase == 0;

        public ICommand SaveCommand => new Command(async () =>
        {
            try
            {
                if (_FuelSelected == null) return;

                // Disables the button while saving. The finally block re-enables it on every exit,
                // including the early return.
                SaveButtonEnabled = false;
                //for the new created fuel
                if (string.IsNullOrWhiteSpace(_FuelSelected?.Name))
                {
                    // A fuel with a blank name gets Pattern 255. A named fuel takes the pattern of
                    // the first valid fuel.
                    _FuelSelected.Pattern = Byte.MaxValue;
                }
                else
                {
                    _FuelSelected.Pattern = this.Pattern;
                }
                _FuelSelected.Version = this.Version;
                //Check whether we are changed.
                if (!DataStructsFunctions.ByteArrayCompare(_FuelSelected.ToRawByte(), _OriginalFuel.ToRawByte()))
                {
                    Logger.I($"editing fuel #{_FuelSelected.Number} {_FuelSelected.Name}");
                    // On true, the page shows a toast and pops. On false, it shows an alert and
                    // stays open for another try.
                    if (await _SessionService.UpdateFuel(_FuelSelected, _FuelSelected.Pattern))
                    {
                        PromptToast(LanguageManager.Instance[6332]);
                        await _shellNavigationService.PopAsync();
                    }
                    else
                    {
                        await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], LanguageManager.Instance[61], LanguageManager.Instance[LangID.OK], false));
                    }
                    return;
                }
                await _shellNavigationService.PopAsync();
            }
            catch (Exception ex)
            {
                // Any exception, including one from the device update, is shown as its message in
                // an alert.
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702], ex.Message, LanguageManager.Instance[LangID.OK], false));
            }
            finally
            {
                SaveButtonEnabled = true;
            }
        });

        private byte Pattern
        {
            get
            {
                // Gives 255 when the valid-fuel list is null or empty.
                byte result = byte.MaxValue;
                if (_SessionService.AnaSrv.FuelsValid?.Count > 0)
                {
                    result = _SessionService.AnaSrv.FuelsValid[0].Pattern;
                }
                return result;
            }
        }

        public byte Version
        {
            get
            {
                // Follows the same rule as Pattern: 255 unless at least one valid fuel exists.
                byte result = Byte.MaxValue;
                if (_SessionService.AnaSrv.FuelsValid?.Count > 0)
                {
                    result = _SessionService.AnaSrv.FuelsValid[0].Version;
                }
                return result;
            }
        }
    } // Cls: FuelEdit
} // Namespace: AASW15.ViewModels.WPF
