/* Stand-in for the Windows system calls SelleLin makes through DllImport: kernel32's
 * LoadLibrary/FreeLibrary (ComUtil.FindComsAsync) and uxtheme's SetWindowTheme (CustomControls).
 * Mono maps both DLL names to this library through SelleLin.dll.config (dllmap).
 * FTD2XX.DLL (the D2XX driver) counts as present: the FTD2XX_NET stand-in takes its place here,
 * so ComUtil lists the FTDI adapters named in FTD2XX_DEVICES.
 * Build: gcc -shared -fPIC -o libwinapi.so winapi.c -ldl */
#include <dlfcn.h>
#include <stdint.h>
#include <strings.h>

/* dlopen the named library (FTD2XX.DLL: this program itself); 0 when it is not found. */
void *LoadLibrary(const char *dllToLoad)
{
    if (dllToLoad && strcasecmp(dllToLoad, "FTD2XX.DLL") == 0)
        return dlopen(0, RTLD_NOW);
    return dllToLoad ? dlopen(dllToLoad, RTLD_NOW) : 0;
}

int FreeLibrary(void *hModule)
{
    return hModule ? dlclose(hModule) == 0 : 0;
}

/* There are no visual themes here: nothing to turn off, S_OK. */
int SetWindowTheme(void *hWnd, const uint16_t *pszSubAppName, const uint16_t *pszSubIdList)
{
    return 0;
}
