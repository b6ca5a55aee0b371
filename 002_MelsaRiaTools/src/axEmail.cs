using System;
using System.Net.Mail;
using System.IO;
using System.Net;

namespace MelsaRia.Tools
{

    public class axEmailConfig
    {
        public string m_strTo = "";
    }

    public class axEmail
    {
        // Class Static Properties

        /// <summary>
        /// Represents the SMTP host address
        /// </summary>
        public static string Host { get; set; }

        /// <summary>
        /// Represents username to login to SMTP host
        /// </summary>
        public static string Username { get; set; }

        /// <summary>
        /// Represents password to login to SMTP host
        /// </summary>
        public static string Password { get; set; }

        /// <summary>
        /// Represents port to login to SMTP host
        /// </summary>
        public static int Port { get; set; }

        /// <summary>
        /// Whether SSL is used for the SMTP connection.
        /// </summary>
        public static bool UseSSL { get; set; }

        /// <summary>
        /// From email address (sender)
        /// </summary>
        public static string From { get; set; }


        // Class Public Instance Properties

        /// <summary>
        /// Represents the Subject of the Email.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Represents the body of the Email.
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// This is attached to the Email.
        /// </summary>
        public string AttachmentPath { get; set; }

        public axEmailConfig Config { get; set; }


        // Static Constructor
        static axEmail()
        {
            Host = "";
            Username = "";
            Password = "";
            Port = 25;
            UseSSL = false;
            From = "";
        }

        public axEmail(axEmailConfig _Config, string _Subject, string _Body, string _AttachmentPath)
        {
            this.Config = _Config;
            this.Subject = _Subject;
            this.Body = _Body;
            this.AttachmentPath = _AttachmentPath;
        }

        public axEmail(axEmailConfig _Config, string _Subject, string _AttachmentPath)
        {
            this.Config = _Config;
            this.Subject = _Subject;
            this.AttachmentPath = _AttachmentPath;
        }

        public axEmail(axEmailConfig _Config)
        {
            this.Config = _Config;
        }

        public bool SendMail()
        {
            // Always throws on failure because bThrowException is true.
            return SendMail(Config.m_strTo, Subject, Body, AttachmentPath, true);
        }

        /// <summary>
        /// Throws on failure; use the overload with bThrowException to get false instead.
        /// </summary>
        public static bool SendMail(string strTo, string strSubject, string strBody)
        {
            return SendMail(strTo, strSubject, strBody, true);
        }

        public static bool SendMail(string strTo, string strSubject, string strBody, bool bThrowException)
        {
            return SendMail(strTo, strSubject, strBody, string.Empty, bThrowException);
        }

        public static bool SendMail(string strTo, string strSubject, string strBody, string strAttachmentPath, bool bThrowException)
        {
            bool bReturn = true;
            try
            {
                // These checks compare with string.Empty only; a null Host, From or strTo passes
                // them and fails later inside MailMessage or SmtpClient.
                if (Host == string.Empty)
                {
                    throw new Exception("Missing SMTP address.");
                }

                if (From == string.Empty)
                {
                    throw new Exception("Missing From address.");
                }

                if (strTo == string.Empty)
                {
                    throw new Exception("Missing To address.");
                }

                using MailMessage objEmail = new MailMessage(From, strTo, strSubject, strBody);
                // A missing or empty attachment path is silently skipped and the mail goes without
                // it.
                if (File.Exists(strAttachmentPath))
                    objEmail.Attachments.Add(new Attachment(strAttachmentPath));

                SmtpClient objSmtp = new SmtpClient(Host, Port);
                // UseSSL alone decides.
                objSmtp.EnableSsl = UseSSL;

                // Credentials are set only when Username is non-empty, so an empty Username sends
                // unauthenticated. A null Username throws here.
                if (Username.Length > 0)
                {
                    objSmtp.Credentials = new NetworkCredential(Username, Password);
                }

                objSmtp.Send(objEmail);

                // The using declaration disposes the message and its attachment file handle, after
                // a send or a failure.
            }
            catch (Exception)
            {
                // With bThrowException false every failure, including the checks above, is
                // reported only as a false return.
                bReturn = false;
                if (bThrowException)
                    throw;
            }
            return bReturn;
        }
    }


}
