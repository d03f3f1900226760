/* Stand-in for the Windows system calls SelleLin makes through DllImport: kernel32's
 * LoadLibrary/FreeLibrary (ComUtil.FindComsAsync) and uxtheme's SetWindowTheme (CustomControls).
 * Mono maps both DLL names to this library through SelleLin.dll.config (dllmap).
 * Build: gcc -shared -fPIC -o libwinapi.so winapi.c -ldl */
#include <dlfcn.h>
#include <stdint.h>

/* dlopen the named library; 0 when it is not found. */
void *LoadLibrary(const char *dllToLoad)
{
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
