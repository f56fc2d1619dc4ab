/*
 * Lets the user pick chart series from a list: clicking an item moves it from the choosable list
 * to the added list, and OK exposes the added items through AddedBullets. The constructor copies
 * the caller's items into a private collection, so removals shown in lstChoosable leave the
 * caller's collection untouched. With closeOnAdd set, the first click also accepts and closes the
 * window.
 */
using AASW15.Models.Charts;
using MITEVEX.Lang.Core;
using MITEVEX.WPF.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AASW17.Charts.UI
{
    /// <summary>
    /// Interactionlogic.cs for frmChartSeriesAdder.xaml
    /// </summary>
    public partial class frmChartSeriesAdder : Window
    {
        private bool _CloseOnAdd = false;
        private ObservableCollection<IBullet> _ChoosableBullets = null;
        private ObservableCollection<IBullet> _AddedBullets = null;

        /// <summary>
        /// Null until OK or a close-on-add click; the caller reads the picked items here.
        /// </summary>
        public ObservableCollection<IBullet> AddedBullets = null;

        public frmChartSeriesAdder(ObservableCollection<IBullet> choosable, bool closeOnAdd)
        {
            InitializeComponent();

            _CloseOnAdd = closeOnAdd;
            _ChoosableBullets = new ObservableCollection<IBullet>();
            foreach (IBullet i in choosable)
            {
                _ChoosableBullets.Add(i);
            }
            _AddedBullets = new ObservableCollection<IBullet>();
        }

        private void FrmChartSeriesAdder_Loaded(object sender, RoutedEventArgs e)
        {
            ConfigToForm();
        }

        private void CmdOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            FormToConfig();
            this.Close();
        }

        private void ConfigToForm()
        {
            try
            {
                lstChoosable.ItemsSource = _ChoosableBullets;
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("frmChartSeriesAdd", ex, LanguageManager.Instance[702], true);
            }
        }

        private void FormToConfig()
        {
            try
            {
                // Hands over the internal collection itself, not a copy.
                AddedBullets = _AddedBullets;
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("frmChartSeriesAdd", ex, LanguageManager.Instance[702], true);
            }
        }

        private void Adder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Grid g = sender as Grid;
                // A sender that is not a Grid makes g null and this line throws, which the catch
                // reports; a DataContext that is not an IBullet is ignored.
                IBullet source = g.DataContext as IBullet;
                if(source != null)
                {
                    // Removing the item from the bound collection also drops it from lstChoosable,
                    // so the same item cannot be added twice.
                    _AddedBullets.Add(source);
                    _ChoosableBullets.Remove(source);
                    if(_CloseOnAdd)
                    {
                        CmdOk_Click(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                frmPrompt.DisplayError("frmChartSeriesAdd", ex, LanguageManager.Instance[702], true);
            }
        }
    }

}
