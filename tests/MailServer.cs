/*
 * Provides an in-process SMTP endpoint for mail tests. The listener binds to loopback on a port
 * the OS picks, and a background thread accepts connections. Each connection gets its own thread
 * that answers every command with success and stores each DATA block as a ReceivedMail under a
 * lock. Tests read Port to point the sender at it and call Received to collect mail; Dispose stops
 * the listener, which ends the accept loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace MelsaRia.Tests
{
    /// <summary>
    /// One mail as the test SMTP server received it.
    /// </summary>
    public class ReceivedMail
    {
        public string To { get; set; }
        public string Data { get; set; }

        /// <summary>
        /// Multiline makes ^ and $ match on each line, and $ matches only before \n, so the
        /// trailing \r is trimmed.
        /// </summary>
        public string Subject => Regex.Match(Data, @"^Subject: (.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value.TrimEnd('\r');

        /// <summary>
        /// The body, decoded from base64 or quoted-printable as its header says.
        /// </summary>
        public string Body
        {
            get
            {
                var parts = Regex.Split(Data, "\r\n\r\n");
                // The headers end at the first blank line; the rest is rejoined because the body
                // may contain blank lines of its own.
                var body = string.Join("\r\n\r\n", parts.Skip(1));
                var encoding = Regex.Match(parts[0], @"Content-Transfer-Encoding: (\S+)", RegexOptions.IgnoreCase).Groups[1].Value.ToLowerInvariant();
                if (encoding == "base64")
                    return Encoding.UTF8.GetString(Convert.FromBase64String(body));
                if (encoding == "quoted-printable")
                    return Regex.Replace(body.Replace("=\r\n", ""), "=([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
                return body;
            }
        }
    }

    /// <summary>
    /// A small SMTP server on 127.0.0.1 that accepts every mail and keeps it.
    /// </summary>
    public sealed class MailServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<ReceivedMail> _mails = new List<ReceivedMail>();

        public MailServer()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public int Count { get { lock (_mails) return _mails.Count; } }

        public void Clear() { lock (_mails) _mails.Clear(); }

        /// <summary>
        /// The mails received, waiting up to ten seconds for at least count of them.
        /// </summary>
        public ReceivedMail[] Received(int count = 1)
        {
            // Waits up to 100 times for 100 ms each; if fewer mails arrive, whatever has been
            // received is returned anyway.
            for (var i = 0; i < 100 && Count < count; i++)
                Thread.Sleep(100);
            lock (_mails) return _mails.ToArray();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    // Stop makes this blocking accept throw, and the catch blocks below turn that
                    // into a quiet end of the thread.
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                var to = new List<string>();
                writer.WriteLine("220 localhost ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var command = line.ToUpperInvariant();
                    if (command.StartsWith("RCPT TO:"))
                        to.Add(line.Substring(8).Trim(' ', '<', '>'));
                    if (command.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        return;
                    }
                    // HELO, MAIL FROM and any other command simply get 250.
                    if (!command.StartsWith("DATA"))
                    {
                        writer.WriteLine("250 ok");
                        continue;
                    }
                    writer.WriteLine("354 go ahead");
                    var data = new StringBuilder();
                    while ((line = reader.ReadLine()) != null && line != ".")
                        data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                    lock (_mails)
                        _mails.Add(new ReceivedMail { To = string.Join(",", to), Data = data.ToString() });
                    to.Clear();
                    writer.WriteLine("250 queued");
                }
            }
        }

        public void Dispose() => _listener.Stop();
    }
}
