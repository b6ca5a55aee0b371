using System.Diagnostics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelsaRia.Tests
{
    /// <summary>
    /// A fresh temporary folder a test, and the event log that Mono keeps in a folder.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        public static readonly string EventLogFolder = Path.Combine(Path.GetTempPath(), "melsaria-eventlog-" + Process.GetCurrentProcess().Id);

        static TestBase()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
        }

        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "melsaria-test-" + Guid.NewGuid().ToString("N"));

        protected TestBase()
        {
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// Today's file of a FileLogger that writes to Folder.
        /// </summary>
        protected string LogFile => Path.Combine(Folder, DateTime.Now.ToString("yyyyMMdd") + ".log");

        /// <summary>
        /// The text of every event log entry written so far, oldest first.
        /// </summary>
        protected static List<string> EventLogEntries()
        {
            var folder = Path.Combine(EventLogFolder, "Application");
            if (!Directory.Exists(folder))
                return new List<string>();
            return Directory.GetFiles(folder, "*.log")
                .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
                .Select(File.ReadAllText).ToList();
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
