/*
 * Builds HTML e-mail notifications and sends them over SMTP, using send settings held in static
 * properties. Each public Notify, NotifySuccess, NotifyChangedStatus, NotifyError*, NotifyErrors
 * and NotifyAdminOnly call fills a NotifyInfo and passes it, with a MessageType, to the private
 * Notify. That method finds the type's row in m_notificationMap, builds the subject, gets the HTML
 * body and a plain log text from GenerateMessage, and hands each recipient list to SendMessage.
 * Every error call except NotifyErrors first goes through ContinueError, which uses shared static
 * fields to drop a repeat of the last error message. Log must be set and Enabled must be true
 * before anything is sent. Most failures are logged through Log rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;
using System.Text;
using MelsaRia.Interfaces;
using MelsaRia.Tools.Extensions;

namespace MelsaRia.Tools
{
    public static class Notifier
    {
        /// <summary>
        /// One row of the details table. GenerateMessage checks only Sequence to choose the layout.
        /// With a value, it writes four rows from Sequence, DepositAccount, CheckNumber and Amount,
        /// and ignores Name and Value. Without one, it writes a single "Name: Value" row.
        /// </summary>
        public class Detail
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public bool IgnoreIfNull { get; set; }
            public long? Sequence { get; set; }
            public string DepositAccount { get; set; }
            public string Account { get; set; }
            public string CheckNumber { get; set; }
            /// <summary>
            /// Rendered with the :C currency format under the current culture. A null Amount gives
            /// an empty value cell.
            /// </summary>
            public decimal? Amount { get; set; }
        }

        /// <summary>
        /// The default dedupe window, in minutes, that every error overload passes on to
        /// ContinueError.
        /// </summary>
        private const int DefaultStaleMinutes = 0;

        /// <summary>
        /// Each value is a separate bit, so the flags can be combined. Column tests each bit on its
        /// own: Top | Bottom (1 + 8 = 9) draws only the top and bottom borders.
        /// </summary>
        [Flags]
        private enum Border
        {
            Top = 1,
            Right = 2,
            Left = 4,
            Bottom = 8,
        }

        /// <summary>
        /// Selects the row of m_notificationMap that Notify uses for routing, subject suffix and
        /// default heading.
        /// </summary>
        private enum MessageType
        {
            Error = 0,
            Success = 1,
            Standard = 2,
            Errors = 3,
            ChangedStatus = 4
        }

        /// <summary>
        /// Passed as the UserState of SendAsync and read back in smtp_SendAsyncCompleted, so the
        /// completion log line carries the same subject and recipient description.
        /// </summary>
        private class EmailID
        {
            public string Subject { get; set; }
            public string Description { get; set; }
        }

        /// <summary>
        /// IsNotifyOn sends the mail to NotifyTo. Error sends it to AdminTo or ErrorTo. Subject is
        /// appended to the subject line, and Message is the default heading of the body.
        /// </summary>
        private class NotificationMap
        {
            public MessageType Type { get; set; }
            public bool IsNotifyOn { get; set; }
            public bool Error { get; set; }
            public string Subject { get; set; }
            public string Message { get; set; }

            public NotificationMap(MessageType type, bool isNotifyOn, bool error, string subject, string message)
            {
                Type = type;
                IsNotifyOn = isNotifyOn;
                Error = error;
                Subject = subject;
                Message = message;
            }
        }

        /// <summary>
        /// When Enabled is true, this must be set before Notify runs, or Notify throws "Logger is
        /// not set". GenerateMessage and both SendMessage overloads also write to it without a null
        /// check.
        /// </summary>
        public static ILogger Log { get; set; }

        /// <summary>
        /// The colour of every border that Column draws.
        /// </summary>
        private const string hdrColor = "#4F81BD";

        /// <summary>
        /// Read on every send. An empty Host makes Notify log "SMTP_Host not configured" and send
        /// nothing.
        /// </summary>
        public static string Host { get; set; }
        /// <summary>
        /// Credentials are attached only when Username is non-blank. Password is then used as
        /// given.
        /// </summary>
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static int Port { get; set; }
        public static bool UseSSL { get; set; }
        public static string From { get; set; }
        /// <summary>
        /// NotifyTo, ErrorTo and AdminTo are comma-separated address lists. They are split on ','
        /// and each piece is parsed on its own as a MailAddress.
        /// </summary>
        public static string NotifyTo { get; set; }
        public static string ErrorTo { get; set; }
        public static string AdminTo { get; set; }
        /// <summary>
        /// When true, mail goes through SendAsync and the outcome is logged by
        /// smtp_SendAsyncCompleted. When false, Send blocks until the server answers.
        /// </summary>
        public static bool EnableAsync { get; set; }

        /// <summary>
        /// Message text is placed into the HTML body as given, so callers can embed this string to
        /// break lines.
        /// </summary>
        public static string LineFeed => "<br></br>";

        /// <summary>
        /// Starts every subject line, as in "MelsaRia : ".
        /// </summary>
        public static string SystemShortName { get; set; } = "MelsaRia";

        /// <summary>
        /// While false, Notify returns at once. The error calls still run ContinueError first, so
        /// the dedupe state is updated even though nothing is sent.
        /// </summary>
        public static bool Enabled { get; set; } = false;

        /// <summary>
        /// Both ContinueError overloads share these two fields. An exception and a plain string
        /// with equal text therefore dedupe each other.
        /// </summary>
        private static string _LastErrorMsg = null;
        private static DateTime? _LastErrorDateTime = null;

        /// <summary>
        /// Each of the five MessageType values appears once, and Notify stops at the first match.
        /// Error and Errors go only to the admin or error lists; the other three rows go only to
        /// NotifyTo. The non-error rows have an empty Subject, so nothing follows info.Subject in
        /// their subject line.
        /// </summary>
        private static readonly NotificationMap[] m_notificationMap = new NotificationMap[]
        {
            new NotificationMap(MessageType.Error, false, true, "Error", "Error"),
            new NotificationMap(MessageType.Success, true, false, "", "Success"),
            new NotificationMap(MessageType.Standard, true, false, "", "Notification"),
            new NotificationMap(MessageType.ChangedStatus, true, false, "", "Changed Status"),
            new NotificationMap(MessageType.Errors, false, true, "Errors", "Errors")
        };

    #region Message bodies
        /// <summary>
        /// The style block that defines the MsoNormal paragraph class and the WordSection1 div
        /// class used by the fragments below.
        /// </summary>
        private const string m_head = @"<head>
<meta http-equiv=Content-Type content=""text/html; charset=windows-1252"">
<meta name=Generator content=""Microsoft Word 14 (filtered)"">
<style>
<!--
/* Font Definitions */
@font-face
{font-family:""Cambria Math"";
panose-1:2 4 5 3 5 4 6 3 2 4;}
@font-face
{font-family:Calibri;
panose-1:2 15 5 2 2 2 4 3 2 4;}
@font-face
{font-family:Tahoma;
panose-1:2 11 6 4 3 5 4 4 2 4;}
/* Style Definitions */
p.MsoNormal, li.MsoNormal, div.MsoNormal
{margin-top:0in;
margin-right:0in;
margin-bottom:10.0pt;
margin-left:0in;
line-height:115%;
font-size:11.0pt;
font-family:""Calibri"",""sans-serif"";}
p.MsoAcetate, li.MsoAcetate, div.MsoAcetate
{mso-style-link:""Balloon Text Char"";
margin:0in;
margin-bottom:.0001pt;
font-size:8.0pt;
font-family:""Tahoma"",""sans-serif"";}
span.BalloonTextChar
{mso-style-name:""Balloon Text Char"";
mso-style-link:""Balloon Text"";
font-family:""Tahoma"",""sans-serif"";}
span.apple-style-span
{mso-style-name:apple-style-span;}
.MsoChpDefault
{font-size:10.0pt;
font-family:""Calibri"",""sans-serif"";}
@page WordSection1
{size:8.5in 11.0in;
margin:1.0in 1.0in 1.0in 1.0in;}
div.WordSection1
{page:WordSection1;}
-->
</style>
</head>
";
        private const string m_begHTML = @"<html>
";
        private const string m_begBody = @"<body lang=EN-US>
";
        private const string m_begDiv = @"<div class=WordSection1>
";
        /// <summary>
        /// Wraps info.Message and info.Message2 as 10pt paragraphs.
        /// </summary>
        private const string m_fmtMessage = "<p class=MsoNormal><span style='font-size:10.0pt;line-height:115%'>{0}</span></p>\n";
        /// <summary>
        /// The plain log form of the heading: the text plus one space. Its length drives the
        /// short-text check in GenerateMessage.
        /// </summary>
        private const string m_fmtLogOnly = "{0} ";
        /// <summary>
        /// An empty paragraph placed after the heading as spacing.
        /// </summary>
        private const string m_lineFeed = "<p class=MsoNormal style='font-size:10.0pt;margin-bottom:0in;margin-bottom:.0001pt;line-height:normal'>&nbsp;</p>\n";
        private const string m_begTable = @"<table class=MsoTableGrid border=0 cellspacing=0 cellpadding=0 style='border-collapse:collapse;border:none'>
";
        private const string m_begRow = @"<tr>
";
        private const string m_endRow = @"</tr>
";
        private const string m_endTable = @"</table>
";
        private const string m_endDiv = @"</div>
";
        private const string m_endBody = @"</body>
";
        private const string m_endHTML = @"</html>
";

    #endregion

        /// <summary>
        /// Builds a table row with the attribute in a cell spanning two columns and the value in
        /// the next cell. Both texts go into the HTML as given. GenerateMessage uses it for every
        /// detail row.
        /// </summary>
        private static string Row1(string attribute, string value)
        {
            return " <tr>\n" +
                   "  <td colspan=2 valign=top halign=right style='padding:0in 5.4pt 0in 5.4pt'>\n" +
                   "  <p class=MsoNormal style='margin-bottom:0in;margin-bottom:.0001pt;line-height:\n" +
                   "  normal'><span style='font-size:10.0pt'>" + attribute + "</span></p>\n" +
                   "  </td>\n" +
                   "  <td valign=top style='padding:0in 5.4pt 0in 5.4pt'>\n" +
                   "  <p class=MsoNormal style='margin-bottom:0in;margin-bottom:.0001pt;line-height:\n" +
                   "  normal'><span style='font-size:10.0pt'>" + value + "</span></p>\n" +
                   "  </td>\n" +
                   " </tr>\n";
        }

        /// <summary>
        /// Builds a table row with an empty first cell, then the attribute, then the value.
        /// </summary>
        private static string Row2(string attribute, string value)
        {
            return " <tr>\n" +
                   "  <td valign=top style='padding:0in 5.4pt 0in 5.4pt'>\n" +
                   "  <p class=MsoNormal style='margin-bottom:0in;margin-bottom:.0001pt;line-height:\n" +
                   "  normal'><span style='font-size:10.0pt'>&nbsp;</span></p>\n" +
                   "  </td>\n" +
                   "  <td valign=top style='padding:0in 5.4pt 0in 5.4pt'>\n" +
                   "  <p class=MsoNormal style='margin-bottom:0in;margin-bottom:.0001pt;line-height:\n" +
                   "  normal'><span style='font-size:10.0pt'>" + attribute + "</span></p>\n" +
                   "  </td>\n" +
                   "  <td valign=top style='padding:0in 5.4pt 0in 5.4pt'>\n" +
                   "  <p class=MsoNormal style='margin-bottom:0in;margin-bottom:.0001pt;line-height:\n" +
                   "  normal'><span style='font-size:10.0pt'>" + value + "</span></p>\n" +
                   "  </td>\n" +
                   " </tr>\n";
        }

        /// <summary>
        /// Builds one td. Each set Border flag adds a solid 1pt side in hdrColor. A blank backColor
        /// adds no background, but backColor must not be null because Trim is called on it.
        /// isHeader makes the text white.
        /// </summary>
        private static string Column(string text, Border borderFlags, string backColor, bool isHeader)
        {
            StringBuilder column = new StringBuilder();

            column.Append("  <td valign=top style='border:none;");
            if ((borderFlags & Border.Top) != 0)
                column.Append("border-top:solid " + hdrColor + " 1.0pt;");
            if ((borderFlags & Border.Right) != 0)
                column.Append("border-right:solid " + hdrColor + " 1.0pt;");
            if ((borderFlags & Border.Bottom) != 0)
                column.Append("border-bottom:solid " + hdrColor + " 1.0pt;");
            if ((borderFlags & Border.Left) != 0)
                column.Append("border-left:solid " + hdrColor + " 1.0pt;");
            if (backColor.Trim().Length > 0)
                column.Append("background:" + backColor + ";");
            column.Append("padding:0in 5.4pt 0in 5.4pt'>\n");

            column.Append("  <p class=MsoNormal style='margin:0in;margin-bottom:.0001pt;line-height:normal'><span\n");
            // use lower fonts
            column.Append("  style='font-size:10.0pt;");
            if (isHeader)
                column.Append("color:white");
            column.Append("'>" + text + "</span></p>\n");

            column.Append("  </td>\n");

            return column.ToString();
        }

        /// <summary>
        /// Returns a complete HTML document. simpleBody receives a shorter text for the log, and
        /// the same text is stored in Log.TechyInfo. On any exception the method returns null.
        /// </summary>
        private static string GenerateMessage(MessageType type, string message, NotifyInfo info, List<Detail> details, out string simpleBody)
        {
            StringBuilder msg = new StringBuilder();
            StringBuilder simpleMsg = new StringBuilder();

            simpleBody = "";
            try
            {
                msg.Append(m_begHTML);
                msg.Append(m_head);
                msg.Append(m_begBody);
                msg.Append(m_begDiv); // begDiv

                // The heading goes in unwrapped, then a spacer paragraph. The info messages below
                // are wrapped with m_fmtMessage instead.
                if (!string.IsNullOrEmpty(message))
                {
                    simpleMsg.AppendFormat(m_fmtLogOnly, message);
                    msg.Append(message);
                    msg.Append(m_lineFeed);
                }
                // info.Message must not be null. Trim would throw, the catch would return null,
                // and Notify would then send nothing.
                if (info.Message.Trim().Length > 0)
                {
                    msg.AppendFormat(m_fmtMessage, info.Message);
                }
                // A null, empty or whitespace Message2 adds no paragraph.
                if (!string.IsNullOrWhiteSpace(info.Message2))
                {
                    msg.AppendFormat(m_fmtMessage, info.Message2);
                }

                // May not be set if called from Notify
                if (simpleMsg.Length < 10)
                {
                    // "Success" gives "Success " (8 characters) and "Error" gives "Error " (6), so
                    // both get the info messages appended. "Notification " is 13 characters, so
                    // the log text for a Standard mail keeps only its heading.
                    simpleMsg.AppendFormat(" {0}. {1}", info.Message, info.Message2);
                }

                // The second opening div nests the table inside the first. The m_endDiv after the
                // table closes this inner div, and the one after the TechyInfo assignment closes
                // the outer div.
                msg.Append(m_begDiv); // begDiv
                msg.Append(m_begTable);
                if (details != null)
                {
                    foreach (Detail d in details)
                    {
                        if (d.Sequence.HasValue)
                        {
                            // For example, a Detail with Sequence 17 yields a "Sequence:" row
                            // reading 17, then the account, check and amount rows.
                            msg.Append(Row1("Sequence:", d.Sequence == null ? "NA" : d.Sequence.ToString()));
                            msg.Append(Row1("Deposit Account:", d.DepositAccount));
                            msg.Append(Row1("Check Number:", d.CheckNumber));
                            msg.Append(Row1("Amount:", $"{d.Amount:C}"));

                            // The log text gets the same Row1 HTML as the body, so detail rows
                            // appear in the log with their markup.
                            simpleMsg.Append(Row1("Sequence:", d.Sequence == null ? "NA" : d.Sequence.ToString()));
                            simpleMsg.Append(Row1("Deposit Account:", d.DepositAccount));
                            simpleMsg.Append(Row1("Check Number:", d.CheckNumber));
                            simpleMsg.Append(Row1("Amount:", $"{d.Amount:C}"));
                        }
                        else
                        {
                            msg.Append(Row1(d.Name + ":", d.Value));
                            simpleMsg.Append(Row1(d.Name + ":", d.Value));
                        }
                    }
                }

                msg.Append(m_endTable);
                msg.Append(m_endDiv); // endDiv

                // Set before the closing tags are added. The SendMessage overload that takes an
                // address list copies the body into TechyInfo only when TechyInfo is empty, so
                // this text normally stays.
                Log.TechyInfo = simpleMsg.ToString();

                msg.Append(m_endDiv); // endDiv
                msg.Append(m_endBody);
                msg.Append(m_endHTML);
            }
            catch (Exception ex)
            {
                // On any failure the HTML is dropped and null is returned, so nothing is sent. The
                // log text built so far is kept.
                msg.Clear();
                Log.TechyInfo = simpleMsg.ToString();
                Log.LogErrorMessage(ex);
                simpleBody = simpleMsg.ToString();
                return null;
            }

            // The plain text is returned through simpleBody so that SendMessage can add it to its
            // log lines.
            simpleBody = simpleMsg.ToString();

            return msg.ToString();
        }

        /// <summary>
        /// The SendCompleted handler attached in SendMessage. It logs success or failure under the
        /// subject carried in the EmailID.
        /// </summary>
        public static void smtp_SendAsyncCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Log.Subject = "E-mail Complete";
            try
            {
                // If UserState is not an EmailID, the cast throws and the catch logs it under the
                // subject "E-mail Complete" set above.
                EmailID eid = (EmailID)e.UserState;
                Log.Subject = eid.Subject;

                if (e.Error != null)
                {
                    Log.TechyInfo = e.Error.DeepMessage();
                    Log.LogErrorMessage(e.Error, "Failed to send " + eid.Description);
                }
                else
                    Log.LogInformationMessage("Successfully sent " + eid.Description);
            }
            catch (Exception ex)
            {
                Log.LogErrorMessage(ex);
            }
        }

        /// <summary>
        /// Creates a fresh SmtpClient for each message from the static settings, then sends
        /// synchronously or asynchronously depending on EnableAsync.
        /// </summary>
        private static void SendMessage(MailMessage m, EmailID eid, string simpleBody)
        {
            try
            {
                Log.Subject = eid.Subject;

                SmtpClient smtpClient = new SmtpClient(Host, Port);
                smtpClient.EnableSsl = UseSSL;
                if (Username != null && Username.Trim().Length > 0)
                {
                    smtpClient.Credentials = new NetworkCredential(Username, Password);
                }

                if (EnableAsync)
                {
                    Log.LogInformationMessage($"Sending {eid.Description}. {eid.Subject}-{simpleBody}");

                    // The handler is attached before SendAsync starts, so the completion cannot be
                    // missed. Here only "Sending" is logged; the outcome is logged later by the
                    // handler.
                    smtpClient.SendCompleted += new SendCompletedEventHandler(smtp_SendAsyncCompleted);
                    smtpClient.SendAsync(m, eid);
                }
                else
                {
                    // A failure here goes to the catch, which logs "Failed to send" with the same
                    // description.
                    smtpClient.Send(m);
                    Log.LogInformationMessage($"Sent {eid.Description}. {eid.Subject}-{simpleBody}");
                }
            }
            catch (Exception ex)
            {
                Log.LogErrorMessage(ex, $"Failed to send {eid.Description}. {eid.Subject}-{simpleBody}");
            }
        }

        /// <summary>
        /// Builds one MailMessage for all valid addresses in the list. A null or empty list returns
        /// without logging.
        /// </summary>
        private static void SendMessage(MailAddress from, string[] to, string subject,
            string body, string attachment, string simpleBody)
        {
            try
            {
                if (to == null || to.Length == 0)
                    return;

                // Log.Subject is built from subject through Left(30), with '(' removed. EmailID
                // copies it for the completion log.
                Log.Subject = "Email-" + subject.Left(30).Replace("(", "");

                MailMessage m = new MailMessage();

                StringBuilder sb = new StringBuilder();
                // Each address is parsed separately. An invalid one is logged and skipped, and the
                // rest still receive the mail.
                foreach (string email in to)
                {
                    try
                    {
                        m.To.Add(new MailAddress(email));
                        if (sb.Length == 0)
                            sb.Append(email);
                        else
                            sb.AppendFormat(", {0}", email);
                    }
                    catch (Exception ex)
                    {
                        Log.LogErrorMessage(string.Format("Invalid e-mail address ({0}) defined in the configuration. {1}. {2}-{3}",
                                                            email, ex.Message, subject, simpleBody));
                    }
                }
                if (string.IsNullOrEmpty(Log.TechyInfo))
                    Log.TechyInfo = body;

                // Sends only if at least one address was accepted. Otherwise it logs "No address
                // for e-mail."
                if (m.To.Count > 0)
                {
                    m.From = from;
                    m.Subject = subject;
                    m.Body = body;
                    m.IsBodyHtml = true;

                    // attachment is a file path. If opening it throws, the outer catch logs the
                    // error and nothing is sent.
                    if (!string.IsNullOrEmpty(attachment))
                        m.Attachments.Add(new Attachment(attachment));

                    EmailID eid = new EmailID();
                    eid.Subject = Log.Subject;
                    // With two accepted addresses this reads "2 e-mail(s) to " followed by the
                    // comma-joined list.
                    eid.Description = string.Format("{1} e-mail(s) to {0}.", sb, m.To.Count);

                    SendMessage(m, eid, simpleBody);
                }
                else
                    Log.LogErrorMessage("No address for e-mail. ");
            }
            catch (Exception ex)
            {
                Log.LogErrorMessage(ex, "Error sending message. " + subject + "-" + simpleBody);
            }
        }

        /// <summary>
        /// The shared path for every public call: it checks the settings, picks the map row, builds
        /// subject and body, and sends to each list that the row and info.AdminOnly select.
        /// </summary>
        private static void Notify(MessageType type, NotifyInfo info, List<Detail> details)
        {
            if (!Enabled)
                return;

            // This check runs outside the try, so it is the one failure here that reaches the
            // caller.
            if (Log == null)
                throw new Exception("Logger is not set");
            Log.Subject = "Notify";

            Benchmark benchmark = new Benchmark();
            try
            {
                // These checks and anything thrown below are caught by the outer catch and logged
                // with info.Message.
                if (string.IsNullOrEmpty(From))
                    throw new Exception("SMTP_From not configured");
                if (string.IsNullOrEmpty(Host))
                    throw new Exception("SMTP_Host not configured");

                MailAddress fromMailAddress;
                try
                {
                    // An invalid From is logged with its value, and nothing is sent.
                    fromMailAddress = new MailAddress(From);
                }
                catch (Exception ex)
                {
                    Log.Benchmark = benchmark.Duration;
                    Log.LogErrorMessage(ex, $"SMTP_From={From} is invalid.");
                    return;
                }

                foreach (var map in m_notificationMap)
                {
                    if (map.Type == type)
                    {
                        // For example, "MelsaRia : Import Error" when info.Subject is "Import" and
                        // the type is Error.
                        string subject = string.Format("{0} : ", SystemShortName);

                        // For a Success call with info.Subject "Import", the subject is "MelsaRia
                        // : Import " (the row adds nothing).
                        if (!string.IsNullOrEmpty(info.Subject))
                            subject += info.Subject + " ";
                        subject += map.Subject;

                        string message = map.Message;
                        // Applies to Error calls only, when the first message already contains
                        // "error" in any case. For example, NotifyError(ex, "Import", "Error
                        // reading file") makes "Error reading file" the heading and the exception
                        // text the body paragraph, instead of the heading "Error".
                        if (type == MessageType.Error && info.Message.ToLower().Contains("error") && info.Message2 != null)
                        {
                            message = info.Message;
                            info.Message = info.Message2;
                            info.Message2 = null;
                        }

                        string simpleBody;
                        string body = GenerateMessage(type, message, info, details, out simpleBody);
                        // No other row has the same type, so continue ends the loop without
                        // sending anything.
                        if (body == null)
                            continue;

                        if (map.IsNotifyOn && NotifyTo != null)
                        {
                            if (map.IsNotifyOn && NotifyTo.Trim().Length > 0)
                            {
                                string[] to = NotifyTo.Split(new char[] { ',' });
                                SendMessage(fromMailAddress, to, subject, body, info.Attachment, simpleBody);
                            }
                        }
                        // When map.Error is set, AdminTo and ErrorTo must be non-null strings; a
                        // null makes Trim throw into the outer catch. AdminOnly picks AdminTo,
                        // otherwise ErrorTo. At most one of the two is used.
                        if (info.AdminOnly && map.Error && AdminTo.Trim().Length > 0) // Administrator onlys one in cfg
                        {
                            string[] to = AdminTo.Split(new char[] { ',' });
                            SendMessage(fromMailAddress, to, subject, body, info.Attachment, simpleBody);
                        }
                        else if (!info.AdminOnly && map.Error && ErrorTo.Trim().Length > 0)
                        {
                            string[] to = ErrorTo.Split(new char[] { ',' });
                            SendMessage(fromMailAddress, to, subject, body, info.Attachment, simpleBody);
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Benchmark = benchmark.Duration;
                Log.LogErrorMessage(ex, "Error sending email. " + info.Message);
            }
        }

        /// <summary>
        /// Returns false to drop the error, either because it is a "linked to another file" message
        /// or because it repeats _LastErrorMsg while _LastErrorDateTime.StaleMinutes() is below
        /// staleMinutes. Any other message is recorded as the new last error and returns true.
        /// </summary>
        private static bool ContinueError(Exception ex, int staleMinutes = DefaultStaleMinutes)
        {
            try
            {
                // Don't even report the 'file is linked' errors.
                if (ex.Message.Contains("linked to another file"))
                    return false;

                if (_LastErrorMsg != null &&
                    _LastErrorDateTime != null &&
                    _LastErrorMsg == ex.Message &&
                    _LastErrorDateTime.StaleMinutes() < staleMinutes)
                {
                    return false;
                }
                else
                {
                    _LastErrorDateTime = DateTime.Now;
                    _LastErrorMsg = ex.Message;
                }
            }
            catch (Exception ex1)
            {
                // A failure inside the check itself still lets the error through, because control
                // falls to return true.
                Notifier.Log.LogErrorMessage(ex1, "Error in notification, processing will continue.");
            }
            return true;
        }

        /// <summary>
        /// Same rule as the exception overload, with the string as the message. A null or empty
        /// message returns false, so NotifyError and NotifyErrorAdminOnly send nothing for it.
        /// </summary>
        private static bool ContinueError(string message, int staleMinutes = DefaultStaleMinutes)
        {
            try
            {
                if (string.IsNullOrEmpty(message))
                    return false;

                // Don't even report the 'file is linked' errors.
                if (message.Contains("linked to another file"))
                    return false;

                if (_LastErrorMsg != null      &&
                    _LastErrorDateTime != null &&
                    _LastErrorMsg == message   &&
                    _LastErrorDateTime.StaleMinutes() < staleMinutes)
                {
                    return false;
                }
                else
                {
                    _LastErrorDateTime = DateTime.Now;
                    _LastErrorMsg = message;
                }
            }
            catch (Exception ex1)
            {
                Notifier.Log.LogErrorMessage(ex1, "Error in notification, processing will continue.");
            }
            return true;
        }

    #region Notify

        /// <summary>
        /// A Standard notification without a details table.
        /// </summary>
        public static void Notify(string subject, string message, string message2 = null, string attachment = null)
        {
            Notify(subject, null, message, message2, attachment);
        }

        /// <summary>
        /// A Standard notification. It goes only to NotifyTo.
        /// </summary>
        public static void Notify(string subject, List<Detail> details, string message, string message2 = null, string attachment = null)
        {
            NotifyInfo info = new NotifyInfo();
            info.Message = message;
            info.Message2 = message2;
            info.Subject = subject;
            info.Attachment = attachment;

            Notify(MessageType.Standard, info, details);
        }

        /// <summary>
        /// A Success notification without a details table.
        /// </summary>
        public static void NotifySuccess(string subject, string message, string message2 = null, string attachment = null)
        {
            NotifySuccess(subject, null, message, message2, attachment);
        }

        /// <summary>
        /// A Success notification. It goes only to NotifyTo and is not deduped.
        /// </summary>
        public static void NotifySuccess(string subject, List<Detail> details, string message, string message2 = null, string attachment = null)
        {
            NotifyInfo info = new NotifyInfo();
            info.Message = message;
            info.Message2 = message2;
            info.Subject = subject;
            info.Attachment = attachment;

            Notify(MessageType.Success, info, details);
        }

        /// <summary>
        /// A ChangedStatus notification to NotifyTo, with no details and no attachment.
        /// </summary>
        public static void NotifyChangedStatus(string subject, string message, string message2 = null)
        {
            NotifyInfo info = new NotifyInfo();
            info.Message = message;
            info.Message2 = message2;
            info.Subject = subject;

            Notify(MessageType.ChangedStatus, info, null);
        }

        /// <summary>
        /// The dedupe check runs on the exception only. The exception's text is the message when
        /// no message is given, and the second message otherwise.
        /// </summary>
        public static void NotifyError(Exception ex, string subject, string message = null, int staleMinutes = DefaultStaleMinutes)
        {
            NotifyError(ex, subject, message, staleMinutes, false);
        }

        /// <summary>
        /// Dedupes on ex.Message, not on the deep message. For example, with message "Load failed",
        /// the heading is "Error" and the body holds "Load failed" followed by the deep exception
        /// text.
        /// </summary>
        private static void NotifyError(Exception ex, string subject, string message, int staleMinutes, bool adminOnly)
        {
            if (!ContinueError(ex, staleMinutes))
                return;

            string exMessage = ex.DeepMessage();

            NotifyInfo info = new NotifyInfo();
            info.Message = message ?? exMessage;
            info.Message2 = message == null ? null : exMessage;
            info.Subject = subject;
            info.AdminOnly = adminOnly;

            Notify(MessageType.Error, info, null);
        }

        /// <summary>
        /// Database-down and database-busy failures get a clearer heading. The heading is passed as
        /// the subject text of the next overload, which runs the dedupe check.
        /// </summary>
        public static void NotifyError(Exception ex, int staleMinutes = DefaultStaleMinutes)
        {
            // The busy check runs second, so an exception that matches both gets the busy heading.
            string exMessage = ex.DeepMessage();
            if (ex.DatabaseIsDown())
                exMessage = "SQL Server is down. " + ex.Message;
            if (ex.DatabaseIsBusy())
                exMessage = "SQL Server is busy. " + ex.Message;

            NotifyError(ex, exMessage, null, staleMinutes);
        }

        /// <summary>
        /// An Error notification without a details table.
        /// </summary>
        public static void NotifyError(string subject, string message, string message2 = null, int staleMinutes = DefaultStaleMinutes)
        {
            NotifyError(subject, null, message, message2, staleMinutes);
        }

        /// <summary>
        /// Deduped on message, then sent to ErrorTo.
        /// </summary>
        public static void NotifyError(string subject, List<Detail> details, string message, string message2 = null, int staleMinutes = DefaultStaleMinutes)
        {
            if (!ContinueError(message, staleMinutes))
                return;

            NotifyInfo info = new NotifyInfo();
            info.Message = message;
            info.Message2 = message2;
            info.Subject = subject;

            Notify(MessageType.Error, info, details);
        }

        /// <summary>
        /// Uses the Errors row and skips ContinueError, so every call is sent to ErrorTo.
        /// </summary>
        public static void NotifyErrors(string subject, string message, string message2 = null, string attachment = null)
        {
            NotifyInfo info = new NotifyInfo();
            info.Message = message;
            info.Message2 = message2;
            info.Subject = subject;
            info.Attachment = attachment;

            Notify(MessageType.Errors, info, null);
        }

        /// <summary>
        /// Like NotifyError with an exception, but the mail goes to AdminTo instead of ErrorTo.
        /// </summary>
        public static void NotifyErrorAdminOnly(Exception ex, string subject, string message = null, int staleMinutes = DefaultStaleMinutes)
        {
            NotifyError(ex, subject, message, staleMinutes, true);
        }

        public static void NotifyErrorAdminOnly(string subject, string message, string message2 = null, int staleMinutes = DefaultStaleMinutes)
        {
            NotifyErrorAdminOnly(subject, null, message, message2, staleMinutes);
        }

        /// <summary>
        /// Deduped on message, then sent to AdminTo instead of ErrorTo.
        /// </summary>
        public static void NotifyErrorAdminOnly(string subject, List<Detail> details, string message, string message2 = null, int staleMinutes = DefaultStaleMinutes)
        {
            if (!ContinueError(message, staleMinutes))
                return;

            NotifyInfo info = new NotifyInfo();
            info.Message = message;
            info.Message2 = message2;
            info.AdminOnly = true;
            info.Subject = subject;

            Notify(MessageType.Error, info, details);
        }

        /// <summary>
        /// Sets AdminOnly on a Standard notification without a details table.
        /// </summary>
        public static void NotifyAdminOnly(string subject, string message, string message2 = null, string attachment = null)
        {
            NotifyAdminOnly(subject, null, message, message2, attachment);
        }

        /// <summary>
        /// Uses the Standard row with AdminOnly set.
        /// </summary>
        public static void NotifyAdminOnly(string subject, List<Detail> details, string message, string message2 = null, string attachment = null)
        {
            NotifyInfo info = new NotifyInfo();
            info.Message = message;
            info.Message2 = message2;
            info.Subject = subject;
            info.Attachment = attachment;
            info.AdminOnly = true;

            Notify(MessageType.Standard, info, details);
        }
        #endregion
    }
}
