namespace EllaLio.Core.Communication
{
    /// <summary>
    /// Enums shared by the requests, the communication manager and the sessions.
    /// Several names of one member come from callers of different versions: they are aliases of the
    /// same value.
    /// </summary>
    public static class CommunicationEnums
    {
        /// <summary>
        /// Which flow of a session a request belongs to; the session dispatches its replies on it.
        /// </summary>
        public enum e_AnalyzerSessionPath : byte
        {
            None = 0,
            Xml,
            Bootstrap,
            SerialNumber,
            Fast,
            Fuels,
            InfoService,
            Snap,
            UpdateConfig,
            DownloadSingleRecord,
            DownloadAllRecords,
            H2Periodic,
            H2PeriodicCleanWaiting,
            H2DataLoggerPC,
            H2DataLoggerPCAZWaiting,
        }

        /// <summary>
        /// Privilege level written in every request (two bits on the PM family).
        /// </summary>
        public enum e_CommandPrivilege : byte
        {
            OPERATOR = 0,
            USER = OPERATOR,
            Operator = OPERATOR,
            SUPERVISOR = 1,
            Dealer = SUPERVISOR,
            Admin = 2,
            MANUF = 3,
        }

        /// <summary>
        /// Family of the device at the other end of the link; it selects the frame layout.
        /// </summary>
        public enum e_DeviceFamily : byte
        {
            Analyzer = 0,
            H2,
            SmartSensor,
            PM,
            J1,
            J1Ble,
        }

        /// <summary>
        /// Result code carried by a negative (NACK) reply.
        /// </summary>
        public enum e_CommandResult : ushort
        {
            OK = 0,
            UNKNOWN = 0xFFFF,
        }
    }
}
