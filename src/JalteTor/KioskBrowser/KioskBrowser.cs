/*
 * Runs a borderless kiosk window hosting one Chromium browser, driven by an XML profile. The
 * constructor takes a profile name from the command line, loads that profile and the config
 * element from kioskbrowser.config, and places the window on a chosen screen. When the form loads,
 * CreateBrowser opens the profile's start page and attaches the handlers. Every lookup reads the
 * shared profile and config fields and falls back to the caller's default while they are null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using CefSharp.Example;
using CefSharp;
using System.Reflection;
using LogAdapter;
using System.Xml;


namespace JalteTor.KioskBrowser
{
    public class KioskBrowser : Form
    {
        /// <summary>
        /// Fullscreen means a borderless window laid exactly over one screen's bounds; otherwise
        /// the window is maximized and sizable. Example: with two screens, monitor 1 uses
        /// AllScreens[1], while 2 or -1 fall back to the primary screen.
        /// </summary>
        private void GoFullscreen(bool fullscreen, int monitor)
        {
            if (fullscreen)
            {
                // Normal state and a Manual start position let the Bounds set below decide the
                // window's place and size.
                WindowState = FormWindowState.Normal;
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.Manual;
                // Monitor 0, like a number that names no screen, means the primary screen. Other
                // values index Screen.AllScreens, whose order need not put the primary first.
                if (monitor <= 0 || monitor >= Screen.AllScreens.Length)
                {
                    Bounds = Screen.PrimaryScreen.Bounds;
                }
                else
                {
                    Bounds = Screen.AllScreens[monitor].Bounds;
                }
            }
            else
            {
                WindowState = FormWindowState.Maximized;
                this.FormBorderStyle = FormBorderStyle.Sizable;
            }
        }

        /// <summary>
        /// Logger named for the declaring type, KioskBrowser, and shared by all instances.
        /// </summary>
        private static LogAdapter.ILogger log = LogAdapter.LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        private ChromiumWebBrowser browser;

        /// <summary>
        /// Set by loadConfig; profile stays null when the file can't be read or no profile matches.
        /// </summary>
        private XmlNode profile = null;
        private XmlNode config = null;

        private IContainer components = null;
        private ToolStripContainer toolStripContainer;

        /// <summary>
        /// Reads the whole file on each call, sets both fields and returns the first profile whose
        /// id attribute equals profile_name, or null. A read or parse error is logged and also
        /// yields null.
        /// </summary>
        private XmlNode loadConfig(string profile_name)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs or entities named in the file are not fetched.
                doc.XmlResolver = null;
                // A relative name, so the file is looked up in the process's current directory.
                doc.Load("kioskbrowser.config");
                config = doc.SelectSingleNode("//config");

                profile = null;
                // Profiles without an id are skipped, and among duplicate ids the first in
                // document order wins.
                foreach (XmlNode node in doc.SelectNodes("//profile"))
                {
                    XmlAttribute id = node.Attributes["id"];
                    if (id != null && id.Value == profile_name)
                    {
                        profile = node;
                        break;
                    }
                }
                return profile;
            }
            catch (Exception ex)
            {
                log.Error("error reading kioskbrowser config: "+profile_name, ex);
            }
            
            return null;
        }

        /// <summary>
        /// Selects a child of the profile element by XPath and returns its text, or def when there
        /// is no profile or no such node; an empty element yields an empty string, not def.
        /// </summary>
        private string getProfileItem(string name, string def)
        {
            if (profile == null)
                return def;
            var node = profile.SelectSingleNode(name);
            if (node == null)
                return def;
            else
                return node.InnerText;
        }

        /// <summary>
        /// Parses the text form of the item and keeps def on any parse failure: a monitor element
        /// holding 2 gives 2, while one holding x or nothing gives def.
        /// </summary>
        private int getProfileItem(string name, int def)
        {
            string s = getProfileItem(name, def.ToString());
            int i = def;

            try
            {
                i = int.Parse(s);
            }
            catch (Exception)
            {
            }

            return i;
        }

        /// <summary>
        /// Same lookup as the string getProfileItem, but against the config element.
        /// </summary>
        private string getConfigItem(string name, string def)
        {
            if (config == null)
                return def;
            var node = config.SelectSingleNode(name);
            if (node == null)
                return def;
            else
                return node.InnerText;
        }

        public KioskBrowser()
        {
            InitializeComponent();

            string envType = Environment.Is64BitProcess ? "x64" : "x86";
            string chromiumWebBrowserVersion = string.Format("Chromium: {0}, CEF: {1}, CefSharp: {2}, Environment: {3}", Cef.ChromiumVersion, Cef.CefVersion, Cef.CefSharpVersion, envType);
            
            log.Info(chromiumWebBrowserVersion);

            var args = Environment.GetCommandLineArgs();

            string profile_name = "default";

            // args[0] is the program itself, so the first real argument names the profile.
            if (args.Length > 1)
                profile_name = args[1];

            profile = loadConfig(profile_name);
            // A missing profile is only logged; every lookup then returns its default, so the
            // browser opens about:blank on the primary screen.
            if (profile == null)
                log.Error("invalid config: " + profile_name);

            // Layout is suspended while the user drags a resize and redone once when it ends.
            ResizeBegin += (s, e) => { SuspendLayout(); };
            ResizeEnd += (s, e) => { ResumeLayout(true); };

            Load += OnLoad;

            // Applied in the constructor, before the form is first shown, so it opens already in
            // place.
            GoFullscreen(true, getProfileItem("monitor", 0));
        }

        void OnLoad(object sender, EventArgs e)
        {
            CreateBrowser();   
        }

        /// <summary>
        /// A second call removes and disposes the current browser before building a new one, so the
        /// panel holds one browser at a time.
        /// </summary>
        private void CreateBrowser()
        {
            if (browser != null && toolStripContainer.ContentPanel.Controls.Contains(browser))
            {
                toolStripContainer.ContentPanel.Controls.Remove(browser);
                browser.Dispose();
            }

            String url = getProfileItem("url", "about:blank");
            browser = new ChromiumWebBrowser(url) { Dock = DockStyle.Fill };
            toolStripContainer.ContentPanel.Controls.Add(browser);
            browser.GeolocationHandler = new GeolocationHandler();
            browser.FocusHandler = new FocusHandler();
            browser.MenuHandler = new MenuHandler();
            browser.DownloadHandler = new DownloadHandler();
            browser.LoadError += browser_LoadError;
            browser.ConsoleMessage += OnBrowserConsoleMessage;
        }

        void browser_LoadError(object sender, LoadErrorEventArgs e)
        {
            // A failed load of the main frame is redirected to the profile's error page, unless it
            // was cancelled or was the error page itself.
            String url = getProfileItem("error_url", "about:blank");
            // Skipping the error page's own failure stops a failing error page from being reloaded
            // over and over.
            if (!e.Frame.IsMain || e.ErrorCode == CefErrorCode.Aborted || e.FailedUrl == url)
                return;
            browser.Load(url);
   
        }

        /// <summary>
        /// Page console output goes to the log at info level.
        /// </summary>
        void OnBrowserConsoleMessage(object sender, ConsoleMessageEventArgs args)
        {
            log.Info(args.Message);
        }


        /// <summary>
        /// The browser is disposed before Cef.Shutdown ends CEF, and only then is the form closed.
        /// </summary>
        private void closeBrowser(object sender, EventArgs e)
        {
            browser.Dispose();
            Cef.Shutdown();
            Close();
        }

        /// <summary>
        /// Disposing the form also disposes its child controls, including the browser inside the
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A ToolStripContainer fills the form, and its ContentPanel is where CreateBrowser puts
        /// the browser; these sizes are only initial, since GoFullscreen then sets the bounds.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(KioskBrowser));
            this.toolStripContainer = new ToolStripContainer();
            this.toolStripContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            this.toolStripContainer.ContentPanel.Size = new Size(730, 465);
            this.toolStripContainer.Dock = DockStyle.Fill;
            this.toolStripContainer.Location = new Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new Size(730, 490);
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer";
            // 
            // KioskBrowser
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(730, 490);
            this.Controls.Add(this.toolStripContainer);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "KioskBrowser";
            this.Text = "SimpleBrowserForm";
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
