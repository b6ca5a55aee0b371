/*
 * Writes log entries as comma-separated lines appended to a per-day file in LogDirectory. The
 * public methods set instance properties such as LogType, Message and TechyInfo, then call the
 * parameterless LogMessage. That method turns null fields into empty strings and hands them to the
 * static LogMessage, which may add a short call trace and drops entries with no message.
 * LogMessageToFile then formats the line and appends it under a process-wide lock, with a few
 * retries. Properties persist between calls, so a field set by one call stays on the instance
 * until it is overwritten, and failures while logging are swallowed rather than thrown.
 */
using MelsaRia.Interfaces;
using MelsaRia.Tools.Extensions;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace MelsaRia.Tools
{
    public class FileLogger : ILogger
    {
        /// <summary>
        /// Key looked up in Exception.Data; when it holds non-blank text, that text is put in front
        /// of the logged error message.
        /// </summary>
        public const string ExceptionDataUserMessageKey = "UserMessage";
          public string LogDirectory { get; set; }

        /// <summary>
        /// Written as its own column; the value -1 is written as an empty column.
        /// </summary>
        public long ContextHandle { get; set; }
        public ELogType LogType { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public string Benchmark { get; set; }
        public string SetName { get; set; }
        public string TechyInfo { get; set; }
        public string DBConnection { get; set; }
        public long? FileID { get; set; }
        public long? ItemID { get; set; }
        public string UserName { get; set; }
        public double BenchmarkMs { get; set; }

        /// <summary>
        /// Static, so one lock serializes appends from every FileLogger instance in the process,
        /// not just this one.
        /// </summary>
        public static readonly object FileSyncLock = new object(); //to prevent multithreading from trying to append more than one log entry at the same time

        public FileLogger()
        {
            Init("");            
        }

        public FileLogger(string logDirectory)
        {
            Init(logDirectory);
        }

        public FileLogger(string logDirectory,string subject)
        {
            Init(logDirectory);
            Subject = subject;
        }

        /// <summary>
        /// Resets the entry fields and sets the level to ERROR; ContextHandle, FileID, ItemID and
        /// UserName are left untouched.
        /// </summary>
        public void Init(string logDirectory)
        {
            LogDirectory = logDirectory;
            LogType = ELogType.ERROR;
            Subject = "";
            Message = "";
            TechyInfo = "";
            Benchmark = "";
            SetName = "";            
        }

        public void LogMessage()
        {
            // Null fields become empty strings before they are passed on to the static LogMessage.
            if (string.IsNullOrEmpty(LogDirectory))
            {
                LogDirectory = "";
            }

            if(string.IsNullOrEmpty(Subject))
            {
                Subject = "";
            }

            if (string.IsNullOrEmpty(SetName))
            {
                SetName = "";
            }

            if (string.IsNullOrEmpty(Message))
            {
                Message = "";
            }

            if (string.IsNullOrEmpty(Benchmark))
            {
                Benchmark = "";
            }

            if (string.IsNullOrEmpty(TechyInfo))
            {
                TechyInfo = "";
            }

            LogMessage(LogDirectory, ContextHandle, LogType, Subject, SetName, Message, Benchmark, TechyInfo);
            // Benchmark is cleared after each entry so a timing is written once; Message,
            // TechyInfo and the level stay set for the next call.
            Benchmark = "";            
        }

        public void LogMessage(ELogType logType, string message, string techyInfo)
        {
            LogType = logType;
            Message = message;
            TechyInfo = techyInfo;
            LogMessage();
        }
        /// <summary>
        /// Appends an information message to the log file.
        /// </summary>
        /// <param name="message"></param>
        public void LogInformationMessage(string message)
        {           
            // Only the level and message change; TechyInfo keeps any value an earlier call left on
            // this instance.
            LogType = ELogType.INFO;
            Message = message;            
            LogMessage();
        }

         /// <summary>
         /// Appends an information message to the log file, followed by the technical details.
         /// </summary>
         /// <param name="techyInfo">Technical details, such as where the message came from.</param>
         /// <param name="message">The message text.</param>
        public void LogInformationMessage(string message,string techyInfo)
        {
            LogType = ELogType.INFO;
            if(!string.IsNullOrEmpty(techyInfo))
            {
                // The details are folded into the message, e.g. ("Saved", "id 7") gives " Saved
                // TECHY:id 7"; the TechyInfo property itself is not changed.
                Message = " " +  message + " TECHY:" + techyInfo; 
            }
            else
            {
                Message = message;
            }
            
            LogMessage();
        }
        /// <summary>
        /// Appends a warning message to the log file.
        /// </summary>
        /// <param name="message"></param>
        public void LogWarningMessage(string message)
        {
            LogType = ELogType.WARNING;
            Message = message;
            LogMessage();
        }

        /// <summary>
        /// Appends an error message to the log file.
        /// </summary>
        /// <param name="message"></param>
        public void LogErrorMessage(string message, string techyInfo)
        {
            LogType = ELogType.ERROR;
            Message = message;
            TechyInfo = techyInfo;            
            LogMessage();
        }

        public void LogErrorMessage(string message)
        {
            LogType = ELogType.ERROR;            
            Message = message;            
            LogMessage();
        }

        public void LogErrorMessage(Exception ex, string moreMessage)
        {
            LogType = ELogType.ERROR;

            // E.g. moreMessage "Saving", ex.Message "Failed" and no inner exception give "Saving
            // Failed "; a null moreMessage formats as empty, leaving a leading space.
            Message = string.Format("{0} {1} {2}", moreMessage,
                                                      ex.Message,
                                                     ex.InnerException != null ? ex.InnerException.Message : "");


            if( ex.Data.Contains(ExceptionDataUserMessageKey))
            {
                if (!string.IsNullOrWhiteSpace( ex.Data[ExceptionDataUserMessageKey]?.ToString()))
                {
                    // With a user message "Disk full" the example above becomes "Disk full. Saving
                    // Failed ."
                    Message = $"{ex.Data[ExceptionDataUserMessageKey]}. {Message}.";
                }
            }

            // Filling TechyInfo here means the static LogMessage does not build its own stack
            // trace for this entry.
            TechyInfo = string.Format("Source:{0}\nMethod:{1}\nStack:{2}",ex.Source,ex.TargetSite,ex.StackTrace);
            LogMessage();
            // The stack belongs to this entry only; a later entry gets its own caller trace.
            TechyInfo = "";
        }

        public void LogErrorMessage(Exception ex)
        {
            // The null extra message formats as an empty string in the combined text.
            LogErrorMessage(ex, null);
        }
        public void LogTechyMessage(string message)
        {
            // Written at INFO level, the same as an information message.
            LogInformationMessage(message);
        }        

        /// <summary>
        /// Only maps null to an empty string; other values pass through unchanged.
        /// </summary>
        private static void ImproveTechyInfo(ref string techyInfo)
        {
            if (string.IsNullOrEmpty(techyInfo))
            {
                techyInfo = "";
            }
        }

        private static void ImproveSubject(ref string subject)
        {
            // Any exception while reading the stack leaves subject as it was.
            try
            {
                if (string.IsNullOrEmpty(subject))
                {
                    // Frame 0 is this method, so the search starts at frame 1 and takes the first
                    // method whose declaring type's full name contains none of "Base", "Logger" or
                    // "System."; e.g. a caller method Run on a type named Importer gives the
                    // subject "Run".
                    var trace = new StackTrace(false);
                    for (var frameNr = 1; frameNr < trace.FrameCount; frameNr++)
                    {
                        var frame = trace.GetFrame(frameNr);
                        var type = frame.GetMethod().DeclaringType;
                        if (type != null)
                        {
                            var classname = type.FullName;
                            if (classname != null && (!classname.Contains("Base") && !classname.Contains("Logger") && !classname.Contains("System.")))
                            {
                                subject = frame.GetMethod().Name;                                
                                break;
                            }
                        }
                    }
                }
            }
            catch 
            {                
            }
        }

        private static void LogMessageToFile(string logDirectory, long? contextHandle, ELogType logType,
                                                      string subject, string setName, string message, string benchmark, string techyInfo)
        {
            // Newlines, tabs, carriage returns and commas are removed from the fields so each
            // entry stays on one line and its columns are separated only by ", ".
            var arrClean = new[] {'\n', '\t', '\r', ','};

            try
            {
                ImproveTechyInfo(ref techyInfo);
                ImproveSubject(ref subject);

                var sb = new StringBuilder();
                
                // The "u" format gives sortable universal time such as "2000-01-31 13:45:00Z", so
                // the time is taken in UTC.
                sb.Append(DateTime.UtcNow.ToString("u"));
                // The columns, in order, are time, subject, level, set name, context handle,
                // message, benchmark and technical details.
                sb.Append(", ");
                
                // The first four columns after the time go through StripAndPad with 12, 11, 15 and
                // 7; the last three are only stripped.
                sb.Append(StringEx.StripAndPad(subject, arrClean,12));
                sb.Append(", ");
                
                sb.Append(StringEx.StripAndPad(logType.ToString(), arrClean,11));
                sb.Append(", ");
                
                sb.Append(StringEx.StripAndPad(setName, arrClean,15));
                sb.Append(", ");
                
                sb.Append(StringEx.StripAndPad(contextHandle.ToString(), arrClean,7));
                sb.Append(", ");
                
                // A single Replace pass halves runs of spaces, so four spaces become two, not one.
                sb.Append(StringEx.Strip(message, arrClean).Replace("  ", " "));
                sb.Append(", ");
                
                sb.Append(StringEx.Strip(benchmark, arrClean));
                sb.Append(", ");
                
                sb.AppendLine(StringEx.Strip(techyInfo, arrClean));

                // The file name comes from the local date while the entry time is UTC, so an entry
                // lands in the file of the local day. An empty LogDirectory gives a bare file
                // name, which resolves against the process's current directory.
                var fname = Path.Combine(logDirectory, string.Format("{0}.log", DateTime.Now.ToYYYYMMDD()));

                // Up to five attempts are made, with a 10 ms pause after each failure; a
                // successful append breaks out at once.
                for (var x = 0; x < 5; x++)
                {
                    try
                    {
                        lock (FileSyncLock)
                        {
                            File.AppendAllText(fname, sb.ToString());
                        }
                        break;
                    }
                    catch
                    {
                        //Could not log. If directory does not exist, report it and bail out
                        if (!Directory.Exists(logDirectory))
                        {
                            // Retrying cannot make a missing folder appear, so the entry is handed
                            // to axLogging with the folder name and the loop stops.
                            axLogging.LogErrorMessage($"The log folder {logDirectory} doesn't exist. {sb.ToString()}");
                            break;
                        }
                    }
                    Thread.Sleep(10);
                }

            }
            catch
            {
            }
        }

        private static void LogMessage(string logDirectory, long? contextHandle, ELogType logType,
                                                      string subject, string setName, string message, string benchmark, string techyInfo)
        {
            try
            {

                if (string.IsNullOrEmpty(subject))
                {
                    subject = "";
                }

                if (string.IsNullOrEmpty(benchmark))
                {
                    benchmark = "";
                }

                //We should not be using -1 for a null value. Yes, this is a legacy hack.
                if(contextHandle == -1)
                {
                    // A null handle converts to an empty string, so the context column is left
                    // blank.
                    contextHandle = null;
                }

                // For non-INFO entries with no details, the names of up to five stack frames are
                // recorded instead, starting with this method's own frame.
                if (string.IsNullOrEmpty(techyInfo) && logType != ELogType.INFO)
                {
                    //construct a trace/stack info                    
                    var trace = new StackTrace(false);
                    var sb = new StringBuilder();
                    var stackframes = 0;
                    var stack = trace.GetFrames();
                    if (stack != null)
                        foreach (var stackframe in stack)
                        {
                            // A frame is skipped only when its method name holds both "Log" and
                            // "Message": "LogErrorMessage" is skipped, while "WriteLog" or "Run"
                            // is kept as "at Run ".
                            if (!stackframe.GetMethod().Name.Contains("Log") || !stackframe.GetMethod().Name.Contains("Message"))
                            {
                                sb.AppendFormat("at {0} ", stackframe.GetMethod().Name);
                                stackframes++;
                            }

                            if (stackframes >= 5)
                            {
                                break;
                            }
                        }                  
                    techyInfo = sb.ToString();
                }
                
                // An empty message writes nothing, even after a trace was built.
                if (string.IsNullOrEmpty(message))
                {
                    return;
                }

                LogMessageToFile(logDirectory, contextHandle, logType, subject,
                                 setName, message, benchmark, techyInfo);
            }
            catch
            {
                //if this fails - cry
            }
        }
    }
}
