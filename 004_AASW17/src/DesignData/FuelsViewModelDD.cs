/*
 * Builds a fuel list with one empty FuelLib per COMBUSTIBLE_ENUM value, renames two of them and
 * exposes the second as the selection. Indexes 1 and 33 require at least thirty-four enum values.
 */
using EllaLio.Core.Data.Analyzer;
using Microsoft.Maui.Graphics;
using MITEVEX.Lang.Core;
using System.Collections.ObjectModel;

namespace AASW17.DesignData
{
    public class FuelsViewModelDD
    {
        private ObservableCollection<FuelLib> _Fuels;

        public ObservableCollection<FuelLib> Fuels => _Fuels;

        public FuelLib FuelSelected => _Fuels[1];
        public FuelsViewModelDD()
        {
            this._Fuels = new ObservableCollection<FuelLib>();
            foreach (COMBUSTIBLE_ENUM index in System.Enum.GetValues(typeof(COMBUSTIBLE_ENUM)))
                this._Fuels.Add((FuelLib)Fuel.FromEmpty((byte)index));
            // The count passes through a byte cast before the uint cast, so a count of 300 would
            // give 44.
            this._Fuels[0].Number = (uint)(byte)this._Fuels.Count;
            this._Fuels[0].Name = "Gas naturale";
            this._Fuels[33].Name = "PetrolChimico";
        }
    }
}
