/* Small native replacement for Windows' wininet.dll, built into libwininet.so beside
   KioskBrowser.exe. InternetQueryOption answers INTERNET_OPTION_PROXY (38) with an
   INTERNET_PROXY_INFO whose strings follow it in the same buffer: the proxy from http_proxy
   (INTERNET_OPEN_TYPE_PROXY, bypass from no_proxy), INTERNET_OPEN_TYPE_DIRECT when it is unset. */
#include <stdlib.h>
#include <string.h>

typedef struct
{
    int dwAccessType;
    char *lpszProxy;
    char *lpszProxyBypass;
} INTERNET_PROXY_INFO;

int InternetQueryOption(void *hInternet, unsigned int dwOption, void *lpBuffer, int *lpdwBufferLength)
{
    const char *proxy = getenv("http_proxy");
    const char *bypass = getenv("no_proxy");
    INTERNET_PROXY_INFO *info = lpBuffer;
    size_t needed = sizeof(INTERNET_PROXY_INFO);

    if (dwOption != 38)
        return 0;
    if (proxy == NULL || *proxy == '\0')
        proxy = bypass = NULL;
    if (proxy != NULL)
        needed += strlen(proxy) + 1;
    if (bypass != NULL)
        needed += strlen(bypass) + 1;
    if (lpBuffer == NULL || *lpdwBufferLength < (int)needed)
    {
        *lpdwBufferLength = (int)needed;
        return 0;
    }

    memset(info, 0, sizeof(INTERNET_PROXY_INFO));
    info->dwAccessType = proxy != NULL ? 3 : 1;
    char *next = (char *)(info + 1);
    if (proxy != NULL)
        next = stpcpy(info->lpszProxy = next, proxy) + 1;
    if (bypass != NULL)
        stpcpy(info->lpszProxyBypass = next, bypass);
    *lpdwBufferLength = (int)needed;
    return 1;
}
