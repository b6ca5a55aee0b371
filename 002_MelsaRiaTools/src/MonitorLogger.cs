/*
 * Writes each log message to the Windows event log through axLogging, to a file in LogFolder and
 * to the console, and keeps the written text in LastLogMessage. Every logging method builds a text
 * prefixed with ShortName ("ERROR " first for errors), optionally adds " TECHY:" details and the
 * exception's DeepMessage, and calls WriteLog. A running benchmark, or a time set through
 * BenchmarkMs, adds its seconds to the file text. After each write the benchmark is cleared and
 * Subject returns to DefaultSubject, so both apply to one message only. Write failures are printed
 * and rethrown wrapped.
 */
using MelsaRia.Interfaces;
using MelsaRia.Tools.Extensions;
using System;
using System.Diagnostics;
using System.IO;

namespace MelsaRia.Tools
{
    public class MonitorLogger : ILogger
    {
        
        //our running benchmark
        
        private readonly Benchmark _currentBenchmark = new Benchmark();
        
       
        public string LogFolder { get; set; }

        public string DBConnection { get; set; }
        public long? FileID { get; set; }
        public long? ItemID { get; set; }

        public string Subject { get; set; } = "MelsaRia";

        public string Benchmark { get; set; }
        public string TechyInfo { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// Holds the last file text, benchmark suffix included, after newlines and tabs were
        /// removed.
        /// </summary>
        public string LastLogMessage { get;  set; }



        /// <summary>
        /// short name used on all messages. 
        /// </summary>
        public static string ShortName { get; set; } = "BELTALIA";
        
        //for convenient benchmark info
        private double _benchmarkSeconds;
        /// <summary>
        /// Stored as seconds; e.g. setting 1500 stores 1.5, which reads back as 1500 and is
        /// appended by WriteLog as "|1.5".
        /// </summary>
        public double BenchmarkMs
        {
            get { return _benchmarkSeconds * 1000; }
            set { _benchmarkSeconds = value / 1000; }
        }

        public string DefaultSubject { get; set; } = "MelsaRia";

        //helpers

        public void StartBenchmark()
        { 
            // The non-null "started" marks a running benchmark; WriteLog sees it and stops the
            // benchmark before writing.
            _currentBenchmark.Start();
            Benchmark = "started";
        }

        public void StopBenchmark()
        {
            _currentBenchmark.Stop();
            Benchmark = _currentBenchmark.Duration;
            _benchmarkSeconds = _currentBenchmark.DurationMilliseconds / 1000d;
        }

        public void ClearBenchmark()
        {
            Benchmark = null;
            _benchmarkSeconds = 0;
        }

        /// <summary>
        /// Starts at 0 for each instance, so the first file for the default subject is
        /// "MelsaRia-1.beltalia"; it only grows, also across subjects.
        /// </summary>
        private int _msgCount;

        private void WriteLog(string message, EventLogEntryType logType)
        {

            if (string.IsNullOrEmpty(Subject))
            {
                Subject = DefaultSubject;
            }

            // Each message goes to its own file named by subject and a per-instance counter; a
            // name already taken, e.g. by an instance before a restart, is skipped.
            try
            {
                
                // The event log gets the message before any file name is chosen, so it is written
                // even if the file write later fails.
                axLogging.WriteToEventLog(message, (System.Diagnostics.EventLogEntryType)logType);

                var arrCleanFilename = new[] { ':', '\\', '\n', '@', '\t', '\r' };
                string fullPath;
                do
                {
                    _msgCount++;
                    //find a unique filename                        
                    var uniqueFileName = $"{Subject}-{_msgCount}.beltalia";
                    //then strip bad characters
                    uniqueFileName = uniqueFileName.Strip(arrCleanFilename).Replace("..", ".").Replace(". .", ".");
                
                    // Without a LogFolder the bare name resolves against the process's current
                    // directory.
                    fullPath = uniqueFileName;
                    if (LogFolder != null)
                    {
                        fullPath = Path.Combine(LogFolder, uniqueFileName);
                    }
                } while (File.Exists(fullPath));

                //write it

                char[] arrCleanMsg = new[] { '\n', '\t', '\r' };
                // Removes newlines, tabs and carriage returns, then replaces ".." and ". ." with
                // "." in one pass each.
                var message2 = message.Strip(arrCleanMsg).Replace("..", ".").Replace(". .", ".");
                if (Benchmark != null)
                {
                    // Stopping sets _benchmarkSeconds from the measured duration, which is then
                    // appended, e.g. "...|0.25".
                    StopBenchmark();

                    message2 += $"|{_benchmarkSeconds}";
                }
                else
                {
                    // A time set through BenchmarkMs without a running benchmark is appended only
                    // when it is positive.
                    if (_benchmarkSeconds > 0)
                        message2 += $"|{_benchmarkSeconds}";
                }

                axFile.WriteAllTextWithRetry(fullPath, message2);
                System.Console.WriteLine(message2);
                LastLogMessage = message2;
                    
                ClearBenchmark();
                Subject = DefaultSubject;

            }
            catch (Exception ex)
            {
                var message2 = "LOGGING ERROR. Error writing beltalia log to work folder";
                System.Console.WriteLine(message + " Exception:" + ex.DeepMessage());
                // The original message has already gone to the console; the failure is rethrown
                // with the original exception as the inner one.
                throw new Exception(message2,ex);
            }
        }

        #region etc

        public void LogErrorMessage(string message, string techyInfo)
        {

            // E.g. ("Disk full", "code 5") gives "ERROR BELTALIA: Disk full TECHY:code 5" with the
            // default ShortName.
            var solvelinMessage = "ERROR " + ShortName + ": " + message;
            if (!string.IsNullOrEmpty(techyInfo))
            {
                solvelinMessage = solvelinMessage + " TECHY:" + techyInfo;
            }
            WriteLog(solvelinMessage, EventLogEntryType.Error);
        }

        public void LogErrorMessage(Exception ex, string moreMessage, string techyInfo)
        {

            var solvelinMessage = "ERROR " + ShortName + ": " + moreMessage;
            if (!string.IsNullOrEmpty(techyInfo))
            {
                solvelinMessage = solvelinMessage + " TECHY:" + techyInfo;
            }
            // The exception text comes after any technical details.
            solvelinMessage = solvelinMessage + " EXCEPTION: " + ex.DeepMessage();
            WriteLog(solvelinMessage, EventLogEntryType.Error);

        }



        public void LogInformationMessage(string message, string techyInfo)
        {
            string solvelinMessage = ShortName + ": " + message;
            if (!string.IsNullOrEmpty(techyInfo))
            {
                solvelinMessage = solvelinMessage + " TECHY:" + techyInfo;
            }
            WriteLog(solvelinMessage, EventLogEntryType.Information);
        }



        public void LogInformationMessage(string message)
        {
            this.LogInformationMessage(message, "");
        }

        public void LogTechyMessage(string message)
        {
            this.LogInformationMessage(message, "");
        }

        public void LogWarningMessage(string message)
        {
            // Warnings are written with the Information event type and carry no warning marker.
            this.LogInformationMessage(message, "");
        }

        public void LogErrorMessage(string message)
        {
            this.LogErrorMessage(message, "");
        }

        public void LogErrorMessage(Exception ex, string moreMessage)
        {
            this.LogErrorMessage(ex, moreMessage, "");
        }



        public void LogErrorMessage(Exception ex)
        {
            this.LogErrorMessage(ex, "", "");
        }


        #endregion

    }
}
