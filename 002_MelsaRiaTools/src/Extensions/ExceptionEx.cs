/*
 * Reads and annotates exceptions: it flattens up to three nested inner messages into one line,
 * sorts database failures by substrings of the outer message, and gathers a user-facing note in
 * the exception's Data under a fixed key. The classifiers look only at ex.Message, never at inner
 * exceptions.
 */
using System.Text;

namespace MelsaRia.Tools.Extensions; 

public static class ExceptionEx
{
    public const string ExceptionDataUserMessageKey = "UserMessage";

    /// <summary>
    /// Adds a separating period only when there is text and it does not already end in one, so an
    /// empty outer message gets no period.
    /// </summary>
    private static void AppendPeriod(ref StringBuilder sb)
    {
        if (sb.Length > 0 && sb[sb.Length - 1] != '.') sb.Append(".");
    }

    /// <summary>
    /// Example: outer "Save failed" with inner "Timeout expired." and nothing deeper gives "Save
    /// failed. Timeout expired."; a fourth inner level or deeper is ignored.
    /// </summary>
    public static string DeepMessage(this Exception ex)
    {
        var message = new StringBuilder(ex.Message);
        if (ex.InnerException != null)
        {
            AppendPeriod(ref message);
            message.AppendFormat(" {0}", ex.InnerException.Message);
        }
        if (ex.InnerException != null && ex.InnerException.InnerException != null)
        {
            AppendPeriod(ref message);
            message.AppendFormat(" {0}", ex.InnerException.InnerException.Message);
        }
        if (ex.InnerException != null && ex.InnerException.InnerException != null && ex.InnerException.InnerException.InnerException != null)
        {
            AppendPeriod(ref message);
            message.AppendFormat(" {0}", ex.InnerException.InnerException.InnerException.Message);
        }
        return message.ToString();
    }

    /// <summary>
    /// Matching is case-sensitive here, unlike most checks in DatabaseIsBusy.
    /// </summary>
    public static bool DatabaseIsDown(this Exception ex)
    {
        return ex.Message.Contains("The server was not found or was not accessible") ||
               ex.Message.Contains("Cannot open database") ||
               ex.Message.Contains("pipe has been ended")
                   ;
    }

    /// <summary>
    /// Every check except "not accessible for queries" compares against the lower-cased message, so
    /// "Deadlock" and "TIMEOUT" both match.
    /// </summary>
    public static bool DatabaseIsBusy(this Exception ex)
    {
        return ex.Message.ToLower().Contains("deadlock") ||
               ex.Message.ToLower().Contains("timeout") ||
               ex.Message.Contains("not accessible for queries") ||
               ex.Message.ToLower().Contains("transport") ||
               ex.Message.ToLower().Contains("testbusy") ||
               ex.Message.ToLower().Contains("cannot be committed") ||
               ex.Message.ToLower().Contains("severe error occurred on the current command")
            ;
    }

    public static bool IsDuplicateKey(this Exception ex) { return ex.Message.ToLower().Contains("duplicate key"); }
    public static bool IsForeignKey(this Exception ex) { return ex.Message.ToLower().Contains("foreign key"); }

    /// <summary>
    /// Repeated calls join notes with a space: adding "A" then "B" leaves "A B" under
    /// ExceptionDataUserMessageKey.
    /// </summary>
    public static void AddUserMessage(this Exception ex, string userDataMessage)
    {
        if (ex.Data.Contains(ExceptionDataUserMessageKey))
            ex.Data[ExceptionDataUserMessageKey] = $"{ex.Data[ExceptionDataUserMessageKey]} {userDataMessage}";
        else
            ex.Data.Add(ExceptionDataUserMessageKey, userDataMessage);
    }
}
