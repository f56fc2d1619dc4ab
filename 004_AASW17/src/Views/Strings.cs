namespace AASW17.Views
{
    /// <summary>
    /// Translation IDs (MITEVEX.Lang) of the analysis screen's messages and of the H2 periodic notes it
    /// writes into the real-time CSV.
    /// </summary>
    public enum Strings
    {
        ss_SEC = 465,
        Minutes_LOW = 466,
        CsvSamples = 257,
        DISABLED = 617,
        strAutoZero = 1005,
        Cleanup = 3267,
        Close = 9111,
        ENABLED = 9145,
        AlarmThresholdReached = 9401,
        Periodic_test_ussd_switches_ = 9402,
        ReadFreq = 9403,
        Test_length = 9404,
        strPause = 9405,
        CyclesArg = 9406,
        SampleDate = 9407,
        CsvSeparator = 9408,
        strDutyCycle = 9409,
        strTestDuration = 9410,
        SGC = 9411,
        FilegenGross = 9412,
    }
}
