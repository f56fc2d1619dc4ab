/*
 * Design-time customer edit data that exposes fields of a TabCustomer slot for binding. The slot
 * field is never assigned here, so the null-conditional getters return null, while the setters
 * write straight through to the slot and need it to be non-null.
 */
using System.Collections.Generic;
using AASW15.Models;

namespace AASW17.DesignData.J1
{
    public class CustomerEditViewModelDD
    {
        private TabCustomer _MemorySlot;


        public CustomerEditViewModelDD()
        {
        }

        public string SlotDate => _MemorySlot?.DateFormatted;
        public string SlotAnalyserSN => _MemorySlot?.AnalyserSN;

        public string SlotCustomer { get => _MemorySlot?.Name; set => _MemorySlot.Name = value; }

        public string SlotSurname { get => _MemorySlot?.Surname; set => _MemorySlot.Surname = value; }

        public string SlotNotes { get => _MemorySlot?.Notes; set => _MemorySlot.Notes = value; }

        public string SlotAddress { get => _MemorySlot?.Address; set => _MemorySlot.Address = value; }

        public List<TabSito> Sites => _MemorySlot?.Sites;

        /// <summary>
        /// Always true, so the sites list is always shown in the designer.
        /// </summary>
        public bool SitesAreVisibles => true;
    }
}
