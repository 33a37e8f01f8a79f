/*
 * Focus callbacks: every request to set focus is answered with true; other focus events do
 * nothing.
 */
using CefSharp;

namespace JalteTor.KioskBrowser
{
    internal class FocusHandler : IFocusHandler
    {
        public void OnGotFocus()
        {
        }

        public bool OnSetFocus(CefSharp.CefFocusSource source)
        {
            return true;
        }

        public void OnTakeFocus(bool next)
        { }
    }
}
