/*
 * Saves, loads and deletes analyzer memories through the repository: customer rows, their samples
 * and, for the J1 family, the tree of sites, interventi and samples under each customer. Every
 * save runs parent before children, because a child's link field is filled from the Id the parent
 * gets when saved. Deletes run the other way, children before parents. Saves and deletes are
 * awaited one at a time in list order. The surname-first preference from the pref service is read
 * on each customer save.
 */
using AASW15.Functions;
using AASW15.Models;
using AASW15.Repositories;
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Utility.Core;
using System;
using System.Threading.Tasks;

namespace AASW15.Services
{
    public class MemoriesService : IMemoriesService
    {
        private readonly IMemoriesRepository _Repo;
        private readonly IPrefService _Prefs;

        public MemoriesService(IMemoriesRepository repo, IPrefService prefs)
        {
            _Repo = repo;
            _Prefs = prefs;
        }

        /// <summary>
        /// Builds a customer from the analyzer data, saves it, then turns each memory slot of the
        /// record into a sample. Each sample is added to the customer's list and saved on its own.
        /// The record must be a MemorySlotLib, or the cast throws.
        /// </summary>
        public async Task<TabCustomer> AddNewRecord(e_AnalyzerType family,
                                    string analyzerModel, uint analyzerSerialNum, string site,
                                    string name, string surname, string address, string phone, string email,
                                    string burner, string burnerAddress, string burnerPhone, string notes,
                                    string operatorName, string operatorAddress, string operatorPhone, string operatorEmail,
                                    byte[] analysisPhoto,
                                    Record record,
                                    AnalyzerData aData,
                                    System.Collections.Generic.Dictionary<uint /*1-based indexing*/, string> notes1based,
                                    System.Collections.Generic.List<SensorLib> sensors,
                                    bool usingPrintList)
        {
            var cust = new TabCustomer(family, analyzerModel, analyzerSerialNum.ToString(), site,
                                        name, surname, address, phone, email, burner, burnerAddress, burnerPhone, notes,
                                        operatorName, operatorAddress, operatorPhone, operatorEmail,
                                        analysisPhoto, record, aData, sensors, usingPrintList);
            // Saving the customer first gives the samples built below a saved parent to point to.
            await SaveCustomer(cust);
            Logger.I($"Saved record ID={cust.Id} for customer:'{name} {surname}'", "MemoryService.AddNewRecord");
            foreach (MemorySlotSampleLib slot in ((MemorySlotLib)record)?.Samples)
            {
                //MISURE DEFINITIVE!! prese dall analyzer
                string noteTemp = null;
                // A slot gets a note only when the 1-based dictionary has its number; a null
                // dictionary gives no notes. For example, slot 3 with notes {3:"leak"} gets
                // "leak", and slot 4 gets null.
                if (notes1based?.ContainsKey(slot.Number) ?? false)
                {
                    noteTemp = notes1based[slot.Number];
                }
                // Calculation bytes and version are read only when the slot is a Sample with a
                // Calculation; otherwise both are passed as null.
                TabSample sample = new TabSample(cust, slot,
                    slot.Number,
                    slot.Datetime,
                    slot.ToRawByte(),
                    slot.Version,
                    (slot as Sample)?.Calculation?.ToRawByte(),
                    (slot as Sample)?.Calculation?.Version,
                    noteTemp
                    );
                cust.Samples.Add(sample);
                await SaveSample(sample);
            }
            return cust;
        }

        /// <summary>
        /// Creates a customer holding a single QR sample. The sample is number 1, carries the
        /// customer's date and the raw QR text, and is saved with no note.
        /// </summary>
        public async Task<TabCustomer> AddNewMemoryQR(
            string qrRaw,
            string site = "",
            string name = "",
            string surname = "",
            string address = "",
            string phone = "",
            string email = "",
            string burner = "",
            string burnerAddress = "",
            string burnerPhone = "",
            string notes = "",
            string operatorName = "",
            string operatorAddress = "",
            string operatorPhone = "",
            string operatorEmail = ""
            )
        {
            var cust = new TabCustomer(
                site, name, surname, address, phone, email, burner, burnerAddress, burnerPhone,
                notes, operatorName, operatorAddress, operatorPhone, operatorEmail);
            await SaveCustomer(cust);
            TabSample sample = new TabSample(cust, 1, cust.Date, qrRaw, 1, null);
            cust.Samples.Add(sample);
            // Calls the repository directly instead of SaveSample, so no per-sample log line is
            // written.
            await _Repo.Save(sample);
            Logger.I("SAVED SLOT ID=" + cust.Id, "MemoryService.AddNewMemory.QR");
            return cust;
        }

        public async Task DeleteCustomer(TabCustomer customer)
        {
            // J1 customers own a site, intervento and sample tree that is deleted bottom-up,
            // children before parents, so no row is left pointing at a deleted parent. Other
            // families keep samples directly under the customer.
            if (customer.Family == e_AnalyzerType.J1)
            {
                customer.Sites = await _Repo.GetSitesFor(customer);
                foreach (var sito in customer.Sites)
                {
                    sito.Interventi = await _Repo.GetInterventiFor(sito);
                    foreach (var inter in sito.Interventi)
                    {
                        inter.Samples = await _Repo.GetSamplesByIntervento(inter.Id);
                        foreach (var sample in inter.Samples)
                        {
                            await _Repo.Delete(sample);
                        }
                        await _Repo.Delete(inter);
                    }
                    await _Repo.Delete(sito);
                }
            }
            else
            {
                // Non-J1 samples are removed by customer Id in one repository call, before the
                // customer row itself.
                _Repo.DeleteSamplesForChemist(customer.Id);
            }
            await _Repo.Delete(customer);
        }

        /// <summary>
        /// Copies customer metadata into the record using the surname-first preference, which
        /// defaults to true, then saves the row and every sample already attached. Any exception is
        /// logged and rethrown, so callers see a failed save.
        /// </summary>
        public async Task SaveCustomer(TabCustomer customer)
        {
            try
            {
                customer.CopyMetadataTo(customer.Record, _Prefs.Get<AASW15.Functions.Prefs.APP_SURNAME_FIRST>(true));

                await _Repo.Save(customer);
                Logger.I($"Saved row ID={customer.Id} for customer:'{customer.Name} {customer.Surname}'", "MemoryService.SaveMemory");
                // Saves only the samples already in customer.Samples, each awaited before the
                // next.
                foreach (var sample in customer.Samples)
                {
                    await SaveSample(sample);
                }
            }
            catch (Exception exc)
            {
                Logger.E(exc, "Unable to save TabCustomer for K analyzer");
                throw;
            }
        }

        /// <summary>
        /// Saves the customer, then the passed samples, which need not be in customer.Samples.
        /// Unlike the single-argument overload, an exception here is logged and not rethrown.
        /// </summary>
        public async Task SaveCustomer(TabCustomer customer, System.Collections.Generic.List<TabSample> samples)
        {
            try
            {
                customer.CopyMetadataTo(customer.Record, _Prefs.Get<AASW15.Functions.Prefs.APP_SURNAME_FIRST>(true));

                await _Repo.Save(customer);
                Logger.I($"Saved row ID={customer.Id} for customer:'{customer.Name} {customer.Surname}'", "MemoryService.SaveMemory");
                foreach (var sample in samples)
                {
                    // Links each sample to the row just saved; this reads customer.Id only after
                    // the customer save has run.
                    sample.MemoryId = customer.Id;
                    await SaveSample(sample);
                }
            }
            catch (Exception exc)
            {
                Logger.E(exc, "Unable to save TabCustomer for K analyzer");
            }
        }

        /// <summary>
        /// Saves one sample and logs its Id, number and formatted date.
        /// </summary>
        public async Task SaveSample(TabSample sample)
        {
            await _Repo.Save(sample);
            Logger.I($"Saved sample ID={sample.Id} for sample #{sample.Number} of {sample.DateFormatted}", "MemoryService.SaveMemory");
        }

        /// <summary>
        /// Returns the customer rows only; samples, sites and interventi are not loaded here.
        /// </summary>
        public System.Threading.Tasks.Task<System.Collections.Generic.List<TabCustomer>> GetAllMemories()
        {
            return _Repo.GetAll();
        }

        /// <summary>
        /// J1 memories load the whole site, intervento and sample tree; other families load
        /// samples by the memory Id. A null result from GetMemory would throw here.
        /// </summary>
        public async Task<TabCustomer> GetMemoryAndSamples(uint memoryId)
        {
            var mem = await _Repo.GetMemory(memoryId);
            if (mem.Family == e_AnalyzerType.J1)
            {
                mem.Sites = await _Repo.GetSitesFor(mem);
                foreach (var site in mem.Sites)
                {
                    site.Interventi = await _Repo.GetInterventiFor(site);
                    foreach (var inter in site.Interventi)
                    {
                        inter.Samples = await _Repo.GetSamplesByIntervento(inter.Id);
                    }
                }
            }
            else
            {
                //fai query per risalire ai campioni del customer
                mem.Samples = await _Repo.GetSamplesBySlot(mem.Id);
            }
            return mem;
        }

        /// <summary>
        /// Saves a J1 tree top-down: customer, then each site with its interventi, then each
        /// intervento's samples. At each level, a child's link field is set from the parent's Id
        /// after the parent is saved.
        /// </summary>
        public async Task SaveCustomer(TabCustomer customer, System.Collections.Generic.List<TabSito> siti)
        {
            await SaveCustomer(customer);
            foreach (var sito in siti)
            {
                // SaveCustomer rethrows a failed save, so the Id is set when this line runs.
                sito.Customer = customer.Id.Value;
                await SaveSito(sito, sito.Interventi);
            }
        }

        public async Task SaveSito(TabSito sito)
        {
            await _Repo.Save(sito);
            // IsChanged is cleared only after the save completes, so a failed save leaves the site
            // marked as changed.
            sito.IsChanged = false;
            Logger.I($"Saved row ID={sito.Id} for site:'{sito.Tag}', customer {sito.Customer}", "MemoryService.SaveSito");
        }

        public async Task SaveSito(TabSito sito, System.Collections.Generic.List<TabIntervento> interventi)
        {
            await SaveSito(sito);
            foreach (var inter in interventi)
            {
                // Site is set from sito.Id after SaveSito has run, so the intervento points to the
                // saved row.
                inter.Site = sito.Id.Value;
                await SaveIntervento(inter, inter.Samples);
            }
        }

        public async Task SaveIntervento(TabIntervento inter)
        {
            await _Repo.Save(inter);
            // Like SaveSito, IsChanged is reset only after a successful save.
            inter.IsChanged = false;
            Logger.I($"Saved row ID={inter.Id} for intervento:'{inter.Date}'", "MemoryService.SaveIntervento");
        }

        public async Task SaveIntervento(TabIntervento inter, System.Collections.Generic.List<TabSample> samples)
        {
            await SaveIntervento(inter);
            foreach (var sample in samples)
            {
                // Clearing MemoryId leaves the intervento as the sample's only parent link.
                sample.MemoryId = null;
                sample.InterventoId = inter.Id;
                await SaveSample(sample);
            }
        }

        /// <summary>
        /// Deletes only the site row. When the site is not in customer.Sites, nothing is deleted or
        /// logged.
        /// </summary>
        public async Task DeleteSito(TabCustomer customer, TabSito sito)
        {
            if (customer.Sites.Remove(sito))
            {
                await _Repo.Delete(sito);
                Logger.I($"Deleted row ID={sito.Id} for customer:{customer.Id}", "MemoryService.DeleteSito");
            }
        }
        public async Task DeleteIntervento(TabSito sito, TabIntervento inter)
        {
            // The list removal gates the work: an intervento not found in sito.Interventi causes
            // no repository calls.
            if (sito.Interventi.Remove(inter))
            {
                //cascade delete: prima eliminiamo i samples
                if ((inter.Samples?.Count ?? 0) > 0)
                {
                    foreach (var sample in inter.Samples)
                    {
                        await _Repo.Delete(sample);
                        Logger.I($"Deleted row ID={sample.Id} for inter:{inter.Id}", "MemoryService.DeleteIntervento");
                    }
                    // Clearing the list keeps the in-memory intervento consistent with the deleted
                    // rows.
                    inter.Samples.Clear();
                }

                await _Repo.Delete(inter);
                Logger.I($"Deleted row ID={inter.Id} for site:{sito.Id}", "MemoryService.DeleteIntervento");
            }
        }

        /// <summary>
        /// Deletes the chosen sample, then every remaining sample of type Average in the same
        /// intervento. Nothing happens when the sample is not in inter.Samples.
        /// </summary>
        public async Task DeleteSampleAndAverage(TabIntervento inter, TabSample sample)
        {
            if (inter.Samples.Remove(sample))
            {
                await _Repo.Delete(sample);
                Logger.I($"Deleted sample ID={sample.Id} for inter:{inter.Id}", "MemoryService.DeleteSample");
                for (int i = 0; i < inter.Samples.Count; i++)
                {
                    if (inter.Samples[i].Type == sw.j1grpc.AnalysisType.Average)
                    {
                        await _Repo.Delete(inter.Samples[i]);
                        Logger.I($"Deleted AVG sample ID={inter.Samples[i].Id} for inter:{inter.Id}", "MemoryService.DeleteSample");
                        // Stepping i back after RemoveAt re-checks the element that shifted into
                        // slot i. For example, with [A, Avg1, Avg2], Avg1 is removed at i=1, i
                        // drops to 0, and the loop then tests Avg2 at 1.
                        inter.Samples.RemoveAt(i--);
                    }
                }
            }
        }

        /// <summary>
        /// Same as DeleteSampleAndAverage, but over the samples held directly by a non-J1 customer.
        /// </summary>
        public async Task DeleteSampleAndAverageChemist(TabCustomer customer, TabSample sample)
        {
            if (customer.Samples.Remove(sample))
            {
                await _Repo.Delete(sample);
                Logger.I($"Deleted sample ID={sample.Id} from customer {customer?.Id}", "MemoryService.DeleteSampleChemist");
                for (int i = 0; i < customer.Samples.Count; i++)
                {
                    if (customer.Samples[i].Type == sw.j1grpc.AnalysisType.Average)
                    {
                        await _Repo.Delete(customer.Samples[i]);
                        Logger.I($"Deleted AVG sample ID={customer.Samples[i].Id} from customer {customer?.Id}", "MemoryService.DeleteSampleChemist");
                        customer.Samples.RemoveAt(i--);
                    }
                }
            }
        }
    }
}
