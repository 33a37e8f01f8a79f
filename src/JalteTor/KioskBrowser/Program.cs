/*
 * Initializes CEF through CefExample.Init, then runs the kiosk form's message loop on an STA
 * thread.
 */
using System;
using CefSharp.Example;
using System.Windows.Forms;

namespace JalteTor.KioskBrowser
{
    class Program
    {
        [STAThread]
        static void Main()
        {
            CefExample.Init();
            Application.Run(new KioskBrowser());

        }
    }
}
