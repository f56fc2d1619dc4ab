namespace AASW15_VM.Resources
{
    /// <summary>
    /// SQL scripts of the memories database, one statement per semicolon. creation makes the
    /// current schema (the tables the Tab* models map); each numbered step records its schema
    /// level in user_version.
    /// </summary>
    public static class Res
    {
        /// <summary>
        /// No column declares a foreign key, so SQLite enforces no link between MemorySlot,
        /// MemorySlotSample, sito and intervento, and the code that writes them must keep them
        /// consistent. The varchar lengths are not enforced either: SQLite gives these columns text
        /// affinity and stores longer strings whole. AUTOINCREMENT keeps the Id of a deleted row
        /// from being handed out again.
        /// </summary>
        public const string creation = @"CREATE TABLE ""MemorySlot"" (
""Id"" integer primary key autoincrement not null ,
""VersionDB"" integer ,
""Date"" bigint ,
""Family"" integer ,
""AnalyserModel"" varchar(48) ,
""AnalyserSN"" varchar(48) ,
""Operator"" varchar(48) ,
""OperatorAddress"" varchar(146) ,
""OperatorPhone"" varchar(48) ,
""OperatorEmail"" varchar(48) ,
""Name"" varchar(48) ,
""Contact"" varchar(40) ,
""Zip"" varchar(12) ,
""City"" varchar(40) ,
""StateProvince"" varchar(40) ,
""Country"" varchar(40) ,
""Surname"" varchar(48) ,
""Address"" varchar(146) ,
""Phone"" varchar(48) ,
""Email"" varchar(48) ,
""SiteName"" varchar(48) ,
""Boiler"" varchar(48) ,
""BoilerAddress"" varchar(146) ,
""BoilerPhone"" varchar(48) ,
""PhotoRaw"" blob ,
""ImportBatch"" varchar(146) ,
""Notes"" varchar(128) ,
""RawData"" blob ,
""RawDataConfig5"" blob ,
""RawDataFuels"" blob ,
""ReportDataJson"" varchar ,
""RawDataSensors"" blob ,
""AltitudeUnit"" integer ,
""VersionRecord"" integer ,
""VersionPlant"" integer ,
""AnalysesList"" blob ,
""UsePrintMeasureList"" integer ,
""AnalysesAvailable"" integer ,
""J1IdCliente"" integer ,
""J1AnalysisElementListRaw"" blob );
CREATE TABLE ""MemorySlotSample"" (
""Id"" integer primary key autoincrement not null ,
""VersionDB"" integer ,
""MemoryId"" integer ,
""InterventoId"" integer ,
""Number"" integer ,
""Date"" bigint ,
""Family"" integer ,
""RawData"" blob ,
""RawDataCalc"" blob ,
""VersionSample"" integer ,
""VersionCalculation"" integer ,
""IsQrSample"" integer ,
""QrRaw"" varchar ,
""Notes"" varchar ,
""J1Type"" integer ,
""J1Report"" varchar ,
""J1IdAnalysis"" integer ,
""J1IdIntervento"" integer );
CREATE INDEX ""MemorySlotSample_MemoryId"" on ""MemorySlotSample""(""MemoryId"");
CREATE TABLE ""sito"" (
""Id"" integer primary key autoincrement not null ,
""cliente"" integer ,
""nomegeneratore"" varchar(40) ,
""produttore"" varchar(40) ,
""modello"" varchar(40) ,
""numeroseriale"" varchar(40) ,
""potenzageneratore"" varchar(40) ,
""tipogeneratore"" varchar(40) ,
""note"" varchar(40) ,
""J1IdSito"" integer );
CREATE TABLE ""intervento"" (
""Id"" integer primary key autoincrement not null ,
""sito"" integer ,
""dataora"" bigint ,
""nomeoperatore"" varchar(40) ,
""combustibile"" blob ,
""modalita"" integer ,
""altitude"" float ,
""altitudemu"" integer ,
""rhair"" integer ,
""note"" varchar(40) ,
""J1IdIntervento"" integer );";

        public const string _1 = "PRAGMA user_version = 1;";
        public const string _2 = "PRAGMA user_version = 2;";
        public const string _3 = "PRAGMA user_version = 3;";
        public const string _4 = "PRAGMA user_version = 4;";
        public const string _6 = "PRAGMA user_version = 6;";
        public const string _7 = "PRAGMA user_version = 7;";
        public const string _8 = "PRAGMA user_version = 8;";
        public const string _9 = "PRAGMA user_version = 9;";
        public const string _10 = "PRAGMA user_version = 10;";
    }
}
