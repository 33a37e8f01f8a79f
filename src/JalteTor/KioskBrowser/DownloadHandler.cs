/*
 * Download callbacks: each is answered with false, and the first also with an empty save path and
 * no dialog, whatever the download item holds.
 */
using CefSharp;
using LogAdapter;

namespace JalteTor.KioskBrowser
{
    public class DownloadHandler : IDownloadHandler
    {
        bool IDownloadHandler.OnBeforeDownload(DownloadItem downloadItem, out string downloadPath, out bool showDialog)
        {
            showDialog = false;
            downloadPath = "";
            return false;
        }

        bool IDownloadHandler.OnDownloadUpdated(DownloadItem downloadItem)
        {
            return false;
        }
    }
}
