using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace MelsaRia.Internal
{
    /// <summary>
    /// Logging for errors / warnings
    /// </summary>
    public class axLogging
    {
        public const string m_cstrEventLogSource = "MelsaRia .NET";

        /// <summary>
        /// Handle logging error info.
        /// </summary>
        /// <param name="strSource">Source of the error</param>
        /// <param name="ex">Exception raised</param>
        public static void LogErrorMessage( string strSource, Exception ex )
        {
            // ex must not be null, because ex.Message is read before anything else.
            string strMessage = ex.Message;

            LogToConsole( "ERROR  " + strMessage );

            WriteToEventLog( strSource, strMessage, EventLogEntryType.Error );
        }

        // LogErrorMessage
        public static void LogErrorMessage( Exception ex )
        {
            string strMessage = ex.Message;

            LogToConsole( "ERROR  " + strMessage );

            WriteToEventLog( strMessage, EventLogEntryType.Error );
        }

        /// <summary>
        /// Handle logging error info.
        /// </summary>
        /// <param name="strSource">Source of the error</param>
        /// <param name="strMessage">Error message</param>
        public static void LogErrorMessage( string strSource, string strMessage )
        {
            // Whitespace-only messages are skipped here and in LogInformationMessage. Warning and
            // techy messages rely on the sanitizers to drop them.
            if (string.IsNullOrWhiteSpace( strMessage ))
                return;

            LogToConsole( "ERROR  " + strMessage );

            WriteToEventLog( strSource, strMessage, EventLogEntryType.Error );
        }

        // LogErrorMessage
        /// <summary>
        /// Handle logging error info.
        /// </summary>
        /// <param name="strMessage">Error message</param>
        public static void LogErrorMessage( string strMessage ) => LogErrorMessage( m_cstrEventLogSource, strMessage );

        /// <summary>
        /// Handle logging warning info.
        /// </summary>
        /// <param name="strSource">Source of the warning</param>
        /// <param name="strMessage">Warning message</param>
        public static void LogWarningMessage( string strSource, string strMessage )
        {
            LogToConsole( "WARNING  " + strMessage );

            WriteToEventLog( strSource, strMessage, EventLogEntryType.Warning );
        }

        // LogWarningMessage
        /// <summary>
        /// Handle logging warning info.
        /// </summary>
        /// <param name="strMessage">Warning message</param>
        public static void LogWarningMessage( string strMessage ) => LogWarningMessage( m_cstrEventLogSource, strMessage );


        /// <summary>
        /// Handle logging information info.
        /// </summary>
        /// <param name="strSource">Source of the message</param>
        /// <param name="strMessage">Information message</param>
        public static void LogInformationMessage( string strSource, string strMessage )
        {
            if (string.IsNullOrWhiteSpace(strMessage))
                return;

            LogToConsole("INFO  " + strMessage);

            WriteToEventLog(strSource, strMessage, EventLogEntryType.Information);
        }

        // LogInformationMessage
        /// <summary>
        /// Handle logging information info.
        /// </summary>
        /// <param name="strMessage">Information message</param>
        public static void LogInformationMessage( string strMessage )
        {
            LogInformationMessage( m_cstrEventLogSource, strMessage );
        }

        /// <summary>
        /// Handle logging techy info.
        /// </summary>
        /// <param name="strSource">The source of the resource.</param>
        /// <param name="strMessage">Techy message</param>
        public static void LogTechyMessage( string strSource, string strMessage )
        {
            LogToConsole( "TECHY  " + strMessage );

            WriteToEventLog( strSource, strMessage, EventLogEntryType.Information );
        }

        // LogTechyMessage
        /// <summary>
        /// Handle logging techy info.
        /// </summary>
        /// <param name="strMessage">Techy message</param>
        public static void LogTechyMessage( string strMessage ) => LogTechyMessage( m_cstrEventLogSource, strMessage );

        /// <summary>
        /// Handle logging console info.
        /// </summary>
        /// <param name="strMsg">The message to log.</param>
        public static void LogToConsole( string strMsg )
        {
            // The console copy keeps newlines, so multi-line messages can still be split into
            // sections.
            string strSafeMessage = SanitizeLogTextForConsole( strMsg );
            if (string.IsNullOrWhiteSpace( strSafeMessage ))
                return;

            foreach (string logLine in SplitConsoleSections( strSafeMessage ))
                System.Console.WriteLine( DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + " - " + logLine );
        }

        public static void WriteToEventLog( string strMessage, EventLogEntryType eType ) => WriteToEventLog( m_cstrEventLogSource, strMessage, eType );

        public static void WriteToEventLog( string strSource, string strMessage, EventLogEntryType eType )
        {
            string strSafeMessage = SanitizeLogTextForEventLog( strMessage );
            if (string.IsNullOrWhiteSpace( strSafeMessage ))
                return;

            try
            {
                // An event log source should not be created and immediately used.
                // There is a latency time to enable the source, it should be created
                // prior to executing the application that uses the source.

                if (string.IsNullOrEmpty( strSource ))
                {
                    strSource = m_cstrEventLogSource;
                }

                // Create the source, if it does not already exist.
                if (!EventLog.SourceExists( strSource ))
                {
                    // Creating a source needs administrative rights. If that fails, or if the
                    // write fails, the empty catch drops the message silently, and logging never
                    // throws to the caller.
                    EventLog.CreateEventSource( strSource, "Application" );
                }

                // Write an entry to the event log.
                EventLog.WriteEntry( strSource, strSafeMessage, eType );
            }
            catch { }
        }

        private static string SanitizeLogTextForConsole( string message )
        {
            if (string.IsNullOrEmpty( message ))
                return message;

            StringBuilder sanitized = new StringBuilder( message.Length );
            bool pendingSpace = false;

            foreach (char ch in message)
            {
                // A bare carriage return is dropped, not turned into a space, so "a\r\nb" keeps a
                // clean line break as "a\nb".
                if (ch == '\r')
                    continue;

                if (ch == '\n')
                {
                    sanitized.Append( '\n' );
                    pendingSpace = false;
                    continue;
                }

                // Every other control character, and the Unicode line and paragraph separators,
                // become a space, so a message cannot start a forged console line or carry
                // terminal escape codes.
                char safeChar = char.IsControl( ch ) && ch != '\n' || ch == '\u2028' || ch == '\u2029' ? ' ' : ch;
                // Runs of spaces and replaced characters collapse into one space. pendingSpace is
                // reset after a newline, so a space can still begin the next line, which the later
                // trim removes.
                if (safeChar == ' ')
                {
                    if (!pendingSpace)
                        sanitized.Append( ' ' );

                    pendingSpace = true;
                    continue;
                }

                sanitized.Append( safeChar );
                pendingSpace = false;
            }

            return sanitized.ToString().Trim();
        }

        private static string SanitizeLogTextForEventLog( string message )
        {
            if (string.IsNullOrEmpty( message ))
                return message;

            // Line breaks are flattened to spaces before and after the console pass, so every
            // event log entry is a single line. For example, "x\r\ny\nz" becomes "x y z".
            return SanitizeLogTextForConsole( message.Replace( "\r\n", " " ).Replace( '\r', ' ' ).Replace( '\n', ' ' ) ).Replace( '\n', ' ' ).Trim();
        }

        private static IEnumerable<string> SplitConsoleSections( string safeMessage )
        {
            if (string.IsNullOrWhiteSpace( safeMessage ))
                yield break;

            // Empty entries are removed, so blank lines in the message never print as empty
            // timestamped lines.
            foreach (string rawLine in safeMessage.Split( new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries ))
            {
                string logLine = rawLine.Trim();
                if (string.IsNullOrWhiteSpace( logLine ))
                    continue;

                // Splits a line into "Label: value" sections, where a label starts with a capital
                // letter and may run over several words. For example, "Key: 12 User Name: bob"
                // yields "Key: 12" and "User Name: bob". A line with only one such section is
                // returned whole.
                MatchCollection sections = Regex.Matches( logLine, @"([A-Z][A-Za-z0-9/#\-\(\)]*(?:\s+[A-Za-z0-9/#\-\(\)]*)*:\s*.*?)(?=\s+[A-Z][A-Za-z0-9/#\-\(\)]*(?:\s+[A-Za-z0-9/#\-\(\)]*)*:\s*|$)" );
                if (sections.Count > 1)
                {
                    // Text before the first label, such as the severity tag, is its own line.
                    string lead = logLine.Substring( 0, sections[0].Index ).Trim();
                    if (lead.Length > 0)
                        yield return lead;

                    foreach (Match section in sections)
                    {
                        string sectionText = section.Groups[1].Value.Trim();
                        if (!string.IsNullOrWhiteSpace( sectionText ))
                            yield return sectionText;
                    }

                    continue;
                }

                yield return logLine;
            }
        }
    } // class axLogging
} // namespace MelsaRia.Internal
