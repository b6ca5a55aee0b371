using System;

namespace MelsaRia.Interfaces
{
    /// <summary>
    /// A log that the licensing, mail and notification code writes to; FileLogger and MonitorLogger
    /// implement it.
    /// </summary>
    public interface ILogger
    {
        string Subject { get; set; }
        string TechyInfo { get; set; }
        string Benchmark { get; set; }

        void LogInformationMessage(string message);
        void LogWarningMessage(string message);
        void LogTechyMessage(string message);
        void LogErrorMessage(string message);
        void LogErrorMessage(Exception ex);
        void LogErrorMessage(Exception ex, string moreMessage);
    }
}
