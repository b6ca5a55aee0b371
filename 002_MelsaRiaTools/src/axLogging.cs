/*
 * Writes log messages to the console and to the Windows event log, with a severity tag. Each text
 * is sanitized first: console output keeps its line breaks, and event log entries are joined into
 * one line. Console lines are further split into "Label: value" sections, each printed with its
 * own timestamp. Blank messages produce no output in either sink, and event log failures are
 * swallowed, so logging never throws to the caller.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;

namespace MelsaRia.Tools 
{
	public class axLogging
	{
		/// <summary>
		/// Default event source, used when no source is given or the source is empty.
		/// </summary>
		public const string m_cstrEventLogSource = "MelsaRia .NET";

    /// <summary>
    /// Only ex.Message is logged; inner exceptions are not included.
    /// </summary>
    public static void LogErrorMessage(string strSource, Exception ex)
    {
      string strMsg = ex.Message;

      LogToConsole("ERROR  " + strMsg);
      WriteToEventLog(strSource, strMsg, System.Diagnostics.EventLogEntryType.Error);
    }
    public static void LogErrorMessage(Exception ex)
    {
      string strMsg = ex.Message;

      LogToConsole("ERROR  " + strMsg);
      WriteToEventLog(strMsg, System.Diagnostics.EventLogEntryType.Error);
    }
    public static void LogErrorMessage(string strSource, string strMessage)
    {
      if (!string.IsNullOrWhiteSpace(strMessage))
      {
        LogToConsole("ERROR  " + strMessage);
        WriteToEventLog(strSource, strMessage, System.Diagnostics.EventLogEntryType.Error);
      }
    }
    public static void LogErrorMessage(string strMessage)
    {
      LogErrorMessage(m_cstrEventLogSource, strMessage);
    }

    /// <summary>
    /// There is no blank check here, but both sinks skip text that is blank after sanitizing.
    /// </summary>
    public static void LogWarningMessage(string strSource, string strMessage)
    {
      LogToConsole("WARNING  " + strMessage);
      WriteToEventLog(strSource, strMessage, System.Diagnostics.EventLogEntryType.Warning);
    }
    public static void LogWarningMessage(string strMessage)
    {
      LogWarningMessage(m_cstrEventLogSource, strMessage);
    }

		public static void LogInformationMessage(string strSource, string strMessage)
		{
			if (!string.IsNullOrWhiteSpace(strMessage))
			{
				LogToConsole("INFO  " + strMessage);
				WriteToEventLog(strSource, strMessage, System.Diagnostics.EventLogEntryType.Information);
			}
		}

		public static void LogInformationMessage(string strMessage)
		{
			LogInformationMessage(m_cstrEventLogSource, strMessage);
		}

		/// <summary>
		/// Techy messages are written as Information entries and differ only by their console tag.
		/// </summary>
		public static void LogTechyMessage(string strSource, string strMessage)
		{
			LogToConsole("TECHY  " + strMessage);
			WriteToEventLog(strSource, strMessage, System.Diagnostics.EventLogEntryType.Information);
		}
		public static void LogTechyMessage(string strMessage)
		{
			LogTechyMessage(m_cstrEventLogSource, strMessage);
		}

		public static void LogToConsole(string strMsg)
		{
			string safeMessage = SanitizeLogTextForConsole(strMsg);
			if (string.IsNullOrWhiteSpace(safeMessage))
				return;

			foreach (string section in SplitConsoleSections(safeMessage))
			{
				Console.WriteLine(
					DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + section
				);
			}
		}

    public static void WriteToEventLog(string strMessage, System.Diagnostics.EventLogEntryType eType)
    {
      WriteToEventLog(m_cstrEventLogSource, strMessage, eType);
    }

    /// <summary>
    /// Creates the source under the Application log when it does not exist yet. Any failure,
    /// including lacking rights to create the source, is ignored.
    /// </summary>
    public static void WriteToEventLog(string strSource, string strMessage, System.Diagnostics.EventLogEntryType eType)
    {
      string safeMessage = SanitizeLogTextForEventLog(strMessage);
      if (string.IsNullOrWhiteSpace(safeMessage))
        return;

      try
      {
        if (string.IsNullOrEmpty(strSource))
        {
          strSource = m_cstrEventLogSource;
        }

        if (!EventLog.SourceExists(strSource))
        {
          EventLog.CreateEventSource(strSource, "Application");
        }

        EventLog.WriteEntry(strSource, safeMessage, eType);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Drops "\r", keeps "\n", and turns other control characters and the Unicode line or paragraph
    /// separators into spaces. Runs of spaces collapse to one. For example, "a\t\t b\r\nc" becomes
    /// "a b\nc". Null and empty input are returned unchanged.
    /// </summary>
    private static string SanitizeLogTextForConsole(string message)
    {
      if (string.IsNullOrEmpty(message))
        return message;

      StringBuilder sb = new StringBuilder(message.Length);

      bool lastWasSpace = false;

      foreach (char c in message)
      {
        if (c == '\r')
          continue;

        if (c == '\n')
        {
          sb.Append('\n');
          lastWasSpace = false;
          continue;
        }

        char safe =
            (char.IsControl(c) && c != '\n') ||
            c == '\u2028' ||
            c == '\u2029'
            ? ' '
            : c;

        if (safe == ' ')
        {
          if (!lastWasSpace)
            sb.Append(' ');

          lastWasSpace = true;
        }
        else
        {
          sb.Append(safe);
          lastWasSpace = false;
        }
      }

      return sb.ToString().Trim();
    }

    /// <summary>
    /// Turns every kind of line break into a space before the console sanitizing, so the entry is a
    /// single line.
    /// </summary>
    private static string SanitizeLogTextForEventLog(string message)
    {
      if (string.IsNullOrEmpty(message))
        return message;

      // Handles the important cases:
      // ... \r ... for techy multi-line data
      // ... \n ...
      // ... \r\n ...
      return SanitizeLogTextForConsole(message.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ')).Replace('\n', ' ').Trim();
    }

    /// <summary>
    /// Splits the text on line breaks. In each line a regex finds sections that start at a
    /// capitalized label ending in ":" and run to the next such label. For example, "INFO Sending
    /// Email. Subject:Backup Body:Done" yields "INFO Sending Email.", "Subject:Backup" and
    /// "Body:Done".
    /// </summary>
    private static IEnumerable<string> SplitConsoleSections(string safeMessage)
    {
      if (string.IsNullOrWhiteSpace(safeMessage))
        yield break;

      string[] lines = safeMessage.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

      foreach (string line in lines)
      {
        string trimmed = line.Trim();
        if (string.IsNullOrWhiteSpace(trimmed))
          continue;

        MatchCollection matches = Regex.Matches(trimmed,
            @"([A-Z][A-Za-z0-9/#\-\(\)]*(?:\s+[A-Za-z0-9/#\-\(\)]*)*:\s*.*?)(?=\s+[A-Z][A-Za-z0-9/#\-\(\)]*(?:\s+[A-Za-z0-9/#\-\(\)]*)*:\s*|$)");


        // When a line is split, text before the first label, such as the severity tag, and each
        // section are written. A line with one label or none is written whole.
        if (matches.Count > 1)
        {
          string lead = trimmed.Substring(0, matches[0].Index).Trim();
          if (lead.Length > 0)
            yield return lead;

          foreach (Match match in matches)
          {
            string section = match.Groups[1].Value.Trim();
            if (!string.IsNullOrWhiteSpace(section))
              yield return section;
          }
        }
        else
        {
          yield return trimmed;
        }
      }
    }
	}

}
