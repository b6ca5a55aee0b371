namespace MelsaRia.Interfaces
{
    /// <summary>
    /// The kind of a log entry, written by name into the log.
    /// </summary>
    public enum ELogType
    {
        ERROR,
        WARNING,
        INFO
    }
}
