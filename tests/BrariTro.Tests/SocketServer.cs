using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using BrariTro.Messages;

namespace BrariTro.Tests
{
    /// <summary>
    /// A server on the socket protocol that the program falls back to when HTTPS fails: gzip(DER)
    /// over TLS with the stand-in's localhost certificate. It turns HTTP requests away, and
    /// answers each message with the result code in 'answer' on the same connection, or closes
    /// the connection when 'answer' is null. With 'tls' false it closes every connection at once.
    /// </summary>
    public sealed class SocketServer : IDisposable
    {
        public readonly int Port;
        public volatile bool tls = true;
        public ResultCodeMsg answer;
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly X509Certificate2 certificate;

        public SocketServer()
        {
            certificate = new X509Certificate2(Path.Combine(StandInServer.Certs, "localhost.pfx"), "");
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        Task.Run(() => serve(client));
                    }
                }
                catch (SocketException)
                {
                }
            });
        }

        private void serve(TcpClient client)
        {
            using (client)
            {
                if (!tls)
                {
                    return;
                }
                try
                {
                    SslStream stream = new SslStream(client.GetStream());
                    stream.AuthenticateAsServer(certificate);
                    byte[] buffer = new byte[65536];
                    // A gzip message starts with 0x1F; an HTTP request with its method.
                    while (stream.Read(buffer, 0, buffer.Length) > 0 && buffer[0] == 0x1F && answer != null)
                    {
                        MemoryStream gzipped = new MemoryStream();
                        using (GZipStream gzip = new GZipStream(gzipped, CompressionMode.Compress))
                        {
                            byte[] der = answer.getASNMessage().getEncoded();
                            gzip.Write(der, 0, der.Length);
                        }
                        byte[] reply = gzipped.ToArray();
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
