/*
 * Keeps one process-wide list of DeviceCache entries and wraps every read and write of it in
 * SafeLocker on that list, each waiting up to 500 ms. TryAdd refuses a second entry with the same
 * Id, and lookups return the first entry matching by Name or by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MITEVEX.Utility.Core;

namespace MITEVEX.BLE.W10
{
    internal static class KnownDevices
    {
        internal static bool TryAdd(DeviceCache args, out bool added)
        {
            // The lambda cannot assign an out parameter, so it sets this local, which is copied to
            // added afterwards and stays false if the body never runs.
            bool addedInternal = false;
            var result = MITEVEX.Utility.Core.Utility.SafeLocker(_devices, 500, () => // take lock, wait maximum 0.5 sec
            {
                // Duplicates are judged by Id only, so two devices sharing a Name are both kept
                // and TryGet returns the earlier one.
                if (!_devices.Any((d) => d.Id == args.Id))
                {
                    _devices.Add(args);
                    addedInternal = true;   // set to true so we will issue the "found" event to whomever.
                }
            });
            added = addedInternal;
            return result;
        }

        internal static bool ForEach(Action<DeviceCache> action)
        {
            return MITEVEX.Utility.Core.Utility.SafeLocker(_devices, 500, () =>
            {
                foreach (var d in _devices)
                {
                    // Adding to _devices from inside action would change the list during this
                    // foreach and break the enumeration.
                    action?.Invoke(d);
                }
            });
        }

        internal static bool TryGet(string deviceName, out DeviceCache device)   // "out" means "reference"
        {
            DeviceCache deviceInternal = null;
            var success = MITEVEX.Utility.Core.Utility.SafeLocker(_devices, 500, () =>
            {
                // A null deviceName matches entries whose Name is null, such as ones whose
                // DeviceInformation was cleared by Dispose.
                deviceInternal = _devices.FirstOrDefault((d) => d.Name == deviceName);
            });
            device = deviceInternal;
            return success;
        }

        internal static bool TryGetById(string id, out DeviceCache device)   // "out" means "reference"
        {
            DeviceCache deviceInternal = null;
            var success = MITEVEX.Utility.Core.Utility.SafeLocker(_devices, 500, () =>
            {
                deviceInternal = _devices.FirstOrDefault((d) => d.Id == id);
            });
            device = deviceInternal;
            return success;
        }

        static List<DeviceCache> _devices = new List<DeviceCache>();
    }
}
