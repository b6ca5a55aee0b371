/*
 * Entry kinds for event logging, each a distinct power of two.
 */
namespace MelsaRia.Tools
{
    public enum EventLogEntryType
    {
        Error = 1,
        Warning = 2,
        Information = 4,
        SuccessAudit = 8,
        FailureAudit = 16
    }
}
