using System.Runtime.InteropServices;

namespace CefSharp.Example.Proxy
{
    /// <summary>
    /// Internet Proxy Information(http://msdn.microsoft.com/en-us/library/aa383996(v=vs.85).aspx)
    /// REF: http://social.msdn.microsoft.com/forums/vstudio/en-US/b631f77d-98de-4987-adc5-f236506502cc/invoke-the-function-with-transfer-of-structural-parameter-to-the-dll-and-vice-versa?forum=csharpgeneral
    /// REF: http://social.msdn.microsoft.com/Forums/en-US/3b09963b-7244-42c6-81bf-cc4e3c9740e2/
    /// The above links were the only ones I could find that sort of described how to marshal "out" a Struct as a Parameter.
    /// The C++ sample used Structs as parameters quite a bit, but I was never able to find clear examples (let alone documentation) to shed some light on it.
    /// A lot of examples used raw IntPtrs, but those require some additional work (Marshalling out to the Struct anyway, for example),
    /// I would recommend this way for at latest 4.0 as it seems to be the most "clean" way to do it, plus as you can see from the linked thread,
    /// there IS at least some relevant documentation, and some of them are even semi-official teams or employees.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct InternetProxyInfo
    {
        /// <summary>
        /// INTERNET_OPEN_TYPE_PRECONFIG  0x00000
        /// Retrieves the proxy or direct configuration from the registry.
        /// 
        /// INTERNET_OPEN_TYPE_DIRECT     0x00000001
        /// Resolves all host names locally.
        /// 
        /// INTERNET_OPEN_TYPE_PROXY      0x00000003
        /// Passes requests to the proxy unless a proxy bypass list is supplied and the name being resolved bypasses the proxy.In this case, the function requests the host name directly.If Internet Explorer version 8 (or its dlls) is not installed, this value results in a behavior identical to INTERNET_OPEN_TYPE_PRECONFIG.
        /// 
        /// INTERNET_OPEN_TYPE_PRECONFIG_WITH_NO_AUTOPROXY 0x00000004
        /// Retrieves the proxy or direct configuration from the registry and prevents the use of a startup Microsoft JScript or Internet setup (INS) file.The set of INS registry modifications to the operating system.Three files can be used to specify proxies and other network configuration values: Proxycfg.exe and Netsh.exe are examples.The registry redirection is set by selecting Automatically Detect Configuration Settings on the Internet Options Control Panel Connection tab (on the LAN settings list).The group policy INS redirection launches the same auto-proxy URL for all computers affected by it irrespective of network configuration: see Connection Tab of Internet Options.Does not apply to Microsoft Windows 2000.
        /// </summary>
        public InternetOpenType AccessType;

        /// <summary>
        /// The proxy server list. If accessType does not specify INTERNET_OPEN_TYPE_PROXY, check the registry for proxy information.
        /// </summary>
        public string ProxyAddress;

        /// <summary>
        /// The proxy Bypass list. If accessType does not specify INTERNET_OPEN_TYPE_PROXY, check the registry for proxy information.
        /// </summary>
        public string ProxyBypass;
    }
}
