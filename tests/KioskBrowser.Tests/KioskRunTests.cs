/*
 * Each test runs the built program under mono and checks what it does from outside. It watches the
 * HTTP request lines the program sends to a local listener, and the text the program writes to
 * standard output. The constructor creates a temporary folder, starts the listener and starts the
 * thread that serves it. A test writes the config into that folder, starts the process with a
 * profile name, then waits on the queue of request lines or polls the captured output. Dispose
 * kills the process if it is still running, stops the listener, which ends the serving thread, and
 * deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace KioskBrowserTests
{
    /// <summary>
    /// Runs KioskBrowser.exe under mono as a user does, in a folder with its own config, against a
    /// listener on 127.0.0.1 that records the request line of each request it is sent, and answers
    /// every path but /broken, where it closes the connection.
    /// </summary>
    public class KioskRunTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port. Server reads the real port once the listener
        /// has started.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// This hands request lines from the serving thread to the test thread.
        /// </summary>
        private readonly BlockingCollection<string> requests = new BlockingCollection<string>();
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// Set by Start. It stays null in a test that never starts the program.
        /// </summary>
        private Process process;

        public KioskRunTests()
        {
            Directory.CreateDirectory(folder);
            listener.Start();
            // A background thread does not keep the test host alive after the tests end.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private string Server
        {
            get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            try
            {
                // Connections are served one at a time, each closed before the next is accepted.
                while (true)
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream);
                        // The request line looks like "GET /default HTTP/1.1". When the request
                        // goes through a proxy, it carries the absolute URL instead.
                        var request = reader.ReadLine();
                        requests.Add(request);
                        // The headers are read up to the blank line that ends them before anything
                        // is sent back.
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        // Skipping the reply disposes the connection without answering, so a load
                        // of /broken fails.
                        if (request.Contains("/broken"))
                            continue;
                        // Content-Length 2 tells the client the body is exactly "ok".
                        var reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 2\r\n\r\nok");
                        stream.Write(reply, 0, reply.Length);
                    }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
        }

        private void WriteConfig()
        {
            // The program is started with this folder as its working directory, which is where the
            // config file is written.
            File.WriteAllText(Path.Combine(folder, "kioskbrowser.config"),
                "<config>" +
                Profile("default", Server + "/default") +
                Profile("second", Server + "/second") +
                Profile("unreachable", "http://127.0.0.1:1/") +
                Profile("proxied", "http://kiosk.test/page") +
                Profile("brokenerror", "http://127.0.0.1:1/", Server + "/broken") +
                Profile("pastthescreens", Server + "/pastthescreens", monitor: 1) +
                "</config>");
        }

        private string Profile(string id, string url, string errorUrl = null, int monitor = 0)
        {
            // Values are pasted into the XML unescaped. When no error URL is given, it points at
            // the listener's /error.
            return "<profile id=\"" + id + "\"><url>" + url + "</url><error_url>" + (errorUrl ?? Server + "/error") +
                "</error_url><monitor>" + monitor + "</monitor></profile>";
        }

        private void Start(string arguments, string httpProxy = null)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KioskBrowser.exe");
            // The exe path is quoted in case it contains spaces. An empty arguments string passes
            // no profile.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            // The inherited http_proxy is removed so the test host's own proxy never routes the
            // program's requests.
            info.EnvironmentVariables.Remove("http_proxy");
            if (httpProxy != null)
                info.EnvironmentVariables["http_proxy"] = httpProxy;
            process = Process.Start(info);
            // The handler is attached before BeginOutputReadLine so that no line is missed. The
            // lock is needed because the events arrive on other threads.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
        }

        private string NextRequest(int timeout = 30000)
        {
            string request;
            // Returns null if no request arrives within the timeout, 30 seconds by default.
            return requests.TryTake(out request, timeout) ? request : null;
        }

        private string Output()
        {
            lock (output)
                return output.ToString();
        }

        private void AssertLogged(string text)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds. The final assert then shows the
            // whole output if the text never appeared.
            for (var i = 0; i < 300 && !Output().Contains(text); i++)
                Thread.Sleep(100);
            Assert.Contains(text, Output());
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited)
                Process.GetProcessById(process.Id).Kill();
            // Stopping the listener makes AcceptTcpClient throw a SocketException, which ends
            // Serve.
            listener.Stop();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void StartsAtTheDefaultProfilesUrlAndLogsTheVersion()
        {
            WriteConfig();
            Start("");
            // The trailing space keeps a longer path such as /defaultx from matching.
            Assert.StartsWith("GET /default ", NextRequest());
            AssertLogged("Chromium: stand-in, CEF: stand-in, CefSharp: stand-in");
        }

        [Fact]
        public void AMonitorPastTheLastScreenStartsOnThePrimaryScreen()
        {
            WriteConfig();
            Start("pastthescreens");
            Assert.StartsWith("GET /pastthescreens ", NextRequest());
        }

        [Fact]
        public void TheFirstArgumentNamesTheProfile()
        {
            WriteConfig();
            Start("second");
            Assert.StartsWith("GET /second ", NextRequest());
        }

        [Fact]
        public void AnUnreachableUrlLeadsToTheErrorUrl()
        {
            WriteConfig();
            Start("unreachable");
            Assert.StartsWith("GET /error ", NextRequest());
        }

        [Fact]
        public void AnErrorUrlThatFailsIsNotLoadedAgain()
        {
            WriteConfig();
            Start("brokenerror");
            Assert.StartsWith("GET /broken ", NextRequest());
            // After /broken fails, no other request may arrive within 3 seconds.
            Assert.Null(NextRequest(3000));
        }

        [Fact]
        public void PagesGoThroughTheSystemProxy()
        {
            WriteConfig();
            // The listener's own address is passed as http_proxy, so the request line holds the
            // full page URL.
            Start("proxied", Server);
            Assert.StartsWith("GET http://kiosk.test/page ", NextRequest());
        }

        [Fact]
        public void AnUnknownProfileLogsAnErrorAndFallsBackToABlankPage()
        {
            WriteConfig();
            Start("nosuch");
            AssertLogged("invalid config: nosuch");
            // An unknown profile must lead to no request within 3 seconds.
            Assert.Null(NextRequest(3000));
        }

        [Fact]
        public void AMissingConfigLogsTheErrorWithItsException()
        {
            // No config is written, so the file is missing.
            Start("");
            AssertLogged("error reading kioskbrowser config: default");
            AssertLogged("FileNotFoundException");
            AssertLogged("invalid config: default");
        }
    }
}
