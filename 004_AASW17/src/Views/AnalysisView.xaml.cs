/*
 * Code-behind for the analysis page. It keeps a Windows Forms chart, hosted in WPF, in step with
 * the view model's measures and its chosen chart lines. Loaded resets the chart and subscribes to
 * both collections. The first measure added starts a one-second timer. Each tick, run on the UI
 * dispatcher, either rebuilds every chosen series from the view model's chart buffer or appends
 * the newest buffered sample and trims points older than the real-time window. Fields kept between
 * ticks decide which path runs and set the X axis range, and the other handlers open dialogs,
 * export, print, zoom or start and pause acquisition.
 */
using EllaLio.Core.Data.Models;
using EllaLio.Core.Report;
using AASW15.Models;
using AASW15.Models.Charts;
using AASW17.Charts;
using AASW17.Charts.UI;
using AASW17.Mvvm;
using Microsoft.Win32;
using MvvmCross.Platforms.Wpf.Views;
using MvvmCross.ViewModels;
using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.WPF.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;

namespace AASW17.Views
{
	[AASW17.Mvvm.MvxRegion("PageContent")]
	[MvvmCross.ViewModels.MvxViewFor(typeof(AASW15.ViewModels.AnalysisViewModel))]
	public partial class AnalysisView : MvvmCross.Platforms.Wpf.Views.MvxWpfView
	{
		/// <summary>
		/// Read from DataContext on every access, so it is null until the view is bound. Most
		/// handlers dereference it without a check and rely on their catch block.
		/// </summary>
		private AASW15.ViewModels.AnalysisViewModel AnalysisVM => base.DataContext as AASW15.ViewModels.AnalysisViewModel; //https://stackoverflow.com/questions/1295700/mvvmcross-how-to-get-view-model-inside-view

		/// <summary>
		/// Created on the first measure Add. Unloaded disposes it and sets it back to null, so a
		/// later Add creates a new one.
		/// </summary>
		System.Timers.Timer _RTAddDataTimer { get; set; }
		/// <summary>
		/// Null tells the next tick to rebuild every series from the whole buffer while real time
		/// is on. It is cleared when real time is off and whenever the chosen lines change.
		/// </summary>
		AASW15.Models.Charts.ChartPoint _LastSample { get; set; } = null;
		/// <summary>
		/// OLE Automation date of the oldest charted point. While real time is on it becomes the X
		/// axis minimum.
		/// </summary>
		double? _OldestSampleDateNullable { get; set; }
		/// <summary>
		/// Last sample appended by the incremental path. Its Date is compared with the buffer's
		/// newest sample, so the same sample is never appended twice on consecutive ticks.
		/// </summary>
		AASW15.Models.Charts.ChartPoint _LastCharted { get; set; } = null;
		#region Constructor

		public AnalysisView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The handler is removed before it is added, so repeated Loaded events never subscribe
		/// twice. PrintPopupActionWin lets the view model open the print dialog through this view.
		/// </summary>
		private void MvxWpfView_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Resets the chart from ChartConfig with no series config, using lblStyle's font
				// for chart text.
				ChartUtils.ChartReset(chartOne, AnalysisVM.ChartConfig, true, 0, 0, null, lblStyle.FontFamily, lblStyle.FontWeight, lblStyle.FontSize);

				AnalysisVM.Measures.CollectionChanged -= Measures_CollectionChanged;
				AnalysisVM.Measures.CollectionChanged += Measures_CollectionChanged;

				AnalysisVM.ChartLinesChoosen.CollectionChanged -= ChartLinesChoosen_CollectionChanged;
				AnalysisVM.ChartLinesChoosen.CollectionChanged += ChartLinesChoosen_CollectionChanged;

				AnalysisVM.PrintPopupActionWin = new Action(CmdShowPrintPopup);
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		/// <summary>
		/// Only Remove is handled: each removed line's series, found by its Tag, is taken off the
		/// chart, and a missing series is ignored. For any change, _LastSample is cleared so the
		/// next tick rebuilds the remaining series.
		/// </summary>
		private void ChartLinesChoosen_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			try
			{
				if (e.Action == NotifyCollectionChangedAction.Remove)
					foreach (ChartSeriesConfig line in e.OldItems)
					{
						var removedSerie = chartOne.Series.FindByName(line.Tag);
						if (removedSerie != null)
							chartOne.Series.Remove(removedSerie);
					}
				this._LastSample = null;
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		private void Measures_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			try
			{
				// Only the first item of an Add is examined, and it is ignored unless it is a
				// PrintMeasure. The work runs through Dispatcher.Invoke, which blocks the caller
				// until the UI thread has finished it.
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					var addedItem = e.NewItems[0];
					var addedMeas = addedItem as PrintMeasure;
					if (addedMeas != null)
					{
						System.Windows.Application.Current.Dispatcher.Invoke(delegate
						{
							// A series is added only when a chosen line's Tag equals the measure's
							// Name. A measure with no chosen line still starts the timer.
							var newMeasurementConfigured = AnalysisVM.ChartLinesChoosen.Where(already => already.Tag == addedMeas.Name).FirstOrDefault();
							if (newMeasurementConfigured != null)
							{
								this.AddChartAndSubscribeMeasureChangedEvent(addedMeas, newMeasurementConfigured);
							}

							// Created once, with a 1000 ms interval and AutoReset, so Elapsed
							// fires every second on a timer thread; that is why the tick handler
							// goes back through the dispatcher.
							if (this._RTAddDataTimer == null)
							{
								this._RTAddDataTimer = new System.Timers.Timer(1000.0);
								this._RTAddDataTimer.AutoReset = true;
								this._RTAddDataTimer.Elapsed -= this.RTAddDataTimer_Elapsed;
								this._RTAddDataTimer.Elapsed += this.RTAddDataTimer_Elapsed;
								this._RTAddDataTimer.Start();
								MITEVEX.Utility.Core.Logger.I($"Started refresh timer", nameof(Measures_CollectionChanged));
							}
						});
					}
				}
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		private void RTAddDataTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				System.Windows.Application.Current.Dispatcher.Invoke(delegate
				{
					try
					{
						// Clearing here means that turning real time back on triggers a full
						// rebuild. The incremental branch below still updates each line's
						// displayed value while real time is off.
						if (!this.AnalysisVM.ChartsRealTimeEnabled)
						{
							this._LastSample = null;
						}

						//This case handles the first timer tick after real time begins
						if (AnalysisVM.ChartsRealTimeEnabled && this._LastSample == null)
						{
							// Setting _LastSample marks the rebuild as done, so later ticks take
							// the incremental branch. The oldest date is then recomputed from the
							// whole buffer.
							this._LastSample = AnalysisVM.ChartBufferLast;
							_OldestSampleDateNullable = null;
							foreach (var line in AnalysisVM.ChartLinesChoosen)
							{
								try
								{
									var serieInChart = chartOne.Series.FindByName(line.Tag);
									if (serieInChart != null)
									{
										// Existing points are dropped and every buffer point is
										// re-added if it holds a value for this line's Tag that
										// parses as a decimal under the current UI culture. Values
										// that do not parse are skipped.
										serieInChart.Points.Clear();

										foreach (var pt in AnalysisVM.ChartBuffer)
										{
											var meas = pt.Measures != null && pt.Measures.ContainsKey(line.Tag) ? pt.Measures[line.Tag] : null;

											// The oldest date is taken over every buffer point,
											// including points with no value for this line.
											if (!_OldestSampleDateNullable.HasValue || !_OldestSampleDateNullable.HasValue || pt.Date.ToOADate() < _OldestSampleDateNullable.Value)
												_OldestSampleDateNullable = pt.Date.ToOADate();

											if (meas != null && MITEVEX.Lang.NumUtils.ToDecimal(meas.Value, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name, out decimal value, out int decimalsCount))
											{
												serieInChart.Points.AddXY(pt.Date, value);

												// The line's Value and Alarmed end up matching the
												// last parsable point. The series colour uses the
												// user colour when one is set, otherwise the auto
												// colour.
												line.Value = meas.Value;
												line.Alarmed = meas.Alarmed;
												serieInChart.Color = line.ForeColorUser ?? line.ForeColorAuto.Value;
											}
										}
									}
								}
								catch (Exception ex)
								{
									// The catch is per line, so a failure on one line does not
									// stop the rebuild of the others.
									this.ANA_E("Generic", ex);
								}
							}
						}
						else
						{
							if (AnalysisVM.ChartsRealTimeEnabled)
							{
								this._LastSample = AnalysisVM.ChartBufferLast;
							}

							// Nothing happens when the buffer has no newest sample or that sample
							// has no measures.
							var samples = AnalysisVM.ChartBufferLast;
							if (samples?.Measures != null)
							{
								if (_LastCharted?.Date != samples?.Date)
								{
									_LastCharted = samples;
									// Cutoff for trimming, as an OLE Automation date: a sample at
									// 10:30 with a 5-minute window gives 10:25. Points with an
									// earlier X are removed below.
									double tolerance = samples.Date.AddMinutes(-AnalysisVM.ChartRealTimeFrameMinutes).ToOADate();

									// On this path the oldest date can only move earlier, to the
									// new sample's date.
									if (!_OldestSampleDateNullable.HasValue || !_OldestSampleDateNullable.HasValue || samples.Date.ToOADate() < _OldestSampleDateNullable.Value)
										_OldestSampleDateNullable = samples.Date.ToOADate();

									foreach (var line in AnalysisVM.ChartLinesChoosen)
									{
										try
										{
											if (samples.Measures.ContainsKey(line.Tag))
											{
												var compatibleMeasurement = samples.Measures[line.Tag];
												if (compatibleMeasurement != null)
												{
													if (AnalysisVM.ChartsRealTimeEnabled)
													{
														// On this path the series is looked up by the
														// measurement's Name, while the rebuild path uses
														// the line's Tag.
														var serieInChart = chartOne.Series.FindByName(compatibleMeasurement.Name);
														if (serieInChart != null && MITEVEX.Lang.NumUtils.ToDecimal(compatibleMeasurement.Value, MITEVEX.Lang.Core.LanguageManager.Instance.Culture.Name, out decimal value, out int decimalsCount))
														{
															serieInChart.Points.AddXY(samples.Date, value);
															// Points are appended in date order, so trimming
															// from index 0 removes the oldest first. After the
															// loop the field holds the X of the last point
															// removed.
															while (serieInChart.Points[0].XValue < tolerance)
															{
																this._OldestSampleDateNullable = serieInChart.Points[0].XValue;
																serieInChart.Points.RemoveAt(0);
															}
														}
													}

													// Readings are updated even when real time is off,
													// so displayed values keep following the buffer.
													line.Value = compatibleMeasurement.Value;
													line.Alarmed = compatibleMeasurement.Alarmed;
												}
											}
										}
										catch (Exception ex)
										{
											this.ANA_E("Generic", ex);
										}
									}
								}
							}
						}

						// The axis is moved only in real time, so manual zoom is left alone
						// otherwise. The maximum is 15 seconds past the current time, leaving room
						// to the right of the newest point.
						if (AnalysisVM.ChartsRealTimeEnabled)
						{
							if (_OldestSampleDateNullable.HasValue)
							{
								double oldestMinMax = _OldestSampleDateNullable.Value;
								chartOne.ChartAreas[0].AxisX.Minimum = oldestMinMax;
								chartOne.ChartAreas[0].AxisX.Maximum = DateTime.Now.AddSeconds(15).ToOADate();
							}
						}
					}
					catch (Exception ex)
					{
						this.ANA_E("rtaddtimer", ex);
					}
				});
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		/// <summary>
		/// Offers only lines from ChartLinesAll whose Tag is not already chosen. A line picked in
		/// the dialog is charted and passed to AddChartSeriesConfigCommand only if a measure has
		/// the same Name; other picks are dropped.
		/// </summary>
		private void AddChart_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (AnalysisVM.ChartLinesAll != null && AnalysisVM.ChartLinesChoosen != null)
				{
					ObservableCollection<IBullet> newLineSources = new ObservableCollection<IBullet>();
					foreach (var line in AnalysisVM.ChartLinesAll)
					{
						if (AnalysisVM.ChartLinesChoosen.Where(l => l.Tag == line.Tag).Count() == 0)
							newLineSources.Add(line);
					}

					var frm = new frmChartSeriesAdder(newLineSources, false);
					if (frm.ShowDialog() == true)
					{
						foreach (ChartSeriesConfig justAdded in frm.AddedBullets)
						{
							var addedMeas = AnalysisVM.Measures.Where(m => m.Name == justAdded.Tag).FirstOrDefault();
							if (addedMeas != null)
							{
								AddChartAndSubscribeMeasureChangedEvent(addedMeas, justAdded);
								AnalysisVM.AddChartSeriesConfigCommand.Execute(justAdded);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		private void AddChartAndSubscribeMeasureChangedEvent(PrintMeasure addedMeas, ChartSeriesConfig lineConfig)
		{
			try
			{
				MITEVEX.Utility.Core.Logger.I("AnalysisView.Registering : " + addedMeas, nameof(AddChartAndSubscribeMeasureChangedEvent));

				// The third argument is true only when the chart has no series yet. The call
				// returns the new series.
				var newestSeries = ChartUtils.ChartReset(chartOne, AnalysisVM.ChartConfig, chartOne.Series.Count == 0, 0, 0, lineConfig, lblStyle.FontFamily, lblStyle.FontWeight, lblStyle.FontSize);
				// Palette colours are applied before Color is read, so ForeColorAuto captures the
				// colour the palette assigned. The rebuild path uses it when the user has chosen
				// no colour.
				chartOne.ApplyPaletteColors();
				lineConfig.ForeColorAuto = newestSeries.Color;
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}


		/// <summary>
		/// Public, so Loaded can hand it to the view model as an Action. The dialog's result is not
		/// used.
		/// </summary>
		public void CmdShowPrintPopup()
		{
			var frm = new frmPrintConfig(AnalysisVM).ShowDialog() == true;
		}


		private void CmdChartSetting_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The chart's current axis values are copied into the config first, so the dialog
				// shows what is on screen, including after zoom. A NaN value leaves the config's
				// value as it is.
				if (!Double.IsNaN(chartOne.ChartAreas[0].AxisY.Interval))
					this.AnalysisVM.ChartConfig.YAxisConfig.Interval = (decimal)chartOne.ChartAreas[0].AxisY.Interval;
				if (!Double.IsNaN(chartOne.ChartAreas[0].AxisY.Minimum))
					this.AnalysisVM.ChartConfig.YAxisConfig.Minimum = (decimal)chartOne.ChartAreas[0].AxisY.Minimum;
				if (!Double.IsNaN(chartOne.ChartAreas[0].AxisY.Maximum))
					this.AnalysisVM.ChartConfig.YAxisConfig.Maximum = (decimal)chartOne.ChartAreas[0].AxisY.Maximum;

				this.AnalysisVM.ChartConfig.YAxisConfig.MinorGridEnabled = chartOne.ChartAreas[0].AxisY.MinorGrid.Enabled;

				if (!Double.IsNaN(chartOne.ChartAreas[0].AxisY.MinorGrid.Interval))
					this.AnalysisVM.ChartConfig.YAxisConfig.MinorGridInterval = (decimal)chartOne.ChartAreas[0].AxisY.MinorGrid.Interval;


				if (!Double.IsNaN(chartOne.ChartAreas[0].AxisY2.Interval))
					this.AnalysisVM.ChartConfig.YAxisConfig2.Interval = (decimal)chartOne.ChartAreas[0].AxisY2.Interval;
				if (!Double.IsNaN(chartOne.ChartAreas[0].AxisY2.Minimum))
					this.AnalysisVM.ChartConfig.YAxisConfig2.Minimum = (decimal)chartOne.ChartAreas[0].AxisY2.Minimum;
				if (!Double.IsNaN(chartOne.ChartAreas[0].AxisY2.Maximum))
					this.AnalysisVM.ChartConfig.YAxisConfig2.Maximum = (decimal)chartOne.ChartAreas[0].AxisY2.Maximum;

				this.AnalysisVM.ChartConfig.YAxisConfig2.MinorGridEnabled = chartOne.ChartAreas[0].AxisY2.MinorGrid.Enabled;

				if (!Double.IsNaN(chartOne.ChartAreas[0].AxisY2.MinorGrid.Interval))
					this.AnalysisVM.ChartConfig.YAxisConfig2.MinorGridInterval = (decimal)chartOne.ChartAreas[0].AxisY2.MinorGrid.Interval;

				// On OK the new config is applied and saved. The new real-time window is then
				// stored, and the next tick uses it for the trimming cutoff.
				var frm = new frmChartConfig(AnalysisVM.ChartConfig, AnalysisVM.ChartRealTimeFrameMinutes);
				if (frm.ShowDialog() == true)
				{
					ChartUtils.ChartConfigApply(chartOne, frm.Config, lblStyle.FontFamily, lblStyle.FontWeight, lblStyle.FontSize);
					AnalysisVM.SaveChartConfig.Execute(null);
					AnalysisVM.ChartRealTimeFrameMinutes = frm.RealTimeFrameMinutes;
				}
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		/// <summary>
		/// Stops, detaches and disposes the timer, so no tick can touch the chart after unload. The
		/// collection subscriptions are kept; Loaded's remove-then-add pair prevents duplicates.
		/// </summary>
		private void MvxWpfView_Unloaded(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this._RTAddDataTimer != null)
				{
					this._RTAddDataTimer.Stop();
					this._RTAddDataTimer.Elapsed -= RTAddDataTimer_Elapsed;
					this._RTAddDataTimer.Dispose();
					this._RTAddDataTimer = null;
					MITEVEX.Utility.Core.Logger.W($"Stopped refresh timer", nameof(MvxWpfView_Unloaded));
				}
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}


		/// <summary>
		/// The clicked element's Tag must be a ChartSeriesConfig. On OK the series visuals are
		/// reloaded and the series configs are saved.
		/// </summary>
		private void Suppost_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				var element = sender as System.Windows.FrameworkElement;
				if (element != null)
				{
					var series = element.Tag as AASW15.Models.Charts.ChartSeriesConfig;
					if (series != null)
					{
						if (new frmChartSeriesConfig(series).ShowDialog() == true)
						{
							ChartUtils.ReloadSerieVisualsConfig(chartOne, series);
							AnalysisVM?.SaveChartSeriesConfigCommand.Execute(this);
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		#region chart context menu

		/// <summary>
		/// The hosted Windows Forms chart raises a Windows Forms mouse event, so the WPF host's
		/// context menu is opened here on a right click.
		/// </summary>
		private void chartOne_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)  // to show the right click context menu
		{
			try
			{
				if (e.Button == System.Windows.Forms.MouseButtons.Right)
				{
					this.host.ContextMenu.IsOpen = true;
				}
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		private void MenuSaveAs_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				SaveFileDialog sfd = new SaveFileDialog();
				sfd.FileName = Utility.SafeFileName(AnalysisVM.NavBarText);
				sfd.DefaultExt = "png";
				sfd.Filter = "Immagine PNG|*.png|Immagine JPG|*.jpg|Immagine BMP|*.bmp|Immagine GIF|*.gif";
				if (sfd.ShowDialog() == true)
				{
					ImageFormat f = ImageFormat.Png;
					// The format follows the chosen extension; any other or missing extension
					// saves as PNG.
					switch (Path.GetExtension(sfd.FileName).ToLowerInvariant())
					{
						case ".jpg": f = ImageFormat.Jpeg; break;
						case ".bmp": f = ImageFormat.Bmp; break;
						case ".gif": f = ImageFormat.Gif; break;
						default: f = ImageFormat.Png; break;
					}
					chartOne.SaveImage(sfd.FileName, f);
				}
			}
			catch (Exception ex)
			{
				// Errors are shown to the user through the view model as an alert and also logged.
				AnalysisVM?.PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance[(int)Strings.AlarmThresholdReached], ex.Message, LanguageManager.Instance[(int)Strings.Close], false));
				this.ANA_E("Generic", ex);
			}
		}

		private void MenuCopy_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The chart is rendered as PNG into memory, and a Bitmap built from that stream is
				// put on the clipboard.
				var memoryStream = new MemoryStream();
				chartOne.SaveImage(memoryStream, ImageFormat.Png);
				System.Windows.Clipboard.SetDataObject(new Bitmap(memoryStream));
			}
			catch (Exception ex)
			{
				AnalysisVM?.PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance[(int)Strings.AlarmThresholdReached], ex.Message, LanguageManager.Instance[(int)Strings.Close], false));
				this.ANA_E("Generic", ex);
			}
		}

		private void MenuPrintPreview_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Shows page setup before the preview; Print(true) below shows the print dialog.
				chartOne.Printing.PageSetup();
				chartOne.Printing.PrintPreview();
			}
			catch (Exception ex)
			{
				AnalysisVM?.PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance[(int)Strings.AlarmThresholdReached], ex.Message, LanguageManager.Instance[(int)Strings.Close], false));
				this.ANA_E("Generic", ex);
			}
		}

		private void MenuPrint_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				chartOne.Printing.PageSetup();
				chartOne.Printing.Print(true);
			}
			catch (Exception ex)
			{
				AnalysisVM?.PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance[(int)Strings.AlarmThresholdReached], ex.Message, LanguageManager.Instance[(int)Strings.Close], false));
				this.ANA_E("Generic", ex);
			}
		}

		#endregion chart context menu

		private void CmdStartPause_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string outputPath = null;
				string csvNotes = null;
				// A CSV file is requested only on a PC and only while CSV output is off. In every
				// other case the command below runs with a null path and null notes.
				if (AnalysisVM?.IsPc == true)
				{
					if (AnalysisVM?.CsvOn == false)
					{
						if (AnalysisVM?.H2Periodic ?? false)
						{
							// For periodic mode, frmCsvSettings.LastNotes is rebuilt from the
							// periodic settings, one localized "label: value" line per setting,
							// before the CSV prompt is shown.
							var calc = AnalysisVM.H2PeriodicCalc;
							frmCsvSettings.LastNotes = "";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.strAutoZero]}: {calc.AutoZeroMinutes}{LanguageManager.Instance[(int)Strings.Minutes_LOW]}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.Periodic_test_ussd_switches_]}: {EllaLio.Core.K2.Data.Analyzer.K2DataStructs.Translate(calc.InputMode)}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.ReadFreq]}: {calc.FrequencySec}{LanguageManager.Instance[(int)Strings.ss_SEC]}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"L1 {LanguageManager.Instance[(int)Strings.Test_length]}: {calc.L1TestLengthMinutes}{LanguageManager.Instance[(int)Strings.Minutes_LOW]}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"L1-L2 {LanguageManager.Instance[(int)Strings.Cleanup]}: {(calc.L1L2Clean ? LanguageManager.Instance[(int)Strings.ENABLED] : LanguageManager.Instance[(int)Strings.DISABLED])}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"L2 {LanguageManager.Instance[(int)Strings.Test_length]}: {calc.L2TestLengthMinutes}{LanguageManager.Instance[(int)Strings.Minutes_LOW]}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.Cleanup]}: {calc.CleanMinutes}{LanguageManager.Instance[(int)Strings.Minutes_LOW]}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.strPause]}: {calc.PauseMinutes}{LanguageManager.Instance[(int)Strings.Minutes_LOW]}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.CyclesArg]}: {calc.Cycles}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.SampleDate]}: {calc.StartDate}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.CsvSamples]}: {calc.CSVSamplesPerFile}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.CsvSeparator]}: {calc.CSVSeparator}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.strDutyCycle]}: {calc.DutyCycleStats}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.strTestDuration]}: {calc.CyclesTotalDuration}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.SGC]}: {calc.CSVSamplesGeneratedStatistic}{Environment.NewLine}";
							frmCsvSettings.LastNotes += $"{LanguageManager.Instance[(int)Strings.FilegenGross]}: {calc.CSVFilesGeneratedStatistic}{Environment.NewLine}";
						}

						var sfd = new SaveFileDialog();

						// Default name is NavBarText, an underscore, then the current time as
						// yyyyMMdd_HHmmss, passed through SafeFileName.
						var fileName = Utility.SafeFileName(this.AnalysisVM.NavBarText + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
						sfd.FileName = fileName;
						sfd.DefaultExt = "csv";
						sfd.Filter = "File CSV|*.csv";

						if (sfd.ShowDialog() == true)
						{
							outputPath = sfd.FileName;
							// The prompt can change both the path and the notes. If it is
							// declined, acquisition is not started.
							if (frmCsvSettings.DisplayPrompt(fileName, outputPath, out string adjustedPath, out string adjustedNotes))
							{
								outputPath = adjustedPath;
								csvNotes = adjustedNotes;
							}
							else
								return;
						}
						else
							return; // Se l'utente annulla la finestra dialog di salvataggio, non si fa nulla!
					}
				}

				// Starts or pauses through the view model. The output path and notes are null
				// unless a CSV file was chosen above.
				AnalysisVM?.StartPauseAnalysisCommand.Execute(new AASW15.Functions.CSVClientSettings()
				{ CompletePath = outputPath, Notes = csvNotes });
			}
			catch (Exception ex)
			{
				AnalysisVM?.PromptDisplayOnMainThread(new AASW15.Models.AlertMessage(LanguageManager.Instance[(int)Strings.AlarmThresholdReached], ex.Message, LanguageManager.Instance[(int)Strings.Close], false));
				this.ANA_E("Generic", ex);
			}
		}

		/// <summary>
		/// CallerMemberName fills in the calling method, so ANA_E("Generic", ex) called from
		/// MenuCopy_Click logs "MenuCopy_Click.Generic" with the exception.
		/// </summary>
		private void ANA_I(string message, [CallerMemberName] string caller = nameof(ANA_I)) => MITEVEX.Utility.Core.Logger.I($"{caller}: {message}", nameof(ANA_I));
		private void ANA_E(string message, Exception ex = null, [CallerMemberName] string caller = nameof(ANA_E)) => MITEVEX.Utility.Core.Logger.E($"{caller}.{message}", ex, nameof(ANA_E));

		/// <summary>
		/// The zoom buttons pass the chart to the shared chart helpers.
		/// </summary>
		private void CmdZoomIn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				AASW17.Charts.ChartUtils.ZoomPlus(chartOne);
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		private void CmdZoomActual_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				AASW17.Charts.ChartUtils.ZoomReset(chartOne);
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		private void CmdZoomOut_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				AASW17.Charts.ChartUtils.ZoomMinus(chartOne);
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		private void CmdResizeV_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Vertical resize passes (false, true) and horizontal resize passes (true, false).
				// The helper returns the cursor the view should show.
				Cursor = AASW17.Charts.ChartUtils.ResetXYZoomConstraints(chartOne, false, true, Cursor);
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		private void CmdResizeH_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Cursor = AASW17.Charts.ChartUtils.ResetXYZoomConstraints(chartOne, true, false, Cursor);
			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}

		private void ChartOne_SelectionRangeChanged(object sender, CursorEventArgs e)
		{
			try
			{
				// After a range selection both constraints are reset, and the returned cursor
				// replaces the current one.
				this.Cursor = AASW17.Charts.ChartUtils.ResetXYZoomConstraints(chartOne, true, true, this.Cursor);

			}
			catch (Exception ex)
			{
				this.ANA_E("Generic", ex);
			}
		}
	}
	#endregion
}
