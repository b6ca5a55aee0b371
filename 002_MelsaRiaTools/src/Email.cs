/*
 * Sends HTML notification e-mails over SMTP using static settings shared by every caller. The
 * public helpers pack a subject, messages and an optional DataTable into a NotifyInfo and pass it
 * to Notify. Notify validates the sender and host, then looks up the MessageType in a fixed map
 * that gives the subject suffix, the lead text and which of three recipient lists receive the
 * mail. It renders the body with GenerateMessage and starts one asynchronous send per list. The
 * last subject and send time are kept statically to drop repeats, and the shared PrivateLog logger
 * carries results back from the SMTP completion callback.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Net;
using System.Net.Mail;
using System.Text;

using MelsaRia.Tools.Extensions;


using MelsaRia.Interfaces;


namespace MelsaRia.Tools
{
  public sealed class Email
  {
    /// <summary>
    /// These hold the subject and time of the last notification dispatched. Notify skips a message
    /// whose subject matches while that send is under 30 minutes stale.
    /// </summary>
    static string m_lastSubject;
    static DateTime? m_lastEmailSent;

    private class NotifyInfo
    {
      public string Subject { get; set; }
      public string Message { get; set; }
      public string Message2 { get; set; }
      public DataTable Table { get; set; } = null;
    }
    /// <summary>
    /// Passed to SmtpClient.SendAsync as the user state and read back in smtp_SendCompleted to name
    /// the send in log entries.
    /// </summary>
    private class EmailID
    {
      public string Subject { get; set; }
      public string Description { get; set; }
    }

    /// <summary>
    /// Both arrays are indexed by the MessageType value, so their order must follow the enum.
    /// General has an empty subject, so General mails get no parenthesized suffix.
    /// </summary>
    static string[] m_message = new string[] { "Success", "Error", "General", "Healthy", "Unhealthy", "Techy" };
    static string[] m_subject = new string[] { "Success", "Error", "", "Healthy", "Unhealthy", "Techy" };

    /// <summary>
    /// Bit flags, combined with |, that tell Column which sides of a table cell to draw.
    /// </summary>
    [Flags]
    private enum Border
    {
      Top = 0b_0001, Right = 0b_0010, Left = 0b_0100, Bottom = 0b_1000
    }

    public enum MessageType { Success, Error, General, Healthy, UnHealthy, Techy };

    private class NotificationMap
    {
      public MessageType Type { get; set; }
      public bool IsNotifyOn { get; set; }
      public bool IsError { get; set; }
      public bool Admin { get; set; }
      public string Subject { get; set; }
      public string Message { get; set; }

      public NotificationMap(MessageType type, bool isNotifyOn, bool admin, bool isError, string subject, string message)
      {
        Type = type;
        IsNotifyOn = isNotifyOn;
        Admin = admin;
        IsError = isError;
        Subject = subject;
        Message = message;
      }
    }
    /// <summary>
    /// Must be declared after m_message and m_subject, because static initializers run in textual
    /// order and these entries index both arrays. The constructor order is notify, admin, error.
    /// Success, General, Healthy and UnHealthy go to NotifyTo and AdminTo; Error goes to AdminTo
    /// and ErrorTo; Techy goes to AdminTo alone.
    /// </summary>
    static NotificationMap[] m_notificationMap = new NotificationMap[]
    {
      new NotificationMap(MessageType.Success, true, true, false, m_subject[(int)MessageType.Success], m_message[(int)MessageType.Success]),
      new NotificationMap(MessageType.Error, false, true, true, m_subject[(int)MessageType.Error], m_message[(int)MessageType.Error]),
      new NotificationMap(MessageType.General, true, true, false, m_subject[(int)MessageType.General], m_message[(int)MessageType.General]),
      new NotificationMap(MessageType.Healthy, true, true, false, m_subject[(int)MessageType.Healthy], m_message[(int)MessageType.Healthy]),
      new NotificationMap(MessageType.UnHealthy, true, true, false, m_subject[(int)MessageType.UnHealthy], m_message[(int)MessageType.UnHealthy]),
      new NotificationMap(MessageType.Techy, false, true, false, m_subject[(int)MessageType.Techy], m_message[(int)MessageType.Techy])
    };


    /// <summary>
    /// Used as the background of header cells and as the color of every cell border.
    /// </summary>
    const string hdrColor = "#4F81BD";
    const string LineFeed = "<br></br>";

    private const string m_head =
      "<head>\n" +
      "<meta http-equiv=Content-Type content=\"text/html; charset=windows-1252\">\n" +
      "<meta name=Generator content=\"Microsoft Word 14 (filtered)\">\n" +
      "<style>\n" +
      "<!--\n" +
      "/* Font Definitions */\n" +
      "@font-face\n" +
      "{font-family:\"Cambria Math\";\n" +
      "panose-1:2 4 5 3 5 4 6 3 2 4;}\n" +
      "@font-face\n" +
      "{font-family:Calibri;\n" +
      "panose-1:2 15 5 2 2 2 4 3 2 4;}\n" +
      "@font-face\n" +
      "{font-family:Tahoma;\n" +
      "panose-1:2 11 6 4 3 5 4 4 2 4;}\n" +
      "/* Style Definitions */\n" +
      "p.MsoNormal, li.MsoNormal, div.MsoNormal\n" +
      "{margin-top:0in;\n" +
      "margin-right:0in;\n" +
      "margin-bottom:10.0pt;\n" +
      "margin-left:0in;\n" +
      "line-height:115%;\n" +
      "font-size:11.0pt;\n" +
      "font-family:\"Calibri\",\"sans-serif\";}\n" +
      "p.MsoAcetate, li.MsoAcetate, div.MsoAcetate\n" +
      "{mso-style-link:\"Balloon Text Char\";\n" +
      "margin:0in;\n" +
      "margin-bottom:.0001pt;\n" +
      "font-size:8.0pt;\n" +
      "font-family:\"Tahoma\",\"sans-serif\";}\n" +
      "span.BalloonTextChar\n" +
      "{mso-style-name:\"Balloon Text Char\";\n" +
      "mso-style-link:\"Balloon Text\";\n" +
      "font-family:\"Tahoma\",\"sans-serif\";}\n" +
      "span.apple-style-span\n" +
      "{mso-style-name:apple-style-span;}\n" +
      ".MsoChpDefault\n" +
      "{font-size:10.0pt;\n" +
      "font-family:\"Calibri\",\"sans-serif\";}\n" +
      "@page WordSection1\n" +
      "{size:8.5in 11.0in;\n" +
      "margin:1.0in 1.0in 1.0in 1.0in;}\n" +
      "div.WordSection1\n" +
      "{page:WordSection1;}\n" +
      "-->\n" +
      "</style>\n" +
      "</head>\n";

    private const string m_begHTML = "<html>\n";
    private const string m_begBody = "<body lang=EN-US>\n";
    private const string m_begDiv = "<div class=WordSection1>\n";
    /// <summary>
    /// Wraps Message or Message2 in a paragraph. The text is inserted as it is, so any HTML in it
    /// is rendered.
    /// </summary>
    private const string m_fmtMessage = "<p class=MsoNormal><span style='font-size:10.0pt;line-height:115%'>{0}</span></p>\n";
    /// <summary>
    /// Format of the plain-text copy of the lead message; it ends in a space.
    /// </summary>
    private const string m_fmtLogOnly = "{0} ";
    private const string m_lineFeed = "<p class=MsoNormal style='font-size:10.0pt;margin-bottom:0in;margin-bottom:.0001pt;line-height:normal'>&nbsp;</p>\n";
    private const string m_begTable = "<table class=MsoTableGrid border=0 cellspacing=0 cellpadding=0 style='border-collapse:collapse;border:none'>\n";
    private const string m_begRow = "<tr>\n";
    private const string m_endRow = "</tr>\n";
    private const string m_endTable = "</table>\n";
    private const string m_endDiv = "</div>\n";
    private const string m_endBody = "</body>\n";
    private const string m_endHTML = "</html>\n";

    /// <summary>
    /// Static SMTP settings read on every send. NotifyTo, ErrorTo and AdminTo are comma-separated
    /// address lists, and Notify refuses to send unless From and Host are set.
    /// </summary>
    public static string Host { get; set; }
    public static string Username { get; set; }
    public static string Password { get; set; }
    public static int Port { get; set; }
    public static bool UseSSL { get; set; }
    public static string From { get; set; }
    public static string NotifyTo { get; set; }
    public static string ErrorTo { get; set; }
    public static string AdminTo { get; set; }


    /// <summary>
    /// Logs the request and hands off to Notify. Any exception is logged here and never reaches the
    /// caller.
    /// </summary>
    public static void Send(ILogger log, MessageType msgType, string subject, string message, string message2 = null, DataTable table = null)
    {
      try
      {
        log.LogInformationMessage($"Sending Email. Subject:{subject} Body:{message}");

        NotifyInfo info = new NotifyInfo();
        info.Message = message;
        info.Message2 = message2;
        info.Subject = subject;
        info.Table = table;

        Notify(log, msgType, info);
      }
      catch (Exception ex)
      {
        log.LogErrorMessage(ex);
      }
    }

    public static void Success(ILogger log, string subject, string message, string message2 = null)
    {
      Send(log, MessageType.Success, subject, message, message2);
    }
    public static void Error(ILogger log, string subject, string message, string message2 = null)
    {
      Send(log, MessageType.Error, subject, message, message2);
    }

    /// <summary>
    /// Logs the exception first, then mails its message under the subject "Exception". Notify's
    /// Error swap applies only when that text contains "error" and msg2 is set.
    /// </summary>
    public static void Error(ILogger log, Exception ex, string msg2 = null)
    {
      log.LogErrorMessage(ex, msg2);
      Send(log, MessageType.Error, "Exception", ex.DeepMessage(), msg2);
    }

    /// <summary>
    /// Uses the Techy map entry, which reaches AdminTo only.
    /// </summary>
    public static void ErrorAdminOnly(ILogger log, string subject, string message, string message2 = null)
    {
      Send(log, MessageType.Techy, subject, message, message2);
    }

    /// <summary>
    /// Each send sets this to the caller's logger, and smtp_SendCompleted reports through whichever
    /// logger was set last.
    /// </summary>
    private static ILogger PrivateLog { get; set; }

    /// <summary>
    /// Builds one table cell. Each flag in borderFlags adds a solid 1pt side in hdrColor, a blank
    /// backColor adds no background, and isHeader turns the text white. For example, Border.Top |
    /// Border.Left adds only border-top and border-left. backColor must not be null, because it is
    /// trimmed.
    /// </summary>
    private static string Column(string text, Border borderFlags, string backColor, bool isHeader)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("  <td valign=top style='border:none;");

      if ((borderFlags & Border.Top) != 0)
        sb.Append("border-top:solid " + hdrColor + " 1.0pt;");
      if ((borderFlags & Border.Right) != 0)
        sb.Append("border-right:solid " + hdrColor + " 1.0pt;");
      if ((borderFlags & Border.Bottom) != 0)
        sb.Append("border-bottom:solid " + hdrColor + " 1.0pt;");
      if ((borderFlags & Border.Left) != 0)
        sb.Append("border-left:solid " + hdrColor + " 1.0pt;");
      if (backColor.Trim().Length > 0)
        sb.Append("background:" + backColor + ";");

      sb.Append("padding:0in 5.4pt 0in 5.4pt'>\n");

      sb.Append("  <p class=MsoNormal style='margin:0in;margin-bottom:.0001pt;line-height:normal'><span\n");
      sb.Append("  style='font-size:10.0pt;");

      if (isHeader)
        sb.Append("color:white");

      sb.Append("'>" + text + "</span></p>\n");
      sb.Append("  </td>\n");
      return (sb.ToString());
    }

    /// <summary>
    /// Returns the HTML body and puts only the plain lead message in simpleBody. On failure the
    /// body is null, so nothing is sent.
    /// </summary>
    private static string GenerateMessage(ILogger log, string message, NotifyInfo info, out string simpleBody)
    {

      StringBuilder sb = new StringBuilder();
      StringBuilder sbSimple = new StringBuilder();

      simpleBody = "";

      try
      {
        // Header
        sb.Append(m_begHTML);
        sb.Append(m_head);
        sb.Append(m_begBody);
        sb.Append(m_begDiv);

        // The lead text goes into both the HTML body and the plain copy returned in simpleBody.
        if (!string.IsNullOrEmpty(message))
        {
          sbSimple.AppendFormat(m_fmtLogOnly, message);
          sb.Append(message);
          sb.Append(m_lineFeed);
        }

        // Output message and table data
        sb.Append(m_begDiv);
        // A second WordSection1 div is opened here, and both divs are closed together after the
        // table.
        sb.Append(m_begTable);

        // info.Message must not be null; unlike Message2 it is not null-checked, and a null ends
        // in the catch with no body.
        if (info.Message.Trim().Length > 0)
        {
          sb.AppendFormat(m_fmtMessage, info.Message);
        }
        if (info.Message2?.Trim().Length > 0)
        {
          sb.AppendFormat(m_fmtMessage, info.Message2);
        }

        if (info.Table != null)
        {
          sb.Append(m_begRow);

          // Header of Borders
          for (int i = 0; i < info.Table.Columns.Count; i++)
          {
            // In the header row the first cell draws the left edge, the last draws the right edge
            // and middle cells draw only the top. A one-column table therefore gets top and left
            // borders but no right border.
            DataColumn column = info.Table.Columns[i];

            if (i == 0)
              sb.Append(Column(column.ToString(), Border.Top | Border.Left, hdrColor, true));
            else if (i >= (info.Table.Columns.Count - 1))
              sb.Append(Column(column.ToString(), Border.Top | Border.Right, hdrColor, true));
            else
              sb.Append(Column(column.ToString(), Border.Top, hdrColor, true));
          }

          sb.Append(m_endRow);

          foreach (DataRow row in info.Table.Rows)
          {
            sb.Append(m_begRow);

            for (int i = 0; i < info.Table.Columns.Count; i++)
            {
              // Data cells get top and bottom borders plus the same side edges as their header
              // cell, which boxes every row.
              string data = row[i].ToString();

              if (i == 0)
                sb.Append(Column(data, Border.Top | Border.Left | Border.Bottom, "", false));
              else if (i >= (info.Table.Columns.Count - 1))
                sb.Append(Column(data, Border.Top | Border.Right | Border.Bottom, "", false));
              else
                sb.Append(Column(data, Border.Top | Border.Bottom, "", false));
            }

            sb.Append(m_endRow);
          }
        }

        sb.Append(m_endTable);
        sb.Append(m_lineFeed);
        sb.Append(m_endDiv);
        sb.Append(m_endDiv);

        // Closing Lines
        sb.Append(m_endBody);
        sb.Append(m_endHTML);
      }
      catch (Exception ex)
      {
        // On failure the partial HTML is dropped and the plain lead text is kept as the logger's
        // techy info. The null return tells Notify to send nothing.
        sb.Clear();

        log.TechyInfo = sbSimple.ToString();
        log.LogErrorMessage(ex);
        simpleBody = sbSimple.ToString();
        return null;
      }

      simpleBody = sbSimple.ToString();
      return (sb.ToString());
    }

    // store the user state when sendmail is called asynchronously
    //
    private static void SendMessageAsync(ILogger log, MailMessage m, EmailID eid)
    {
      try
      {
        log.Subject = eid.Subject;
        log.LogInformationMessage("Sending " + eid.Description);

        SmtpClient smtp = new SmtpClient(Host, Port);
        smtp.SendCompleted += smtp_SendCompleted;

        PrivateLog = log;

        smtp.EnableSsl = UseSSL;
        if (Username != null && Username.Trim().Length > 0)
        {
          smtp.Credentials = new NetworkCredential(Username, Password);
        }

        smtp.SendAsync(m, eid);
      }
      catch (Exception ex)
      {
        log.LogErrorMessage(ex, "Error sending smtp message for " + eid.Description);
      }
    }

    /// <summary>
    /// Returns silently for a null or empty list. Each address is parsed on its own, so an invalid
    /// entry is logged and skipped while the rest are still sent. If no address is accepted, only
    /// an information line is logged.
    /// </summary>
    private static void SendMessageAsync(ILogger log, MailAddress from, string[] to, string subject, string body)
    {
      try
      {
        if (to == null || to.Length == 0)
        {
          return;
        }

        // Shortens the subject and removes "(" to form the logger subject, which is then copied
        // into the EmailID.
        log.Subject = "Email-" + subject.Left(30).Replace("(", "");

        MailMessage mailMessage = new MailMessage();
        StringBuilder emailAddresses = new StringBuilder();

        foreach (string email in to)
        {
          try
          {
            mailMessage.To.Add(new MailAddress(email));

            // If we made it herre, the email address is valid
            if (emailAddresses.Length == 0)
            {
              emailAddresses.Append(email);
            }
            else
            {
              emailAddresses.Append(string.Format(", {0}", email));
            }

          }
          catch (Exception ex)
          {
            log.LogErrorMessage(string.Format("Invalid e-mail address ({0}) defined in the configuration. {1}", email, ex.Message));
          }
        }

        // The body is stored as techy info only if nothing, for example from GenerateMessage, has
        // set it already.
        if (string.IsNullOrEmpty(log.TechyInfo))
          log.TechyInfo = body;

        if (mailMessage.To.Count > 0)
        {
          mailMessage.From = from;
          mailMessage.Subject = subject;
          mailMessage.Body = body;
          mailMessage.IsBodyHtml = true;

          EmailID eid = new EmailID();

          eid.Subject = log.Subject;
          // The description lists only the accepted addresses, for example "2 e-mail(s) to first,
          // second.", and it is reused in the completion log.
          eid.Description = string.Format("{1} e-mail(s) to {0}.", emailAddresses, mailMessage.To.Count);

          SendMessageAsync(log, mailMessage, eid);
        }
        else
        {
          log.LogInformationMessage("No address for e-mail. ");
        }
      }
      catch (Exception ex)
      {
        log.LogErrorMessage(ex, "Error sending message");
      }
    }
    
    /// <summary>
    /// A missing From or Host throws, and the outer catch logs it. An unparsable From is logged and
    /// ends the call.
    /// </summary>
    private static void Notify(ILogger log, MessageType type, NotifyInfo info)
    {
      log.Subject = "Notify";
      Benchmark bm = new Benchmark();

      try
      {
        if (string.IsNullOrEmpty(From))
        {
          throw new Exception("SMTP_From not configured");
        }
        if (string.IsNullOrEmpty(Host))
        {
          throw new Exception("SMTP_Host not configured");
        }

        MailAddress fromMailAddress = null;
        try
        {
          fromMailAddress = new MailAddress(From);
        }
        catch (Exception ex)
        {
          log.Benchmark = bm.Duration;
          log.LogErrorMessage(ex, string.Format("SMTP_From={0} is invalid.", From));
          return;
        }

        // Only the first map entry of the requested type is used; break ends the loop after it.
        foreach (NotificationMap nm in m_notificationMap)
        {
          if (nm.Type == type)
          {
            // Generate subject for email
            StringBuilder sbSubject = new StringBuilder(Environment.MachineName);
            // The subject is the machine name, then the caller's subject, then the map subject in
            // parentheses. For example, machine HOST1, subject Backup and type Success give "HOST1
            // Backup (Success)"; type General gives "HOST1 Backup".
            if (!string.IsNullOrEmpty(info.Subject))
              sbSubject.AppendFormat(" {0}", info.Subject);

            if (!string.IsNullOrEmpty(nm.Subject))
              sbSubject.AppendFormat(" ({0})", nm.Subject);

            string nmSubject = sbSubject.ToString();

            string notificationMessage = nm.Message;
            // Swap the error (info.Message) if this is an error email
            if (type == MessageType.Error)
            {
              // When Message contains "error" in any case and Message2 is set, Message becomes the
              // lead line and Message2 moves into the paragraph slot. A null Message throws here
              // and lands in the outer catch.
              if ((info.Message.ToLower().Contains("error")) &&  (info.Message2 != null))
              {
                notificationMessage = info.Message;
                info.Message = info.Message2;
                info.Message2 = null;
              }
            }

            // Generate text for email
            string notifyMessage = GenerateMessage(log, notificationMessage, info, out string simpleBody);
            // A null body means rendering failed, which GenerateMessage has already logged.
            if (notifyMessage == null)
            {
              return;
            }

            // Dont resend the same message within 30 minutes
            if (nmSubject == m_lastSubject && m_lastEmailSent.StaleMinutes() < 30)
            {
              // The repeat check runs after the body is built and compares subjects only. A
              // different body under the same subject within 30 minutes is dropped as well.
              return;
            }

            // Each flagged list gets its own message, so an address that appears in two lists
            // receives two copies.
            if (nm.IsNotifyOn && NotifyTo?.Trim().Length > 0)
            {
              string[] emailAddresses = NotifyTo.Split(new char[] { ',' });
              SendMessageAsync(log, fromMailAddress, emailAddresses, nmSubject, notifyMessage);
            }
            if (nm.Admin && AdminTo?.Trim().Length > 0)
            {
              string[] emailAddresses = AdminTo.Split(new char[] { ',' });
              SendMessageAsync(log, fromMailAddress, emailAddresses, nmSubject, notifyMessage);
            }
            if (nm.IsError && ErrorTo?.Trim().Length > 0)
            {
              string[] emailAddresses = ErrorTo.Split(new char[] { ',' });
              SendMessageAsync(log, fromMailAddress, emailAddresses, nmSubject, notifyMessage);
            }

            // Recorded once the sends are started, not when delivery completes.
            m_lastSubject = nmSubject;
            m_lastEmailSent = DateTime.Now;
            break;
          }
        }
      }
      catch (Exception ex)
      {
        log.Benchmark = bm.Duration;
        log.LogErrorMessage(ex, "Error sending email. " + info.Message);
      }
    }

    /// <summary>
    /// Runs when an asynchronous send ends. The EmailID from SendMessageAsync names the message. A
    /// delivery error is logged as a failure, with its full message stored as techy info.
    /// </summary>
    private static void smtp_SendCompleted(object sender, AsyncCompletedEventArgs e)
    {

      PrivateLog.Subject = "E-mail Complete";

      try
      {

        EmailID eid = (EmailID)e.UserState;

        PrivateLog.Subject = eid.Subject;

        if (e.Error != null)
        {
          PrivateLog.TechyInfo = e.Error.DeepMessage();
          PrivateLog.LogErrorMessage(e.Error, "Failed to send " + eid.Description);
        }
        else
        {
          PrivateLog.LogInformationMessage("Successfully sent " + eid.Description);
        }
      }
      catch (Exception ex)
      {
        PrivateLog.LogErrorMessage(ex);
      }
    }
  }


}
