using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using AASW15.Interfaces;
using AASW15.Models;
using AASW15.Models.J1;
using AASW15_VM.Resources;
using Google.Protobuf;
using sw.j1grpc;
using SQLite;
using MITEVEX.Utility.Core;
using System.IO.Compression;
using AASW15.Functions;
using Family = EllaLio.Core.Data.Analyzer.e_AnalyzerType;

namespace AASW15.Repositories;

public class MemoriesRepository : IMemoriesRepository
{
    /// <summary>
    /// Shared by every public call; the constructor's scripts run synchronously on its underlying
    /// connection via GetConnection().
    /// </summary>
    private readonly SQLiteAsyncConnection _Conn;
    /// <summary>
    /// Input to Utility.Log in Addon, which yields the key used for _Conn and for both migrations;
    /// a file encrypted with one key will not open with another.
    /// </summary>
    private ulong _Log = 12359769416239255986;
    /// <summary>
    /// Set only when a zip entry was extracted; CleanTempUnzippedFile deletes nothing while it is
    /// empty.
    /// </summary>
    private string _tempUnzippedDbFile = string.Empty;

    public MemoriesRepository(ISave fileMng)
    {
        string pathnew = string.Empty;
        string dataFile = string.Empty;

        try
        {
            // A null fileMng is tolerated in this log line but makes the next line throw, which
            // the final catch logs and rethrows.
            Logger.I("Init memorepo" + fileMng?.ToString());

            string path = fileMng.DatabasePath;

            // A path ending in .db3 is used as the database file itself. A zip path is
            // unpacked next to the archive. Any other path is treated as a folder: it is created
            // if needed, and older files in it are migrated first.
            if (path.EndsWith(".db3"))
                dataFile = path;
            else if (path.EndsWith(".zip"))
            {
                using (ZipArchive archive = ZipFile.OpenRead(path))
                {
                    if (archive.Entries?.Count > 0)
                    {
                        // Default target beside the archive; if no entry name starts with DB_FILE,
                        // nothing is extracted and this path is opened as is. A matching entry
                        // gets a timestamped name instead: the last four characters are dropped
                        // and _yyyy-MM-dd_HH_mm_ss.db3 is appended, so a DB_FILE of X.db3 yields
                        // X_<time>.db3. ExtractToFile refuses to overwrite, and the fresh name
                        // keeps it off any file already there.
                        dataFile = Path.Combine(Path.GetDirectoryName(path), Constants.DB_FILE);
                        foreach (var fileInsideZip in archive.Entries)
                        {
                            if (fileInsideZip.Name.StartsWith(Constants.DB_FILE))
                            {
                                dataFile = dataFile.Substring(0, Math.Max(0, dataFile.Length - 4)) + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH_mm_ss") + ".db3";
                                fileInsideZip.ExtractToFile(dataFile);
                                _tempUnzippedDbFile = dataFile;
                            }
                        }
                    }
                }
            }
            else
            {
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                // memories.db3 is the older keyless file. MigraToEnc3 must run first because it
                // may create dataFile, which MigraEnc3toEnc4 then checks and upgrades if the keyed
                // connection cannot read it.
                pathnew = Path.Combine(path, "memories.db3");
                dataFile = Path.Combine(path, Constants.DB_FILE);

                MigraToEnc3(pathnew, dataFile);
                MigraEnc3toEnc4(dataFile);
            }
            
            _Conn = new SQLiteAsyncConnection(Connect(dataFile));

            if (!File.Exists(dataFile))
            {
                // Each script is split on ';' with empty pieces dropped and each piece run alone,
                // so a semicolon inside a literal in a script would also split it.
                var statements = Res.creation.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    int count = _Conn.GetConnection().Execute(stmt);
                    Logger.D($"CREATION SQL={count}", "Repo");
                }
            }

            var db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
            Logger.I($"Start V{db_vers}", "Repo");

            if (db_vers < 1)
            {
                var statements = Res._1.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    int count = _Conn.GetConnection().Execute(stmt);
                    Logger.D($"[1] SQL={count}", "Repo");
                }

                db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I($"[1] V{db_vers}", "Repo");
            }

            if (db_vers < 2)
            {
                var statements = Res._2.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    int count = _Conn.GetConnection().Execute(stmt);
                    Logger.D($"[2] SQL={count}", "Repo");
                }

                db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I($"[2] V{db_vers}", "Repo");
            }

            if (db_vers < 3)
            {
                var statements = Res._3.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    int count = _Conn.GetConnection().Execute(stmt);
                    Logger.D($"[3] SQL={count}", "Repo");
                }

                db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I($"[3] V{db_vers}", "Repo");
            }

            if (db_vers < 4)
            {
                var statements = Res._4.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    int count = _Conn.GetConnection().Execute(stmt);
                    Logger.D($"[4] SQL={count}", "Repo");
                }

                db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I($"[4] V{db_vers}", "Repo");
            }

            if (db_vers < 6)
            {
                var statements = Res._6.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    int count = _Conn.GetConnection().Execute(stmt);
                    Logger.D($"[6] SQL={count}", "Repo");
                }

                db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I($"[6] V{db_vers}", "Repo");
            }

            if (db_vers < 7)
            {
                var statements = Res._7.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    int count = _Conn.GetConnection().Execute(stmt);
                    Logger.D($"[7] SQL={count}", "Repo");
                }

                db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I($"[7] V{db_vers}", "Repo");
            }

            if (db_vers < 8)
            {
                var statements = Res._8.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    int count = _Conn.GetConnection().Execute(stmt);
                    Logger.D($"[8] SQL={count}", "Repo");
                }

                db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I($"[8] V{db_vers}", "Repo");

                // Sposta algoritmi codificati in elementi in proto buf
                List<TabCustomer> loadReset = _Conn.GetConnection().Table<TabCustomer>().Where(s => s.Family == Family.J1).ToList();
                Logger.I($"[8] Loaded {loadReset?.Count} j1 customers", "Repo");
                foreach (var item in loadReset)
                {
                    // For each J1 customer with a non-empty AnalysesList, the codes are copied in
                    // order into an AnalysisDataElements message, one element per code cast to
                    // MeasureType, e.g. {3, 7} gives Ids 3 and 7. The list is then nulled and the
                    // serialized bytes are stored in J1AnalysisElementListRaw. Customers with a
                    // null or empty list are not written.
                    AnalysisDataElements je = new AnalysisDataElements();
                    if (item.AnalysesList != null && item.AnalysesList.Length > 0)
                    {
                        for (int q = 0; q < item.AnalysesList.Length; q++)
                        {
                            je.List.Add(new AnalysisDataElement() { Id = (MeasureType)item.AnalysesList[q] });
                        }
                        item.AnalysesList = null;
                        item.J1AnalysisElementListRaw = je.ToByteArray();

                        // InsertOrReplace rewrites the whole row by primary key, so the cleared
                        // list and the new bytes are saved together.
                        var count = _Conn.GetConnection().InsertOrReplace(item);
                        Logger.I($"[8] Migrated {item.Name} saves {count}", "Repo");
                    }
                }
            }

            if (db_vers < 9)
            {
                var statements = Res._9.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    // Scripts 9 and 10 also skip whitespace-only pieces, such as a line break
                    // after the final semicolon, instead of passing them to Execute.
                    if (!string.IsNullOrEmpty(stmt.Trim()))
                    {
                        int count = _Conn.GetConnection().Execute(stmt);
                        Logger.D($"[9] SQL={count}", "Repo");
                    }
                }

                db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I($"[9] V{db_vers}", "Repo");
            }

            if (db_vers < 10)
            {
                var statements = Res._10.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                foreach (var stmt in statements)
                {
                    if (!string.IsNullOrEmpty(stmt.Trim()))
                    {
                        int count = _Conn.GetConnection().Execute(stmt);
                        Logger.D($"[10] SQL={count}", "Repo");
                    }
                }

                db_vers = _Conn.GetConnection().ExecuteScalar<int>("PRAGMA user_version");
                Logger.I($"[10] V{db_vers}", "Repo");
            }

            Logger.I($"end V{db_vers}", "Repo");
        }
        catch (Exception ex)
        {
            // Logged and rethrown, so the caller gets no repository when opening or any upgrade
            // script fails; errors inside the two Migra methods are caught there and do not reach
            // here.
            Logger.E(ex, "Repo.Generic");
            throw ex;
        }
    }

    /// <summary>
    /// Acts only after a zip extraction: it closes _Conn before deleting the copy, so this
    /// repository cannot serve queries afterwards. Failures are logged, not thrown.
    /// </summary>
    public async Task CleanTempUnzippedFile()
    {
        try
        {
            if (!string.IsNullOrEmpty(_tempUnzippedDbFile))
            {
                await _Conn.CloseAsync();
                File.Delete(_tempUnzippedDbFile);
            }
        }
        catch (Exception ex)
        {
            Logger.E("Unable to clean temp file", ex);
        }
    }

    /// <summary>
    /// Keyed connection options for dataFileEnc; the true argument makes sqlite-net store DateTime
    /// values as ticks.
    /// </summary>
    private SQLiteConnectionString Connect(string dataFileEnc)
    {
        return new SQLiteConnectionString(dataFileEnc, true, Addon());
    }

    private string Addon()
    {
        return Utility.Log(_Log);
    }

    /// <summary>
    /// Converts the old keyless file to an encrypted one only when dataFileEnc does not exist yet
    /// and dataFileOld does. The old file is opened without a key, dataFileEnc is attached with the
    /// Addon key, sqlcipher_export copies schema and data into it, and it is detached. Single
    /// quotes are doubled so the path and key stay valid SQL literals. A failing statement is
    /// logged and the next one still runs; afterwards the old file is renamed to .bak unless a .bak
    /// exists.
    /// </summary>
    private void MigraToEnc3(string dataFileOld, string dataFileEnc)
    {
        string bakFile = Path.ChangeExtension(dataFileOld, "bak");
        try
        {
            if (!File.Exists(dataFileEnc) && File.Exists(dataFileOld))
            {
                int row = 0;
                var statements = new List<string>
                {
                    "ATTACH DATABASE '" + dataFileEnc.Replace("'", "''") + "' AS encrypted KEY '" + Addon().Replace("'", "''") + "';",
                    "SELECT sqlcipher_export('encrypted');",
                    "DETACH DATABASE encrypted;"
                };
                using (SQLiteConnection conn = new SQLiteConnection(dataFileOld, true))
                {
                    foreach (string stmt in statements)
                    {
                        try
                        {
                            Logger.I("MO [" + (++row).ToString() + "/" + statements.Count.ToString() + "]...", "Repo");
                            conn.Execute(stmt);
                            Logger.I("MO [" + row.ToString() + "/" + statements.Count.ToString() + "]...OK", "Repo");
                        }
                        catch (SQLiteException sqlex)
                        {
                            Logger.E(null, "MO [" + row.ToString() + "/" + statements.Count.ToString() + "] {Row}", sqlex?.Result);
                        }
                    }
                }

                Logger.I("MO OK", "Repo");

                if (!File.Exists(bakFile))
                    File.Move(dataFileOld, bakFile);
            }
        }
        catch (Exception ex)
        {
            Logger.E(ex, "Repo.Migra.Generic");
        }
    }

    private void MigraEnc3toEnc4(string dataFileEnc)
    {
        try
        {
            if (!File.Exists(dataFileEnc))
                return;

            using (SQLiteConnection conn = new SQLiteConnection(Connect(dataFileEnc)))
            {
                int version = conn.ExecuteScalar<int>("PRAGMA user_version");
                Logger.I("V" + version.ToString(), "Repo.M34");
            }
        }
        catch (SQLiteException sqlex)
        {
            if (sqlex.Result == SQLite3.Result.NonDBFile)
            {
                try
                {
                    // The copy is made before cipher_migrate rewrites the file, and an existing
                    // .bak is left untouched.
                    string bakFile = Path.ChangeExtension(dataFileEnc, "bak");
                    if (!File.Exists(bakFile))
                        File.Copy(dataFileEnc, bakFile);

                    int row = 0;
                    var statements = new List<string>
                    {
                        "PRAGMA key = '" + Addon().Replace("'", "''") + "';",
                        "PRAGMA cipher_migrate;"
                    };

                    using (SQLiteConnection conn = new SQLiteConnection(dataFileEnc, true))
                    {

                        foreach (string stmt in statements)
                        {
                            try
                            {
                                Logger.I("M34 [" + (++row).ToString() + "/" + statements.Count.ToString() + "]...", "Repo");
                                conn.Execute(stmt);
                                Logger.I("M34 [" + row.ToString() + "/" + statements.Count.ToString() + "]...OK", "Repo");
                            }
                            catch (SQLiteException sqlex2)
                            {
                                Logger.E(null, "M34 [" + row.ToString() + "/" + statements.Count.ToString() + "] {Row}", sqlex2?.Result);
                            }
                        }
                    }

                    Logger.I("M34 OK", "Repo");

                }
                catch (Exception ex)
                {
                    Logger.E(ex, "Repo.Migra34.migra");
                }
            }
            else
                Logger.E(sqlex, "Repo.Migra34.sql");
        }
        catch (Exception ex)
        {
            Logger.E(ex, "Repo.Migra34.Generic");
        }
    }

    public Task Delete(TabCustomer memory)
    {
        return _Conn.DeleteAsync(memory);
    }

    public Task Delete(TabSample sample)
    {
        return _Conn.DeleteAsync(sample);
    }

    public Task<List<TabCustomer>> GetAll()
    {
        return _Conn.Table<TabCustomer>().ToListAsync();
    }

    public Task<TabCustomer> GetMemory(uint memoryId)
    {
        // Yields null when no customer has this Id.
        return _Conn.Table<TabCustomer>().FirstOrDefaultAsync(s => s.Id == memoryId);
    }

    public Task<List<TabSample>> GetSamplesBySlot(uint? slotId)
    {
        return _Conn.Table<TabSample>().Where(s => s.MemoryId == slotId).ToListAsync();
    }

    public Task<List<TabSample>> GetSamplesByIntervento(uint? interventoId)
    {
        return _Conn.Table<TabSample>().Where(s => s.InterventoId == interventoId).ToListAsync();
    }

    /// <summary>
    /// InsertOrReplace uses the primary key, so saving an existing row overwrites all its columns;
    /// the other Save overloads behave the same way.
    /// </summary>
    public Task Save(TabCustomer memory)
    {
        return _Conn.InsertOrReplaceAsync(memory);
    }

    public Task Save(TabSample sample)
    {
        return _Conn.InsertOrReplaceAsync(sample);
    }

    public Task Save(TabSito sito)
    {
        return _Conn.InsertOrReplaceAsync(sito);
    }

    public Task Delete(TabSito sito)
    {
        return _Conn.DeleteAsync(sito);
    }

    public Task<List<TabSito>> GetSitesFor(TabCustomer memory)
    {
        return _Conn.Table<TabSito>().Where(s => s.Customer == memory.Id).ToListAsync();
    }

    public Task Save(TabIntervento inter)
    {
        return _Conn.InsertOrReplaceAsync(inter);
    }

    public Task Delete(TabIntervento inter)
    {
        return _Conn.DeleteAsync(inter);
    }

    public Task<List<TabIntervento>> GetInterventiFor(TabSito site)
    {
        return _Conn.Table<TabIntervento>().Where(i => i.Site == site.Id).ToListAsync();
    }

    /// <summary>
    /// Runs synchronously on the underlying connection and removes every MemorySlotSample row with
    /// this MemoryId, passed as a bound parameter; a null id deletes nothing and is only logged.
    /// </summary>
    public void DeleteSamplesForChemist(uint? memorySlotId)
    {
        if (memorySlotId.HasValue)
        {
            uint cl = (uint)memorySlotId;
            string sql = "DELETE FROM MemorySlotSample WHERE MemoryId=?";
            int count = _Conn.GetConnection().Execute(sql, cl);
            Logger.I($"Deleted {count} samples for customer {cl}", "Repo");
        }
        else
            Logger.E($"Can't delete samples for null id {memorySlotId}");
    }
}
