using CefSharp;

namespace JalteTor.KioskBrowser
{
    /// <summary>
    /// Inhibit the default context menu
    /// </summary>
    internal class MenuHandler : IMenuHandler
    {
        /// <summary>
        /// Returning false suppresses the context menu on every page and click.
        /// </summary>
        public bool OnBeforeContextMenu(IWebBrowser browser, IContextMenuParams parameters)
        {
            return false;
        }
    }
}
