using CefSharp.Example.Proxy;

namespace CefSharp.Example
{
    public static class CefExample
    {
        /// <summary>
        /// Initialises the engine, handing it the system proxy as command line switches.
        /// The PreConfig kinds leave the engine to its own proxy lookup.
        /// </summary>
        public static void Init()
        {
            var settings = new CefSettings();
            var proxy = ProxyConfig.GetProxyInformation();
            switch (proxy.AccessType)
            {
                case InternetOpenType.Direct:
                    settings.CefCommandLineArgs.Add("no-proxy-server", "1");
                    break;
                case InternetOpenType.Proxy:
                    settings.CefCommandLineArgs.Add("proxy-server", proxy.ProxyAddress);
                    if (!string.IsNullOrEmpty(proxy.ProxyBypass))
                        settings.CefCommandLineArgs.Add("proxy-bypass-list", proxy.ProxyBypass);
                    break;
            }
            Cef.Initialize(settings);
        }
    }
}
