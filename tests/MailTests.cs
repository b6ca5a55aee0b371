/*
 * Exercises three mail senders against a local test mail server that a class fixture shares across
 * each test class. Every constructor clears that server and resets the sender's static settings,
 * so each test starts with an empty inbox and the same recipients. Notifier and Email tests check
 * who receives which kind of message, the subject and body text, and how a repeated error is held
 * back. axEmail tests cover one direct send with an attachment and the two ways a missing To
 * address is reported.
 */
using System.Data;
using MelsaRia.Tools;
using Xunit;

namespace MelsaRia.Tests
{
    /// <summary>
    /// The mail server fixture is one instance for all tests in this class, and Notifier's settings
    /// are static, so both must be reset before each test.
    /// </summary>
    public class NotifierTests : TestBase, IClassFixture<MailServer>
    {
        private readonly MailServer _mail;

        public NotifierTests(MailServer mail)
        {
            _mail = mail;
            // Clearing first keeps mails left from an earlier test out of this test's counts.
            _mail.Clear();
            Notifier.Log = new FileLogger(Folder);
            Notifier.Enabled = true;
            Notifier.Host = "127.0.0.1";
            Notifier.Port = mail.Port;
            Notifier.From = "melsaria@example.com";
            Notifier.NotifyTo = "notify@example.com";
            Notifier.ErrorTo = "errors@example.com";
            Notifier.AdminTo = "admin@example.com";
        }

        /// <summary>
        /// Reads today's log file, where the FileLogger given to Notifier writes its configuration
        /// messages.
        /// </summary>
        private string LogText => File.ReadAllText(LogFile);

        [Fact]
        public void ExceptionsAreMailedWithTheirText()
        {
            Notifier.NotifyError(new Exception("disk failure"));
            Notifier.NotifyError(new Exception("second failure"), "Import");
            Notifier.NotifyError(new Exception("third failure"), "Import", "Import failed");
            // The first three calls go to the error address and the admin-only call goes to the
            // admin address, whichever overload is used.
            Notifier.NotifyErrorAdminOnly(new Exception("fourth failure"), "Import");

            var mails = _mail.Received(4);
            Assert.Equal(4, mails.Length);
            Assert.Equal(new[] { "errors@example.com", "errors@example.com", "errors@example.com", "admin@example.com" }, mails.Select(m => m.To));
            Assert.Contains("disk failure", mails[0].Body);
            // When a source name is passed, the subject is the product prefix, a colon, the name
            // and "Error".
            Assert.Equal("MelsaRia : Import Error", mails[1].Subject);
            Assert.Contains("second failure", mails[1].Body);
            Assert.Contains("Import failed", mails[2].Body);
            Assert.Contains("third failure", mails[2].Body);
            Assert.Contains("fourth failure", mails[3].Body);
        }

        [Fact]
        public void EachKindGoesToItsRecipientsWithItsDetails()
        {
            var details = new List<Notifier.Detail>
            {
                new Notifier.Detail { Name = "Files", Value = "12" },
                new Notifier.Detail { Sequence = 7, DepositAccount = "5550001", CheckNumber = "1001" }
            };

            Notifier.Notify("Daily", details, "All good");
            Notifier.NotifySuccess("Daily", "Done");
            Notifier.NotifyChangedStatus("Daily", "Changed");
            Notifier.NotifyAdminOnly("Daily", "For admins");
            Notifier.NotifyErrors("Daily", "Several errors");
            Notifier.NotifyError("Daily", "A plain error");

            var mails = _mail.Received(6);
            // Only the part before '@' is compared; the first four kinds, including
            // NotifyAdminOnly, reach the notify address and both error forms reach the error
            // address.
            Assert.Equal(new[] { "notify", "notify", "notify", "notify", "errors", "errors" }, mails.Select(m => m.To.Split('@')[0]));
            var body = mails[0].Body;
            // Each Detail becomes a label with a colon and a value wrapped in markup, so ">12<"
            // checks the value sits alone in its cell.
            Assert.Contains("Files:", body);
            Assert.Contains(">12<", body);
            // A Detail that has a DepositAccount but no Name is labelled "Deposit Account:".
            Assert.Contains("Deposit Account:", body);
            Assert.Contains(">5550001<", body);
        }

        [Fact]
        public void TheSameErrorWithinStaleMinutesIsSentOnce()
        {
            Notifier.NotifyError(new Exception("repeated failure"), "Import", null, 5);
            Notifier.NotifyError(new Exception("repeated failure"), "Import", null, 5);
            // All three calls carry the same message and a five-minute stale window, so the second
            // and third are suppressed, including the overload without a source name.
            Notifier.NotifyError(new Exception("repeated failure"), 5);

            Assert.Single(_mail.Received());
            // Count confirms nothing arrived after the single mail was read.
            Assert.Equal(1, _mail.Count);
        }

        [Fact]
        public void NothingIsSentWhenDisabledOrNotConfigured()
        {
            // Each of three causes is tried in turn and its setting is put back before the next,
            // so every later call fails for one reason only.
            Notifier.Enabled = false;
            Notifier.Notify("Off", "Not sent");
            Notifier.Enabled = true;
            Notifier.From = "";
            Notifier.Notify("No sender", "Not sent");
            Notifier.From = "melsaria@example.com";
            Notifier.Host = null;
            Notifier.Notify("No host", "Not sent");

            Assert.Equal(0, _mail.Count);
            // An empty From and a null Host each leave their own line in the log.
            Assert.Contains("SMTP_From not configured", LogText);
            Assert.Contains("SMTP_Host not configured", LogText);
        }
    }

    /// <summary>
    /// Email takes a logger on each call, and its success message reaches the log only after the
    /// send.
    /// </summary>
    public class EmailTests : TestBase, IClassFixture<MailServer>
    {
        private readonly MailServer _mail;
        private readonly FileLogger _log;

        public EmailTests(MailServer mail)
        {
            _mail = mail;
            _mail.Clear();
            _log = new FileLogger(Folder);
            Email.Host = "127.0.0.1";
            Email.Port = mail.Port;
            Email.From = "melsaria@example.com";
            Email.NotifyTo = "notify@example.com";
            Email.ErrorTo = "errors@example.com";
            Email.AdminTo = "admin@example.com";
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, until the log holds the text, then
        /// returns the log anyway so the caller's assertion reports a miss.
        /// </summary>
        private string WaitForLog(string text)
        {
            for (var i = 0; i < 100 && !(File.Exists(LogFile) && File.ReadAllText(LogFile).Contains(text)); i++)
                Thread.Sleep(100);
            return File.ReadAllText(LogFile);
        }

        [Fact]
        public void AGeneralMessageWithATableReachesNotifyAndAdmin()
        {
            var table = new DataTable();
            table.Columns.Add("Batch");
            table.Columns.Add("Items");
            table.Rows.Add("B-17", "42");

            // A General message goes to both the admin and notify addresses, with the table
            // rendered into the body.
            Email.Send(_log, Email.MessageType.General, "Nightly table", "Totals", null, table);

            var mails = _mail.Received(2);
            // Arrival order between the two recipients is not fixed, so addresses are sorted
            // before comparing.
            Assert.Equal(new[] { "admin@example.com", "notify@example.com" }, mails.Select(m => m.To).OrderBy(t => t));
            // Subjects are the machine name, a space and the given subject.
            Assert.Equal(Environment.MachineName + " Nightly table", mails[0].Subject);
            Assert.Contains(">B-17<", mails[0].Body);
            Assert.Contains(">42<", mails[0].Body);
            Assert.Contains("Successfully sent", WaitForLog("Successfully sent"));
        }

        [Fact]
        public void AnErrorReachesAdminAndErrorToOnceWithin30Minutes()
        {
            Email.Error(_log, "Nightly error", "Import stopped");
            // The two first mails are read before the second call so the later count shows whether
            // it added any.
            var mails = _mail.Received(2);
            Email.Error(_log, "Nightly error", "Import stopped again");

            Assert.Equal(new[] { "admin@example.com", "errors@example.com" }, mails.Select(m => m.To).OrderBy(t => t));
            // An error subject ends with " (Error)".
            Assert.Equal(Environment.MachineName + " Nightly error (Error)", mails[0].Subject);
            // The pause gives a wrongly sent second error time to arrive before the count is
            // checked.
            Thread.Sleep(500);
            Assert.Equal(2, _mail.Count);
        }
    }

    public class AxEmailTests : TestBase, IClassFixture<MailServer>
    {
        private readonly MailServer _mail;

        public AxEmailTests(MailServer mail)
        {
            _mail = mail;
            _mail.Clear();
            axEmail.Host = "127.0.0.1";
            axEmail.Port = mail.Port;
            axEmail.From = "melsaria@example.com";
        }

        [Fact]
        public void SendsAMailWithItsAttachment()
        {
            var attachment = Path.Combine(Folder, "report.txt");
            File.WriteAllText(attachment, "report");

            Assert.True(axEmail.SendMail("someone@example.com", "Report", "See attached", attachment, true));

            var mail = Assert.Single(_mail.Received());
            Assert.Equal("someone@example.com", mail.To);
            Assert.Equal("Report", mail.Subject);
            // Data is the raw message, so the attachment's file name appears there rather than in
            // Body.
            Assert.Contains("report.txt", mail.Data);
        }

        [Fact]
        public void AMissingToFailsOrThrows()
        {
            // With false a missing To yields false, while the overload without that flag throws
            // with the message below.
            Assert.False(axEmail.SendMail("", "Report", "Body", false));
            Assert.Equal("Missing To address.", Assert.Throws<Exception>(() => axEmail.SendMail("", "Report", "Body")).Message);
        }
    }
}
