/*
 * Design-time scan list that holds two sample devices built by name in the constructor, plus a
 * selected device and a refreshing flag.
 */
using AASW17.DesignData;
using System.Collections.ObjectModel;

namespace AASW17.DesignData
{
    public class ScanViewModelDD
    {
        private PairViewModelDD selectedDevice;
        private bool refreshScan;

        public ScanViewModelDD()
        {
            Devices = new ObservableCollection<PairViewModelDD>();
            Devices.Add(new PairViewModelDD("Chemist 503"));
            Devices.Add(new PairViewModelDD("Chemist 601"));
        }

        public ObservableCollection<PairViewModelDD> Devices { get; }

        /// <summary>
        /// These are plain backing-field accessors: neither this setter nor the one for
        /// ScannerIsRefreshing raises a change notification.
        /// </summary>
        public PairViewModelDD SelectedDevice
        {
            get => selectedDevice;
            set => selectedDevice = value;
        }

        public bool ScannerIsRefreshing
        {
            get => refreshScan;
            set => refreshScan = value;
        }
    }
}
