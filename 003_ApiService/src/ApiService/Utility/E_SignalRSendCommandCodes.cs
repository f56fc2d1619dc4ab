namespace ApiService.Utility
{
    // Used for codifying the result of the sendText operation:
    // if it fails, details the cause.
    public enum e_SignalRSendCommandCodes
    {
        Ok = 0,
        InnerException,
        WrongMacFormat,
        NullMessage,
        LockError,
        ServerSendFail,
        OuterException = 16,
        /// <summary>
        /// Because it follows OuterException, it takes the value 17.
        /// </summary>
        WrongUserForThermostat
    }
}
