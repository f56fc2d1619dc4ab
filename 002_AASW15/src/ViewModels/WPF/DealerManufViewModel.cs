/*
 * Backs an editing screen for the analyzer's stored configuration, product type and service-info
 * rows. The constructor takes a reference configuration (_Manuf), which decides the options that
 * may be switched on. For a Manufacturer license it also takes working copies of the second
 * configuration and the info service, and every editable property reads and writes those copies.
 * Option properties pair an ...Enabled getter, read from the reference, with a setter that keeps a
 * value only when the reference allows it. Save writes the chosen trademark and dealer into the
 * copy's type and hands both copies to the session service.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.K2.Data.Analyzer;
using AASW15.Models;
using AASW15.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MITEVEX.ACL;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AASW15.Localization;

namespace AASW15.ViewModels.WPF
{
    public partial class DealerManufViewModel : BaseContentViewModel
    {
        #region Fields

        private bool _IsBusy;
        /// <summary>
        /// _Manuf is the reference that limits what may be enabled; _C02 is the editable copy, left
        /// null unless the license is Manufacturer.
        /// </summary>
        private Configuration02 _Manuf, _C02;
        private InfoService _InfoService;
        private List<EnumTrans<TRADEMARK_ENUM>> _Trademarks;
        private TRADEMARK_ENUM _Trademark;
        private List<EnumTrans<DEALER_ENUM>> _Dealers;
        private DEALER_ENUM _Dealer;

        #endregion

        public DealerManufViewModel(ILoggerFactory logP, Interfaces.IUtilInfo util, IMessenger messenger, IPrefService prefs, IUIService uiService, Interfaces.IUIDialog dialog, IShellNavigationService navigation, IVComService vcomService)
            : base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
        {
            // Taken without Copy(), unlike the two below; this class only ever reads from it.
            _Manuf = AnalyzerDataProvider.AnalyzerData.Configuration0;

            // Only a Manufacturer license gets working copies. A Retailer, or any other license,
            // leaves _C02 and _InfoService null, and the type loading at the end of the
            // constructor is skipped.
            switch (LicenseLevelManager.Instance.License)
            {
                case LicenseType.Manufacturer:
                    _C02 = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();
                    _InfoService = AnalyzerDataProvider.AnalyzerData.InfoService.Copy();
                    break;
                case LicenseType.Retailer:
                    break;
            }

            // Fixed two-entry brand list; the cast in Save turns the selected entry's enum into
            // the stored trademark byte.
            _Trademarks = new List<EnumTrans<TRADEMARK_ENUM>>()
            {
                new(){ Enum = TRADEMARK_ENUM.TRADEMARK_E_INSTRUMENTS, Trans = "Contoso" },
                new(){ Enum = TRADEMARK_ENUM.TRADEMARK_PRIVELIX, Trans = "Fabrikam"},
            };

            // Starts with all four dealers, but is replaced by a two-entry list the first time
            // Trademark really changes.
            _Dealers = new List<EnumTrans<DEALER_ENUM>>()
            {
                new(){ Enum = DEALER_ENUM.TALNENIX, Trans = "Contoso" },
                new(){ Enum = DEALER_ENUM.EINS_FRANCE, Trans = "Contoso France" },
                new(){ Enum = DEALER_ENUM.SSI_FRANCE, Trans = "Fabrikam France" },
                new(){ Enum = DEALER_ENUM.SSI_US, Trans = "Fabrikam US" },
            };

            if (_C02 is not null)
            {
                // Goes through the property so a trademark different from the field's default
                // rebuilds the dealer list. This must run before the dealer line below, because
                // that rebuild resets the selection to the first dealer.
                Trademark = (TRADEMARK_ENUM)_C02.Type.trademark;
                // Written to the field directly, after the Trademark setter's reset, so the stored
                // dealer wins; no change notification is raised for it.
                _Dealer = (DEALER_ENUM)_C02.Type.dealer;
            }
        }

        public bool Retailer => LicenseLevelManager.Instance.IsRetailerOrMore;

        public bool IsBusy { get => _IsBusy; set => SetProperty(ref _IsBusy, value); }

        public string ModelName
        {
            get => _C02.Model;
            set => _C02.Model = value;
        }

        public string SerialNumber
        {
            get
            {
                try
                {
                    // Any exception while reading is logged and an alert is shown, and "0" is
                    // returned so the binding still gets a string.
                    var sernum = _C02.Sernum;
                    return sernum.ToString();
                }
                catch (Exception ex)
                {
                    Logger.E("DealerManuf.SerialNumber.Get", ex, nameof(SerialNumber));
                    PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], LanguageManager.Instance[999, false], LanguageManager.Instance[LangID.OK, false], false));
                    return "0";
                }
            }
            set
            {
                try
                {
                    // uint.Parse throws on text that is not a whole number from 0 to 4294967295,
                    // such as "abc" or "-1"; the catch logs it, shows an alert, and leaves the
                    // stored number unchanged.
                    _C02.SerNumSet(uint.Parse(value));
                }
                catch (Exception ex)
                {
                    Logger.E("DealerManuf.SerialNumber.Set", ex, nameof(SerialNumber));
                    PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], LanguageManager.Instance[999, false], LanguageManager.Instance[LangID.OK, false], false));
                }
            }
        }

        /// <summary>
        /// Each gas owns one bit of GasPosition: Gas1 to Gas9 use 1 to 256, and the three NDIR
        /// channels use 512, 1024 and 2048. The ...Enabled getter tests the reference and the plain
        /// getter tests the copy.
        /// </summary>
        public bool Gas1Enabled => (_Manuf.GasPosition & 1) != 0;
        public bool Gas1
        {
            get => (_C02.GasPosition & 1) != 0;
            set => SetGasPos(1, value);
        }

        public bool Gas2Enabled => (_Manuf.GasPosition & 2) != 0;
        public bool Gas2
        {
            get => (_C02.GasPosition & 2) != 0;
            set => SetGasPos(2, value);
        }

        public bool Gas3Enabled => (_Manuf.GasPosition & 4) != 0;
        public bool Gas3
        {
            get => (_C02.GasPosition & 4) != 0;
            set => SetGasPos(4, value);
        }

        public bool Gas4Enabled => (_Manuf.GasPosition & 8) != 0;
        public bool Gas4
        {
            get => (_C02.GasPosition & 8) != 0;
            set => SetGasPos(8, value);
        }

        public bool Gas5Enabled => (_Manuf.GasPosition & 16) != 0;
        public bool Gas5
        {
            get => (_C02.GasPosition & 16) != 0;
            set => SetGasPos(16, value);
        }

        public bool Gas6Enabled => (_Manuf.GasPosition & 32) != 0;
        public bool Gas6
        {
            get => (_C02.GasPosition & 32) != 0;
            set => SetGasPos(32, value);
        }

        public bool Gas7Enabled => (_Manuf.GasPosition & 64) != 0;
        public bool Gas7
        {
            get => (_C02.GasPosition & 64) != 0;
            set => SetGasPos(64, value);
        }

        public bool Gas8Enabled => (_Manuf.GasPosition & 128) != 0;
        public bool Gas8
        {
            get => (_C02.GasPosition & 128) != 0;
            set => SetGasPos(128, value);
        }

        public bool Gas9Enabled => (_Manuf.GasPosition & 256) != 0;
        public bool Gas9
        {
            get => (_C02.GasPosition & 256) != 0;
            set => SetGasPos(256, value);
        }

        public bool GasNDIRCO2Enabled => (_Manuf.GasPosition & 512) != 0;
        public bool GasNDIRCO2
        {
            get => (_C02.GasPosition & 512) != 0;
            set => SetGasPos(512, value);
        }

        public bool GasNDIRCOEnabled => (_Manuf.GasPosition & 1024) != 0;
        public bool GasNDIRCO
        {
            get => (_C02.GasPosition & 1024) != 0;
            set => SetGasPos(1024, value);
        }

        public bool GasNDIRHCEnabled => (_Manuf.GasPosition & 2048) != 0;
        public bool GasNDIRHC
        {
            get => (_C02.GasPosition & 2048) != 0;
            set => SetGasPos(2048, value);
        }

        /// <summary>
        /// The byte options below share one rule: they are stored as 1 or 0, and true is kept only
        /// if the reference's matching byte is non-zero; otherwise the copy gets 0.
        /// </summary>
        public bool PrintStandardEnabled => _Manuf.Standard != 0;
        public bool PrintStandard
        {
            get => _C02.Standard != 0;
            set => _C02.Standard = (PrintStandardEnabled && value) ? (byte)1 : (byte)0;
        }

        public bool DilutorEnabled => _Manuf.Dilutor != 0;
        public bool Dilutor
        {
            get => _C02.Dilutor != 0;
            set => _C02.Dilutor = (DilutorEnabled && value) ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// Peltier exists only on K2Configuration2. For any other configuration type, both getters
        /// read false and the setter does nothing.
        /// </summary>
        public bool PeltierEnabled => _Manuf is K2Configuration2 && ((K2Configuration2)_Manuf).Peltier != 0;
        public bool Peltier
        {
            get => _C02 is K2Configuration2 && ((K2Configuration2)_C02).Peltier != 0;
            set
            {
                if (_C02 is K2Configuration2)
                {
                    ((K2Configuration2)_C02).Peltier = (PeltierEnabled && value) ? (byte)1 : (byte)0;
                }
            }
        }

        public bool BTEnabled => _Manuf.Bluetooth != 0;
        public bool BT
        {
            get => _C02.Bluetooth != 0;
            set => _C02.Bluetooth = (BTEnabled && value) ? (byte)1 : (byte)0;
        }

        public bool EvalveEnabled => _Manuf.EvalvFlue != 0;
        public bool Evalve
        {
            get => _C02.EvalvFlue != 0;
            set => _C02.EvalvFlue = (EvalveEnabled && value) ? (byte)1 : (byte)0;
        }

        public bool ExtPlowEnabled => _Manuf.PlowExt != 0;
        public bool ExtPlow
        {
            get => _C02.PlowExt != 0;
            set => _C02.PlowExt = (ExtPlowEnabled && value) ? (byte)1 : (byte)0;
        }

        public bool IionEnabled => _Manuf.Iion != 0;
        public bool Iion
        {
            get => _C02.Iion != 0;
            set => _C02.Iion = (IionEnabled && value) ? (byte)1 : (byte)0;
        }

        public bool TightnessEnabled => _Manuf.Tightness != 0;
        /// <summary>
        /// The choices come from a static list on Configuration02, and the enum passes through a
        /// byte cast both ways. Unlike the flags, it is not gated by TightnessEnabled.
        /// </summary>
        public List<EnumTrans<TIGHTNESS_AVAIL_ENUM>> Tightnesses => Configuration02.Tightnesses;
        public TIGHTNESS_AVAIL_ENUM Tightness
        {
            get => (TIGHTNESS_AVAIL_ENUM)_C02.Tightness;
            set => _C02.Tightness = (byte)value;
        }

        /// <summary>
        /// Stored as the enum itself, and not checked against any reference flag.
        /// </summary>
        public List<EnumTrans<ANALYSIS_AVAIL_ENUM>> Analyses => Configuration02.Analyses;
        public ANALYSIS_AVAIL_ENUM Analysis
        {
            get => _C02.Analysis;
            set => _C02.Analysis = value;
        }

        public bool PitotEnabled => _Manuf.Pitot != 0;
        public bool Pitot
        {
            get => _C02.Pitot != 0;
            set => _C02.Pitot = (PitotEnabled && value) ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// Row0 to Row5 pass straight through to the info-service copy and are sent only by Save.
        /// </summary>
        public string Row0
        {
            get => _InfoService.Row0;
            set => _InfoService.Row0 = value;
        }

        public string Row1
        {
            get => _InfoService.Row1;
            set => _InfoService.Row1 = value;
        }

        public string Row2
        {
            get => _InfoService.Row2;
            set => _InfoService.Row2 = value;
        }

        public string Row3
        {
            get => _InfoService.Row3;
            set => _InfoService.Row3 = value;
        }

        public string Row4
        {
            get => _InfoService.Row4;
            set => _InfoService.Row4 = value;
        }

        public string Row5
        {
            get => _InfoService.Row5;
            set => _InfoService.Row5 = value;
        }

        public bool EJ => Functions.Constants.CustomEJ;

        public List<EnumTrans<TRADEMARK_ENUM>> Trademarks { get => _Trademarks; set => SetProperty(ref _Trademarks, value); }
        public TRADEMARK_ENUM Trademark
        {
            get => _Trademark;
            set
            {
                // The dealer list is rebuilt only on a real change, and the selection resets to
                // the first dealer of the new brand. Every brand other than TRADEMARK_E_INSTRUMENTS
                // gets the two Fabrikam dealers.
                if (SetProperty(ref _Trademark, value))
                {
                    if (_Trademark == TRADEMARK_ENUM.TRADEMARK_E_INSTRUMENTS)
                    {
                        Dealers = new List<EnumTrans<DEALER_ENUM>>()
                        {
                            new(){ Enum = DEALER_ENUM.TALNENIX, Trans = "Contoso" },
                            new(){ Enum = DEALER_ENUM.EINS_FRANCE, Trans = "Contoso France" },
                        };

                        // _Dealers already holds the new list here because the Dealers setter
                        // stored it first, so this picks TALNENIX.
                        DealerSelected = _Dealers[0].Enum;
                    }
                    else
                    {
                        Dealers = new List<EnumTrans<DEALER_ENUM>>()
                        {
                            new(){ Enum = DEALER_ENUM.SSI_FRANCE, Trans = "Fabrikam France" },
                            new(){ Enum = DEALER_ENUM.SSI_US, Trans = "Fabrikam US" },
                        };

                        // Same reasoning as above; this picks SSI_FRANCE.
                        DealerSelected = _Dealers[0].Enum;
                    }
                }
            }
        }

        public List<EnumTrans<DEALER_ENUM>> Dealers { get => _Dealers; set => SetProperty(ref _Dealers, value); }

        /// <summary>
        /// Also written directly from the stored type in the constructor, bypassing this setter.
        /// </summary>
        public DEALER_ENUM DealerSelected { get => _Dealer; set => SetProperty(ref _Dealer, value); }

        #region Private

        /// <summary>
        /// Sets one bit only if it is requested and also set in the reference; otherwise it clears
        /// it. Example: with a reference of 5 (bits 1 and 4), turning on Gas3 (4) gives 5 &amp; 4 =
        /// 4, so the bit is set. Turning on Gas2 (2) gives 5 &amp; 2 = 0, so bit 2 is cleared
        /// instead.
        /// </summary>
        private void SetGasPos(ushort posBitWise, bool enabled)
        {
            if (enabled && (_Manuf.GasPosition & posBitWise) != 0)
            {
                _C02.GasPosition |= posBitWise;
            }
            else
            {
                // ~ works on the mask promoted to int, so the result is cast back to ushort; only
                // that one bit is cleared.
                _C02.GasPosition = (ushort)(_C02.GasPosition & ~posBitWise);
            }
        }

        /// <summary>
        /// [RelayCommand] has the toolkit generate a SaveCommand for the view to bind to.
        /// </summary>
        [RelayCommand]
        public async Task Save()
        {
            try
            {
                // The finally block resets it, so it returns to false after success, after a false
                // result and after an exception.
                IsBusy = true;

                Logger.I($"DM. Was type family={_C02.Type.product_family} Trademark={(TRADEMARK_ENUM)_C02.Type.trademark} Dealer={(DEALER_ENUM)_C02.Type.dealer}", nameof(Save));
                // Keeps product_family and replaces only trademark and dealer with the current
                // selections, each narrowed to a byte. The two log lines record the type before
                // and after.
                _C02.Type = new(_C02.Type.product_family, (byte)Trademark, (byte)DealerSelected);
                Logger.I($"DM.  Is type family={_C02.Type.product_family} Trademark={(TRADEMARK_ENUM)_C02.Type.trademark} Dealer={(DEALER_ENUM)_C02.Type.dealer}", nameof(Save));
                // Sends both working copies. A false result is only logged, with no alert, while
                // an exception also shows its message to the user.
                var b = await _SessionService.UpdateRetailer(_C02, _InfoService);
                if (!b)
                    Logger.E("DealerManuf.Save failed", null, nameof(Save));
            }
            catch (Exception ex)
            {
                Logger.E("DealerManuf.Save", ex, nameof(Save));
                await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702, false], ex.Message, LanguageManager.Instance[LangID.OK, false], false));
            }
            finally { IsBusy = false; }
        }

        #endregion
    }
}
