/*
 * Builds one fixed customer record with twelve samples and exposes it through bindable properties,
 * with no service or device input. The constructor fills the single TabCustomer field once. Each
 * Slot property reads from or writes through to that object, so a value assigned through a setter
 * comes back from the matching getter. The label properties take their text from the language
 * constants rather than from the record.
 */
namespace AASW17.DesignData;

using System;
using System.Collections.Generic;
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Models;
using AASW15.Models;

public class AnalysisEditViewModelDD
{
    /// <summary>
    /// Assigned in the constructor before any property can be read. Getters use null-conditional
    /// access, but setters dereference it directly.
    /// </summary>
    TabCustomer _MemorySlot;

    List<PrintMeasure> _PrintMeasures;

    public AnalysisEditViewModelDD()
    {
        // This Record goes into the TabCustomer constructor below, carrying the operator text set
        // on the next line.
        Record Rec = Record.FromEmpty(e_AnalyzerType.etaH20021, 2);
        Rec.Operator = "pippo operatore";

        _MemorySlot = new TabCustomer(e_AnalyzerType.etaH20021, "Chemist 701", "1232", null, "mario", "Rossi", "address1\r\naddress2\r\naddress 3", "012345678", null, "BAXA", "via piapp\r\nba2\r\nEMA", "007", "notesss", null, null, null, null, null, Rec, null, null, false);
        // One minute before construction, so SlotDate shows a recent timestamp produced by the
        // customer's DateFormatted.
        _MemorySlot.Date = DateTime.Now.AddMinutes(-1);
        _MemorySlot.Id = 0u;
        // Runs twelve times with c from 0 to 11. Each pass appends one TabSample with index c,
        // dated c days after now: sample 0 is dated now and sample 11 eleven days later.
        for(int c = 0; c < 12; c++)
        {
            _PrintMeasures = [];
            _PrintMeasures.Add(new PrintMeasure() { Name = "Tiraggio", Description = "Tiraggio", Unit = "Kwh/mmH20", Value = "Errore Sensore" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO2", Description = "CO2", Unit = "ppm", Value = "88" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });

            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO(Ref O2 3.54%)", Description = "CO ref O2", Unit = "kg/mmH20", Value = "234230.3" });

            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });
            _PrintMeasures.Add(new PrintMeasure() { Name = "CO", Description = "CO", Unit = "kg/mN", Value = "0.3" });

            _PrintMeasures.Add(new PrintMeasure() { Name = "Tiraggio", Description = "Tiraggio", Unit = "kg/mN", Value = "Errore sensore" });

            // The customer is passed in as the sample's owner and is also the object whose list
            // receives it.
            _MemorySlot.Samples.Add(new TabSample(_MemorySlot, null, (uint)c, DateTime.Now.AddDays(c), null, 77, null, 88, "notesss"));
        }
    }

    public string SlotDate => _MemorySlot?.DateFormatted;

	public string SlotName { get => _MemorySlot?.Name; set => _MemorySlot.Name = value; }

	public string SlotSurname { get => _MemorySlot?.Surname; set => _MemorySlot.Surname = value; }

    public string SlotNotes { get => _MemorySlot?.Notes; set => _MemorySlot.Notes = value; }

	public string SlotAddress { get => _MemorySlot?.Address; set => _MemorySlot.Address = value; }

	public string SlotBoiler { get => _MemorySlot?.Boiler; set => _MemorySlot.Boiler = value; }

	/// <summary>
	/// Returns fixed text whatever the record's Operator holds, and assignments are discarded.
	/// </summary>
	public string SlotOperator { get => "Operator 1"; set {} }

	public string SlotOperatorAddress { get => _MemorySlot?.OperatorAddress; set => _MemorySlot.OperatorAddress = value; }

	public string SlotOperatorPhone { get => _MemorySlot?.OperatorPhone; set => _MemorySlot.OperatorPhone = value; }

	public string SlotOperatorEmail { get => _MemorySlot?.OperatorEmail; set => _MemorySlot.OperatorEmail = value; }

    public bool SampleProgressVisible => true;
    public int SampleProgressValue => 44;

    public bool NeedsPagination => false;

	/// <summary>
	/// Returns the customer's own list, so the twelve samples added in the constructor appear here
	/// in insertion order.
	/// </summary>
	public List<TabSample> Samples => _MemorySlot?.Samples;

    /// <summary>
    /// Returns the same list instance as Samples, with no filtering or paging applied here.
    /// </summary>
    public List<TabSample> VisibleSamples => Samples;

    public string LabelBurner => MITEVEX.Lang.Core.LangConsts.Burner(14);

    public string LabelBurnerAddress => MITEVEX.Lang.Core.LangConsts.BurnerAddress(14);

    public string LabelSurname => MITEVEX.Lang.Core.LangConsts.Surname;
}
