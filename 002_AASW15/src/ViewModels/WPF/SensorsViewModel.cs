/*
 * Shows the analyzer's sensors in a list and opens one for editing. It also saves which sensors
 * are enabled as a bitmask in Configuration2, then reboots the device. UpdateGrid refills the list
 * on Initialize and whenever the session reaches a stage from Pinging up to before
 * FatalBlockingError. For J1 devices it shows the J1Sensor objects from the session's AnaSrv.
 * Otherwise it shows analyzer-data sensors whose bit is set in Configuration0.GasPosition,
 * attaching statistics when the license level is retailer or higher. The WPF command properties
 * forward to the generated relay commands.
 */
using EllaLio.Core.Data.Analyzer;
using AASW15.Functions;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Services;
using AASW15.ViewModels.WPF.H2;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using MITEVEX.ACL;
using MITEVEX.J1Comm.Data;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace AASW15.ViewModels.WPF
{
	public partial class SensorsViewModel : BaseContentViewModel
	{
		/// <summary>
		/// Created in the constructor; if construction fails it stays null, and UpdateGrid then
		/// returns without doing anything.
		/// </summary>
		ObservableCollection<SensorLib> _Sensors;
		SensorLib _SensorSelected;

		public SensorsViewModel(
			ILoggerFactory logP,
			IUtilInfo util,
			IMessenger messenger,
			IPrefService prefs,
			IUIService uiService,
			IUIDialog dialog,
			IShellNavigationService navigation,
			IVComService vcomService)
			: base(logP, navigation, util, messenger, prefs, uiService, dialog, vcomService, true)
		{
			// Errors are logged and not rethrown, so a failed construction still yields an
			// instance.
			try
			{
				HeaderText = LanguageManager.Instance[150];

				_Sensors = new ObservableCollection<SensorLib>();
			}
			catch (Exception ex)
			{
				SENSORS_E("Generic", ex);
			}
		}

		public override Task Initialize()
		{
			UpdateGrid();
			return Task.CompletedTask;
		}

		public override void OnAppearing()
		{
			try
			{
				base.OnAppearing();
			}
			catch (Exception ex)
			{
				SENSORS_E("Generic", ex);
			}
		}

		protected override void SessionChangedBase(Functions.MessageSessionStageChanged m)
		{
			base.SessionChangedBase(m);

			try
			{
				// Refresh only for stages from Pinging up to but not including
				// FatalBlockingError (the connected stages); any other stage leaves the current list on screen.
				if (m.Stage >= e_SessionStage.Pinging && m.Stage < e_SessionStage.FatalBlockingError)
				{
					UpdateGrid();
				}
			}
			catch (Exception ex)
			{
				SENSORS_E("SSChangedOverride", ex);
			}
		}

		public ObservableCollection<SensorLib> Sensors => _Sensors;

		public SensorLib SensorSelected
		{
			get => _SensorSelected;
			set => SetProperty(ref _SensorSelected, value);
		}

		/// <summary>
		/// Linearization is offered only when the firmware version is 1.35 or later.
		/// </summary>
		public bool LinearizationAvailable => _SessionService.FirmwareVersion >= 1.35F;

		public bool K2_OR_H2_Dealer => K2_OR_H2 && LicenseLevelManager.Instance.IsRetailerOrMore;

		/// <summary>
		/// Creates a new Command on each read, passing the clicked sensor on to the generated
		/// EditCommand.
		/// </summary>
		public ICommand EditCommandWpf => new Command<SensorLib>(async (sens) => await EditCommand.ExecuteAsync(sens));

		[RelayCommand]
		public async Task Edit(SensorLib sensorClicked)
		{
			try
			{
				SENSORS_I("Editing sensor " + sensorClicked?.NameOrDefault);

				await NavigateTo<H2SensorViewModel, H2SensorEditInfo>(new H2SensorEditInfo(sensorClicked));
			}
			catch (Exception ex)
			{
				// The error is logged, then the exception text is shown to the user in an alert.
				SENSORS_E("Generic", ex);
				await PromptDisplayOnMainThread(new AlertMessage(
					LanguageManager.Instance[(int)Trads.ERROR],
					ex.Message,
					LanguageManager.Instance[(int)Trads.ADVANCED_SETTINGS],
					false));
			}
		}

		/// <summary>
		/// Always runs Save with true.
		/// </summary>
		public ICommand SaveCommandWpf => new Command(async () => await SaveCommand.ExecuteAsync(true));

		[RelayCommand]
		public async Task Save(bool onlySave)
		{
			try
			{
				Busy = true;
				// A declined confirmation returns before anything is changed, and the finally
				// block still clears Busy.
				if (!await PromptDisplayOnMainThread(new AlertMessage(
					LanguageManager.Instance[(int)Trads.WARNING],
					LanguageManager.Instance[(int)Trads.ANASRV_CONFIRM_STARTUP_CALIBRTION_CHANGE],
					LanguageManager.Instance[(int)Trads.ADVANCED_SETTINGS],
					LanguageManager.Instance[(int)Trads.REBOOT], false)))
				{
					return;
				}

				// Only GasPosition is changed, on a copy of Configuration2.
				Configuration02 copy = AnalyzerDataProvider.AnalyzerData.Configuration2.Copy();
				ushort gasPosition = 0;
				// Each enabled sensor sets bit (position - 1). Example: sensors at positions 1 and
				// 3 enabled give 0b101 = 5.
				foreach (Sensor sensore in _Sensors.Cast<Sensor>())
				{
					if (sensore.Enabled)
					{
						gasPosition |= (ushort)(1 << (sensore.PositionVolatile1Based - 1));
					}
				}

				copy.GasPosition = gasPosition;
				// A false result is turned into an exception so that the catch logs it, shows the
				// update-failed toast and skips the reboot.
				if (!await _SessionService.UpdateRetailer(copy, null))
				{
					throw new Exception("Update failed");
				}

				await _SessionService.Reboot();
			}
			catch (Exception ex)
			{
				SENSORS_E("Save error", ex);
				PromptToast(LanguageManager.Instance[(int)Trads.UPDATE_FAILED]);
			}
			finally
			{
				Busy = false;
			}
		}

		private void UpdateGrid()
		{
            if (_Sensors == null)
            {
                return;
            }

            UISafe(() =>
			  {
				  // Cleared first so each refresh replaces the list instead of appending to it.
				  _Sensors.Clear();

				  if (J1)
				  {
					  foreach (SensorLib sens in _SessionService.AnaSrv.Sensors)
					  {
						  if (sens is J1Sensor js)
						  {
							  _Sensors.Add(js);
						  }
					  }
				  }
				  else if (AnalyzerDataProvider.AnalyzerData?.Sensors?.Count > 0)
				  {
					  foreach (SensorLib sensEle in AnalyzerDataProvider.AnalyzerData.Sensors)
					  {
						  if (sensEle is Sensor sens)
						  {
							  // Gives each sensor its 1-based index in the analyzer list. Save
							  // uses this index to build the mask, and the display filter uses it
							  // to test the bit.
							  sens.SetPositionVolatile((byte)(AnalyzerDataProvider.AnalyzerData.Sensors.IndexOf(sens) + 1));

							  // Subtraction binds tighter than shift, so this tests bit (position
							  // - 1). Example: the third sensor is tested against the value 4. The
							  // filter reads Configuration0, while Save writes Configuration2.
							  if ((AnalyzerDataProvider.AnalyzerData.Configuration0.GasPosition & (1 << sens.PositionVolatile1Based - 1)) > 0)
							  {
								  DataStructs.STATISTIC_MEASURE stat;

								  // Statistics are attached only for retailer-level licenses or
								  // higher, and only when SensorStatistics reports success.
								  if (LicenseLevelManager.Instance.IsRetailerOrMore && AnalyzerDataProvider.AnalyzerData.SensorStatistics(sens, out stat))
								  {
									  sens.StatististicsVolatile = stat;
								  }

								  _Sensors.Add(sens);
							  }
						  }
					  }
				  }
			  },
			  false);

			SENSORS_I("Loaded " + _Sensors.Count + " sensor");
		}

		/// <summary>
		/// CallerMemberName puts the calling method's name at the front of each message: info
		/// messages use ':' after it and errors use '.'.
		/// </summary>
		private void SENSORS_I(string message, [CallerMemberName] string caller = "SENSORS_I") => 
			Logger.I($"{caller}: {message}", "SENSORS_I");
		private void SENSORS_E(string message, Exception ex = null, [CallerMemberName] string caller = "SENSORS_E") => 
			Logger.E($"{caller}.{message}", ex, "SENSORS_E");
	}
}
