/*
 * Geolocation callbacks: every permission request is answered with true, whatever the page or
 * request id; cancellations are ignored.
 */
using CefSharp;

namespace JalteTor.KioskBrowser
{
    internal class GeolocationHandler : IGeolocationHandler
    {
        public bool OnRequestGeolocationPermission(IWebBrowser browser, string requestingUrl, int requestId)
        {
            return true;
        }

        public void OnCancelGeolocationPermission(IWebBrowser browser, string requestingUrl, int requestId)
        { }
    }
}
