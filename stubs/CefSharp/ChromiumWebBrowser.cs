// Plain stand-in for CefSharp.WinForms' ChromiumWebBrowser: loads its address asynchronously and
// shows the address with the text fetched, raising LoadError when the fetch fails. It holds the
// handlers it is given and emulates no menu, focus, geolocation, download or JavaScript.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        // The stand-in has no subframes: every load is the main frame's.
        private class MainFrame : IFrame
        {
            public bool IsMain { get { return true; } }
        }

        public ChromiumWebBrowser(string address)
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            Load(address);
        }

        public IGeolocationHandler GeolocationHandler { get; set; }
        public IFocusHandler FocusHandler { get; set; }
        public IMenuHandler MenuHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }

        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        public void Load(string url)
        {
            Text = url;
            Task.Run(() => Fetch(url)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    LoadError?.Invoke(this, new LoadErrorEventArgs(new MainFrame(), CefErrorCode.Failed, url));
                else
                    Text = url + Environment.NewLine + t.Result;
                Invalidate();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private static string Fetch(string url)
        {
            if (url.StartsWith("about:"))
                return "";
            string proxy;
            using (var client = new WebClient())
            {
                client.Proxy = Cef.Settings.CefCommandLineArgs.TryGetValue("proxy-server", out proxy) ? new WebProxy(proxy) : null;
                try
                {
                    return client.DownloadString(url);
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    // Like Chromium, an HTTP error page is shown as a page, not a load error.
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                        return reader.ReadToEnd();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }
    }
}
