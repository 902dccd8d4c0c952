/*
 * Starts the IdentityServer stub as a separate dotnet process on a free loopback port, waits until
 * the process accepts connections, and kills it on Dispose. The port and certificate folder reach
 * the process through the command line and the CERTS environment variable. portal() sends HTTPS
 * requests to its portal routes and returns the JSON as the plain objects JavaScriptSerializer
 * produces.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Web.Script.Serialization;
using Xunit;

namespace BrariTro.Tests
{
    /// <summary>
    /// Runs the stand-in identity server (stubs/IdentityServer) on a free loopback port for the
    /// tests of one class, and speaks to its portal routes.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public const string Host = "localhost";
        public readonly int Port;
        private readonly Process process;

        // tests/BrariTro.Tests/bin/<configuration>/net48 -> the stand-in's output of the same configuration.
        private static readonly DirectoryInfo output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        /// <summary>
        /// The five Parent steps climb from net48 through the configuration folder, bin,
        /// BrariTro.Tests and tests to the folder that holds stubs.
        /// </summary>
        private static readonly string Stubs = Path.Combine(output.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "IdentityServer");
        /// <summary>
        /// The stand-in's certificates, made by stubs/make-certs.sh.
        /// </summary>
        internal static readonly string Certs = Path.Combine(Stubs, "certs");

        public StandInServer()
        {
            // Binding port 0 and stopping the listener yields a free port, which the server then
            // binds once the probe has released it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            ProcessStartInfo start = new ProcessStartInfo("dotnet",
                "\"" + Path.Combine(Stubs, "bin", output.Parent.Name, "net10.0", "IdentityServer.dll") + "\" --urls https://" + Host + ":" + Port);
            start.UseShellExecute = false;
            start.EnvironmentVariables["CERTS"] = Certs;
            process = Process.Start(start);

            // Polls every 100 ms and throws after 300 failed tries, about 30 seconds, or as soon
            // as the process has exited.
            for (int i = 0; ; i++)
            {
                try
                {
                    new TcpClient(Host, Port).Close();
                    break;
                }
                catch (SocketException)
                {
                    if (i == 300 || process.HasExited)
                    {
                        throw new InvalidOperationException("The stand-in identity server did not start (run stubs/make-certs.sh first).");
                    }
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Calls a portal route and returns its JSON answer, or null for 404.
        /// </summary>
        public object portal(HttpMethod method, string pathAndQuery)
        {
            using (HttpClient client = new HttpClient())
            {
                HttpResponseMessage response = client.SendAsync(new HttpRequestMessage(method, "https://" + Host + ":" + Port + pathAndQuery)).Result;
                // A 404 gives null instead of an exception, so callers can tell a missing route
                // apart.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
                // Any other non-success status throws HttpRequestException here.
                response.EnsureSuccessStatusCode();
                // JSON objects become Dictionary<string, object> and arrays become object[], the
                // types the tests cast to.
                return new JavaScriptSerializer().DeserializeObject(response.Content.ReadAsStringAsync().Result);
            }
        }

        public void Dispose()
        {
            // Kill only runs if the process is still alive; WaitForExit then waits for it to end
            // either way.
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit();
        }
    }
}
