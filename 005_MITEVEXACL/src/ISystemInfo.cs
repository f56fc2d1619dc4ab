namespace MITEVEX.ACL
{
    /// <summary>
    /// What the licence manager and the logger need to know of the machine: an id that the
    /// app code is built from, and the memory in use (written into the log lines).
    /// </summary>
    public interface ISystemInfo
    {
        string GetSystemId();

        string GetMemoryUsage();
    }
}
