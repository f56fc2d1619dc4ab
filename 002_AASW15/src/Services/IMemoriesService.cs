/*
 * Defines the customer-record service above the repository. It creates records from an analyzer
 * record or from raw QR text, loads a record with its samples, and saves entities alone or
 * together with their child lists. Deletes of sites, interventions and samples take the owning
 * parent as well as the item.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EllaLio.Core.Data.Analyzer;
using AASW15.Models;

namespace AASW15.Services;

public interface IMemoriesService
{



    /// <summary>
    /// Every field is passed explicitly. notes1based maps uint keys to note text, and
    /// usingPrintList is passed through with the record, analyzer data, sensors and photo bytes.
    /// </summary>
    Task<TabCustomer> AddNewRecord(
        e_AnalyzerType family, string analyzerModel, uint analyzerSerialNum,
        string site, string name, string surname, string address, string phone, string email, string burner, string burnerAddress, string burnerPhone,
        string notes,
        string operatorName, string operatorAddress, string operatorPhone, string operatorEmail,
        byte[] analysisPhoto,
        Record record, AnalyzerData aData, Dictionary<uint, string> notes1based,
        List<SensorLib> sensors,
        bool usingPrintList);




    /// <summary>
    /// Only qrRaw is required, and every other field defaults to an empty string.
    /// </summary>
    Task<TabCustomer> AddNewMemoryQR(string qrRaw,
        string site = "", string name = "", string surname = "", string address = "", string phone = "", string email = "", string burner = "", string burnerAddress = "", string burnerPhone = "", string notes = "",
        string operatorName = "", string operatorAddress = "", string operatorPhone = "", string operatorEmail = "");


    Task<TabCustomer> GetMemoryAndSamples(uint memoryId);

    Task<List<TabCustomer>> GetAllMemories();

    Task DeleteCustomer(TabCustomer customer);
    Task SaveCustomer(TabCustomer customer);
    Task SaveCustomer(TabCustomer customer, List<TabSample> samples);
    Task SaveSample(TabSample sample);
    Task SaveCustomer(TabCustomer customer, List<TabSito> siti);

    Task SaveSito(TabSito sito);
    Task SaveSito(TabSito sito, List<TabIntervento> interventi);
    Task DeleteSito(TabCustomer customer, TabSito sito);


    Task SaveIntervento(TabIntervento inter);
    Task SaveIntervento(TabIntervento inter, List<TabSample> samples);
    Task DeleteIntervento(TabSito sito, TabIntervento inter);

    /// <summary>
    /// Samples can be deleted through their intervention or, in the chemist variant, directly
    /// through their customer.
    /// </summary>
    Task DeleteSampleAndAverage(TabIntervento inter, TabSample sample);
    Task DeleteSampleAndAverageChemist(TabCustomer customer, TabSample sample);
}
