namespace CefSharp.Example.Proxy
{
    /// <summary>
    /// Defines the method used to determine if a proxy is in use
    /// </summary>
    public enum InternetOpenType
    {
        /// <summary>
        /// Values mirror the native INTERNET_OPEN_TYPE constants, and there is no 2.
        /// </summary>
        PreConfig =  0,
        Direct = 1,
        Proxy = 3,
        PreConfigWithNoAutoProxy = 4
    }
}
