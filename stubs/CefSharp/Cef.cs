// Plain stand-in for CefSharp (the Chromium engine, Windows-only and not served here): only the
// members the kiosk calls. It keeps the settings it is initialised with and renders nothing.
using System;
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>
    /// Unlike CefSharp, where these report the engine's real versions, the stub returns a fixed
    /// string for each.
    /// </summary>
    public static class Cef
    {
        internal static CefSettings Settings = new CefSettings();

        public static string ChromiumVersion { get { return "stand-in"; } }
        public static string CefVersion { get { return "stand-in"; } }
        public static string CefSharpVersion { get { return "stand-in"; } }

        /// <summary>
        /// The stub only stores the settings and returns true. CefSharp instead starts the Chromium
        /// engine with them.
        /// </summary>
        public static bool Initialize(CefSettings settings)
        {
            Settings = settings;
            return true;
        }

        /// <summary>
        /// Empty here, whereas CefSharp's Shutdown stops the engine.
        /// </summary>
        public static void Shutdown()
        {
        }
    }

    public class CefSettings
    {
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public interface IWebBrowser
    {
    }

    public class DownloadItem
    {
    }

    public interface IDownloadHandler
    {
        bool OnBeforeDownload(DownloadItem downloadItem, out string downloadPath, out bool showDialog);
        bool OnDownloadUpdated(DownloadItem downloadItem);
    }

    public enum CefFocusSource
    {
        FocusedByNavigation,
        FocusedBySystem
    }

    public interface IFocusHandler
    {
        void OnGotFocus();
        bool OnSetFocus(CefFocusSource source);
        void OnTakeFocus(bool next);
    }

    public interface IGeolocationHandler
    {
        bool OnRequestGeolocationPermission(IWebBrowser browser, string requestingUrl, int requestId);
        void OnCancelGeolocationPermission(IWebBrowser browser, string requestingUrl, int requestId);
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuHandler
    {
        bool OnBeforeContextMenu(IWebBrowser browser, IContextMenuParams parameters);
    }

    public interface IFrame
    {
        bool IsMain { get; }
    }

    public enum CefErrorCode
    {
        Failed = -2,
        Aborted = -3
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IFrame frame, CefErrorCode errorCode, string failedUrl)
        {
            Frame = frame;
            ErrorCode = errorCode;
            FailedUrl = failedUrl;
        }

        public IFrame Frame { get; private set; }
        public CefErrorCode ErrorCode { get; private set; }
        public string FailedUrl { get; private set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
