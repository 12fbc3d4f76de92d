using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DmsTests
{
    /// <summary>A local SMTP sink on 127.0.0.1: accepts every mail and keeps its DATA text.</summary>
    public sealed class SmtpSink : IDisposable
    {
        readonly TcpListener moListener;
        readonly Thread moThread;
        public readonly List<string> Messages = new List<string>();
        public int Port => ((IPEndPoint)moListener.LocalEndpoint).Port;
        public string Host => Environment.GetEnvironmentVariable("SMTP_HOST") ?? "127.0.0.1";

        public SmtpSink()
        {
            moListener = new TcpListener(IPAddress.Parse(Host), 0);
            moListener.Start();
            moThread = new Thread(Serve) { IsBackground = true };
            moThread.Start();
        }

        void Serve()
        {
            try
            {
                while (true)
                    using (TcpClient client = moListener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                        writer.WriteLine("220 sink");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string cmd = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                            if (cmd == "DATA")
                            {
                                writer.WriteLine("354 go");
                                var data = new StringBuilder();
                                while ((line = reader.ReadLine()) != null && line != ".") data.AppendLine(line);
                                lock (Messages) Messages.Add(data.ToString());
                                writer.WriteLine("250 ok");
                            }
                            else if (cmd == "QUIT") { writer.WriteLine("221 bye"); break; }
                            else if (cmd == "EHLO" || cmd == "HELO") writer.WriteLine("250 sink");
                            else writer.WriteLine("250 ok");
                        }
                    }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose() => moListener.Stop();
    }
}
