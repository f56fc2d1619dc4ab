/*
 * Defines storage for customers (memories), samples, sites and interventions. The getters follow
 * the chain customer, sites, interventions, samples, and samples can also be fetched by slot. Save
 * and Delete are overloaded by entity type. Ids are uint, and GetMemory may return null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AASW15.Models;

namespace AASW15.Repositories;

public interface IMemoriesRepository
{

    /// ///////////////////////////////////////////////////////////////
    /// TabCustomer

    Task Save(TabCustomer memory);
    Task<List<TabCustomer>> GetAll();
    Task<TabCustomer?> GetMemory(uint memory);
    Task Delete(TabCustomer memory);

    /// ///////////////////////////////////////////////////////////////
    /// Samples

    Task Save(TabSample sample);
    Task<List<TabSample>> GetSamplesBySlot(uint? slotId);
    Task<List<TabSample>> GetSamplesByIntervento(uint? interventoId);
    Task Delete(TabSample sample);


    /// ///////////////////////////////////////////////////////////////
    /// Unzip

    Task CleanTempUnzippedFile();


    /// ///////////////////////////////////////////////////////////////
    /// TabSito

    Task Save(TabSito sito);

    Task Delete(TabSito sito);

    Task<List<TabSito>> GetSitesFor(TabCustomer memory);

    /// ///////////////////////////////////////////////////////////////
    /// TabIntervento

    Task Save(TabIntervento inter);

    Task Delete(TabIntervento inter);

    Task<List<TabIntervento>> GetInterventiFor(TabSito site);


    /// <summary>
    /// This is the only synchronous member, unlike every other operation here.
    /// </summary>
    void DeleteSamplesForChemist(uint? memorySlotId);
}
