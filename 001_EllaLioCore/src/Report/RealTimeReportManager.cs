/*
 * Keeps a bounded queue of timestamped analyzer samples and uses a timer to append the newest one
 * to a series of numbered CSV files. Factory builds the family-specific subclass, and each
 * subclass constructor starts the timer at once. Ticks do nothing until StartCSVWriting sets the
 * path, notes and writing flag. On each tick, K2 managers compare the last queued timestamp with
 * the last written one. A new sample gets a running sample number and its notes, then goes to
 * CSVReportCreator. Every SamplesPerFile samples, output rolls over to a freshly emptied file.
 */
using EllaLio.Core.Data.Analyzer;
using EllaLio.Core.Data.Utils;
using EllaLio.Core.K0.Report;
using EllaLio.Core.K1.Report;
using EllaLio.Core.K2.Report;
using EllaLio.Core.K6.Report;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using System;
using System.IO;
using System.Linq;

namespace EllaLio.Core.Report
{
    public abstract class RealTimeReportManager
    {
        #region Attributi e Proprieta

        #region Attributi
        /// <summary>
        /// When true, the tick ignores the StartDate/EndDate window in the settings.
        /// </summary>
        private bool _H2Periodic;

        protected ReportStringsManager reportStringsManager;

        protected ReportManager _ReportManager;

        /// <summary>
        /// Its limit comes from samplesLimitMemory and can be changed later by Update; the tick
        /// only reads the newest entry via Last().
        /// </summary>
        protected FixedSizedQueue<(DateTime, DataOutput, string)> _QueueRealtimeData;

        /// <summary>
        /// Incremented just before each sample is written, so the first written sample is 1. It
        /// drives both file rollover and the column-title flag, and resets to 0 on start and stop.
        /// </summary>
        protected int _CsvSampleCounter;
        protected string _CsvReportPath;
        protected string _Notes;

        protected System.Threading.Timer _TimerCSVFileWriter;

        /// <summary>
        /// Suffix of the current output file: 0 after start, 1 once the first sample is written,
        /// then one higher on each rollover.
        /// </summary>
        protected int fileCounter = 0;

        /// <summary>
        /// Timestamp of the last sample written. If no new sample was enqueued, later ticks find
        /// the same timestamp and write nothing.
        /// </summary>
        private DateTime _LastCsvPoint = default;
        protected ReportSettings _ReportSettings;
        #endregion

        #region Proprieta
        public abstract e_AnalyzerType Family { get; }
        #endregion

        #endregion

        #region RealTimeReportManager
        public void Update(ReportSettings settings, int samplesLimitMemory, System.Collections.Generic.IEnumerable<FuelLib> fuelsAll)
        {
            D("Init", "Updating data params...");
            _ReportSettings = settings;
            _QueueRealtimeData.Limit = samplesLimitMemory;
            // Due time 0 fires a tick immediately, then every TickTimeSeconds; for example, 5
            // gives a 5000 ms period.
            _TimerCSVFileWriter.Change(0, settings.TickTimeSeconds * 1000);
        }
        /// <summary>
        /// Unknown families throw NotImplementedException, so only K0, K1, K2 and K6 can be
        /// created.
        /// </summary>
        public static RealTimeReportManager Factory(e_AnalyzerType family, DEALER_ENUM? dealer, ReportSettings settings, int samplesLimitMemory, bool h2periodic)
        {
            RealTimeReportManager rm = family switch
            {
                e_AnalyzerType.K0 => new K0RealTimeReportManager(dealer, settings, samplesLimitMemory),
                e_AnalyzerType.K2 => new K2RealTimeReportManager(dealer, settings, samplesLimitMemory),
                e_AnalyzerType.K6 => new K6RealTimeReportManager(dealer, settings, samplesLimitMemory),
                e_AnalyzerType.K1 => new K1RealTimeReportManager(dealer, settings, samplesLimitMemory),
                _ => throw new System.NotImplementedException("Can't start family " + family.ToString()),
            };
            D("Init", "Started new " + rm);
            // Set after construction, while the timer is already running; those early ticks return
            // at the CsvWriting check until writing starts.
            rm._H2Periodic = h2periodic;
            rm._QueueRealtimeData?.Clear();
            return rm;
        }
        #endregion

        #region CSVWriter

        #region Properties
        public bool CsvWriting { get; protected set; }

        public string CsvReportPath
        {
            get
            {
                return _CsvReportPath;
            }
        }
        #endregion

        #region ctor
        protected RealTimeReportManager(ReportSettings settings, int samplesLimitMemory)
        {
            _ReportSettings = settings;
            _QueueRealtimeData = new FixedSizedQueue<(DateTime, DataOutput, string)>(samplesLimitMemory);
            // The timer starts with due time 0, so TickUpdateCSVFile runs on a thread-pool thread
            // right away and keeps running until Dispose or the finalizer.
            _TimerCSVFileWriter = new System.Threading.Timer(TickUpdateCSVFile, null, 0, settings.TickTimeSeconds * 1000);
        }

        #region Dispose
        ~RealTimeReportManager()
        {
            _TimerCSVFileWriter?.Dispose();
        }
        #endregion

        #endregion

        #region CsvWriter
        /// <summary>
        /// Clears the queue first so samples from before the start are never written. Path and
        /// notes are stored before the checks: a blank path returns false, and a call while already
        /// writing switches path and notes but keeps the counters.
        /// </summary>
        public bool StartCSVWriting(string csvFullPath, string notes)
        {
            D("Start", "Starting " + csvFullPath);
            _QueueRealtimeData?.Clear();

            _CsvReportPath = csvFullPath;
            _Notes = notes;

            if (string.IsNullOrWhiteSpace(_CsvReportPath))
                return false;

            if (CsvWriting)
                return true;

            fileCounter = 0;
            _CsvSampleCounter = 0;

            CsvWriting = true;
            return true;
        }
        /// <summary>
        /// Counters reset, but path and notes stay until the next StartCSVWriting overwrites them.
        /// </summary>
        public void StopCsv()
        {
            fileCounter = _CsvSampleCounter = 0;
            CsvWriting = false;
            D("Stop", "Stopped");
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            D("Dispose", "Disposing");
            _TimerCSVFileWriter.Dispose();
            _QueueRealtimeData?.Clear();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Inserts the counter before the extension; for example, "/data/rep.csv" with fileCounter
        /// 2 becomes "/data/rep_2.csv".
        /// </summary>
        private string GetNumberedCSVFilePath()
        {
            string fileName = Path.GetFileNameWithoutExtension(_CsvReportPath);
            fileName += "_" + fileCounter.ToString();
            fileName += Path.GetExtension(_CsvReportPath);
            fileName = Path.Combine(Path.GetDirectoryName(_CsvReportPath), fileName);

            return fileName;
        }
        protected string GetCSVFilePath(out bool newFileCreated)
        {
            // The counter is already incremented for the current sample, so samples 1, 1+N,
            // 1+2N... open a new file (N = SamplesPerFile). With N = 1 every sample opens a new
            // file.
            if ((_CsvSampleCounter - 1) % _ReportSettings.SamplesPerFile == 0)
            {
                // With SamplesPerFile 3, samples 1, 4 and 7 raise the counter to 1, 2 and 3,
                // giving files rep_1, rep_2 and rep_3.
                fileCounter++;
                string newFilePath = GetNumberedCSVFilePath();
                try
                {
                    // Deletes any leftover file with the new name so the new file starts empty; a
                    // failed delete is ignored.
                    if (File.Exists(newFilePath))
                        File.Delete(newFilePath);
                }
                catch { }
                newFileCreated = true;
                return newFilePath;
            }
            newFileCreated = false;
            // Between rollovers the same numbered path is returned, so samples are added to the
            // current file.
            return GetNumberedCSVFilePath();
        }
        #endregion

        #region Realtime Sample Track
        public void EnqueueRealtimeResponse(DataOutput dt, string notes = null)
        {
            // The enqueue time is the timestamp the tick compares against _LastCsvPoint.
            _QueueRealtimeData?.Enqueue((DateTime.Now, dt, notes));
        }
        #endregion

        #region QueueRealtimeData

        /// <summary>
        /// Scrive sul file CSV l'ultima misurazione tra i dati grezzi
        /// </summary>
        /// <param name="sender"></param>
        private void TickUpdateCSVFile(object sender)
        {
            // Every failure in the tick is caught and logged through E, so nothing escapes the
            // timer callback.
            try
            {
                // Only the K2 family writes CSV from the tick; the other families return here on
                // every tick.
                if (Family != e_AnalyzerType.K2)
                    return;

                if (!CsvWriting)
                    return;

                // Non sono nel range: Esco!
                if (!_H2Periodic)
                {
                    // A null bound leaves that side of the window open.
                    if (_ReportSettings.StartDate != null && DateTime.Now < _ReportSettings.StartDate)
                        return;

                    if (_ReportSettings.EndDate != null && DateTime.Now > _ReportSettings.EndDate)
                        return;
                }

#pragma warning disable CA1416, CS0612 // Technology Operating Systems Validation
                if (_QueueRealtimeData != null)
                {

                    (DateTime TS, DataOutput data, string note) = _QueueRealtimeData.Last();

                    // An entry whose three parts are all default counts as no sample.
                    if (TS == default && data == default && note == default)
                        return;

                    // Ho dati nuovi da salvare?
                    if (_LastCsvPoint != TS)
                    {
                        // Fixo il colonna titolo volatile
                        if (_CsvSampleCounter > 0)
                            _ReportSettings.VolatileColumnsNameCSV = false;
                        else
                            _ReportSettings.VolatileColumnsNameCSV = true;

                        _LastCsvPoint = TS;

                        #region Modifico la sample da fornire all'helper per la scrittura su file

                        // This is the sample's own array, so the edits below also change the
                        // DataOutput held in the queue.
                        string[,] matrix = data.PrintReportData.DataMatrix;

                        // Row 0 of the first value column gets the running number; for example,
                        // the third written sample shows "3". The prefix increment means
                        // GetCSVFilePath already sees the new count.
                        matrix[0, ReportData.MU_COLUMN_INDEX + 1] = (++_CsvSampleCounter).ToString();

                        // Pubblico sul file giusto:
                        string csvReportGetter = GetCSVFilePath(out bool newFileCreated);

                        // le note eventuali, sono presenti solo nel primo file
                        string notes = null;
                        // The first sample of each file carries the notes given at start; other
                        // samples carry the note they were enqueued with.
                        if (newFileCreated)
                            notes = this._Notes;
                        else
                            notes = note;


                        // Aggiorno la lista delle note: Cerco a che riga e':

                        // Lo faccio sempre, perche le note possono essere modificate in tempo reale
                        int noteCorrectPosition = 0;
                        for (int i = 0; i < data.PrintReportData.DataMatrix.GetLength(0); i++)
                        {
                            if (data.PrintReportData.DataMatrix[i, ReportData.TAG_COLUMN_INDEX] == "note")
                            {
                                noteCorrectPosition = i;
                                break;
                            }
                        }

                        // Position 0 means no "note" row was found, so row 0, which holds the
                        // sample number, is never overwritten.
                        if (noteCorrectPosition > 0)
                        {
                            data.PrintReportData.DataMatrix[noteCorrectPosition, ReportData.MU_COLUMN_INDEX + 1] = notes;
                        }

                        var list = new System.Collections.Generic.List<ReportData>
                        {
                            data.PrintReportData
                        };

                        // Exports a single report per tick in the PC format.
                        CSVReportCreator.Instance.ExportData(list, csvReportGetter, _ReportSettings, CSV_REPORT_TYPE_FORMAT.PC);
                        #endregion
                    }
                }
#pragma warning restore CA1416, CS0612 // Technology Operating Systems Validation
            }
            catch (Exception ex)
            {
                E("Tick", "Generic", ex);
            }
        }
        #endregion

        #endregion

        #region Logger
        protected static void D(string caller, string message)
        {
            // Log lines take the tag "RTRM" and the text "caller.message".
            Logger.D("RTRM", caller + "." + message);
        }
        protected static void E(string caller, string message, Exception ex = null)
        {
            Logger.E("RTRM", ex, caller + "." + message);
        }
        #endregion
    }

}
