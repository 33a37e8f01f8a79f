/*
 * The tests build the real KioskBrowser form in the test process on top of the engine stubs and
 * show it. They then check the handlers the browser carries, that console messages reach the log,
 * the form's bounds, and how CefExample.Init turns the environment's proxy into command line
 * switches. The tests share static state: Console.Out, the environment variables and the engine's
 * stored settings. Each test that changes the console or the environment restores it in a finally
 * block, so later tests start from the same state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CefSharp;
using CefSharp.Example;
using CefSharp.WinForms;
using JalteTor.KioskBrowser;
using Xunit;

namespace KioskBrowserTests
{
    /// <summary>
    /// The form as the program joins it, shown in the test process. The test host's arguments name
    /// no profile, so every item takes its default: about:blank on monitor 0.
    /// </summary>
    public class KioskFormTests
    {
        /// <summary>
        /// The form is shown first, then the browser is found inside the one ToolStripContainer's
        /// content panel. Single fails the test if the layout holds none, or more than one, of
        /// either control.
        /// </summary>
        private static ChromiumWebBrowser ShownBrowser(KioskBrowser form)
        {
            form.Show();
            return form.Controls.OfType<ToolStripContainer>().Single()
                .ContentPanel.Controls.OfType<ChromiumWebBrowser>().Single();
        }

        [Fact]
        public void TheBrowserCarriesTheLockdownHandlers()
        {
            using (var form = new KioskBrowser())
            {
                var browser = ShownBrowser(form);
                Assert.False(browser.MenuHandler.OnBeforeContextMenu(browser, null));
                Assert.True(browser.FocusHandler.OnSetFocus(CefFocusSource.FocusedBySystem));
                Assert.True(browser.GeolocationHandler.OnRequestGeolocationPermission(browser, "http://kiosk.test/", 1));
                string path;
                bool showDialog;
                // For a download, the test expects false, an empty path and no dialog.
                Assert.False(browser.DownloadHandler.OnBeforeDownload(new DownloadItem(), out path, out showDialog));
                Assert.Equal("", path);
                Assert.False(showDialog);
            }
        }

        [Fact]
        public void ConsoleMessagesReachTheLog()
        {
            // Console.Out is swapped for a StringWriter, so console output written during the test
            // lands in log. The finally block puts the real writer back even when the test fails.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                using (var form = new KioskBrowser())
                {
                    var browser = ShownBrowser(form);
                    // A field-like event keeps its delegate in a private field of the same name.
                    // Reading that field gives the handler the form subscribed, and calling it
                    // raises the event the way the engine would. If nothing had subscribed, the
                    // value would be null and the call would throw.
                    var consoleMessage = (EventHandler<ConsoleMessageEventArgs>)typeof(ChromiumWebBrowser)
                        .GetField("ConsoleMessage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(browser);
                    consoleMessage(browser, new ConsoleMessageEventArgs("hello from the page"));
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            // The log is checked only after the console is restored, so the failure message itself
            // is not captured.
            Assert.Contains("hello from the page", log.ToString());
        }

        [Fact]
        public void CoversThePrimaryScreenForMonitorZero()
        {
            using (var form = new KioskBrowser())
            {
                form.Show();
                // With no profile given, monitor 0 is used, so the form must cover exactly the
                // primary screen's bounds.
                Assert.Equal(Screen.PrimaryScreen.Bounds, form.Bounds);
            }
        }

        [Fact]
        public void InitHandsTheSystemProxyToTheEngine()
        {
            // Settings is internal, so it is read by reflection. Each Init replaces it, so it is
            // read again after every call.
            var settings = typeof(Cef).GetField("Settings", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Environment.SetEnvironmentVariable("http_proxy", null);
                CefExample.Init();
                // Comparing the Keys collection checks that no-proxy-server is the only switch
                // set.
                Assert.Equal(new[] { "no-proxy-server" }, ((CefSettings)settings.GetValue(null)).CefCommandLineArgs.Keys);

                // With http_proxy and no_proxy set, Init takes the Proxy branch: the address
                // becomes proxy-server and the bypass becomes proxy-bypass-list.
                Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:3128");
                Environment.SetEnvironmentVariable("no_proxy", "localhost");
                CefExample.Init();
                var args = ((CefSettings)settings.GetValue(null)).CefCommandLineArgs;
                Assert.Equal("http://127.0.0.1:3128", args["proxy-server"]);
                Assert.Equal("localhost", args["proxy-bypass-list"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("http_proxy", null);
                Environment.SetEnvironmentVariable("no_proxy", null);
            }
        }
    }
}
