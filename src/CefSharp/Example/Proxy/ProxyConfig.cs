using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace CefSharp.Example.Proxy
{
    /// <summary>
    /// Used to determine proxy configuration
    /// </summary>
    public class ProxyConfig
    {
        /// <summary>
        /// Option determines whether to query for proxy configuration
        /// </summary>
        private const uint InternetOptionProxy = 38;

        /// <summary>
        /// Queries proxy configuration using the InternetQueryOption
        /// </summary>
        /// <param name="hInternet"></param>
        /// <param name="dwOption"></param>
        /// <param name="lpBuffer"></param>
        /// <param name="lpdwBufferLength"></param>
        /// <returns>
        /// true if successful, false otherwise
        /// </returns>
        /// <remarks>
        /// REF: http://msdn.microsoft.com/en-us/library/windows/desktop/aa385103(v=vs.85).aspx
        /// </remarks>
        [DllImport("wininet.dll", CharSet =  CharSet.Auto, EntryPoint = "InternetQueryOption", SetLastError = true)]
        private static extern bool InternetQueryOption(IntPtr hInternet, uint dwOption, IntPtr lpBuffer, ref int lpdwBufferLength);

        public static InternetProxyInfo GetProxyInformation()
        { 
            //Start off by querying the buffer length required to retrieve proxy information
            int bufferLength = 0;
            // This call passes no buffer. Its result is ignored, and only the required size it
            // writes into bufferLength is used.
            InternetQueryOption(IntPtr.Zero, InternetOptionProxy, IntPtr.Zero, ref bufferLength);

            var buffer = IntPtr.Zero;
            try
            {

                // The allocation is inside the try, so the finally frees it even if the second
                // query or the copy throws.
                buffer = Marshal.AllocHGlobal(bufferLength);

                if (!InternetQueryOption(IntPtr.Zero, InternetOptionProxy, buffer, ref bufferLength))
                {
                    // A Win32Exception with no arguments reads the last Win32 error, which
                    // SetLastError = true preserves.
                    throw new Win32Exception();
                }
                
                // The native strings point into buffer, so they must be copied into managed
                // strings here, before the finally frees it.
                return (InternetProxyInfo)Marshal.PtrToStructure(buffer, typeof(InternetProxyInfo));

            }
            finally
            {
                //Ensure we release proxy information buffer
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }
    }
}
