/*
 * Stands in for Windows' Shlwapi.dll AssocQueryString, the one call CAWebBrowserHost.exe (005_CalriVan WebHost)
 * makes: which executable opens "http" links. Mono maps the DllImport "Shlwapi.dll" to this library through the
 * dllmap in CAWebBrowserHost.exe.config.
 * The answer is the program named by the BROWSER variable (its first ':'-separated entry), else the machine's
 * x-www-browser setting (Debian alternatives), else xdg-open; a bare name is looked up on PATH.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define ASSOCSTR_EXECUTABLE 2
#define S_OK 0u
#define S_FALSE 1u
#define E_POINTER 0x80004003u
#define HRESULT_NO_ASSOCIATION 0x80070483u /* HRESULT_FROM_WIN32(ERROR_NO_ASSOCIATION) */

/* Writes the full path of an executable program called name (up to len bytes) into path; returns 1 if found. */
static int find_program(const char *name, size_t len, char *path, size_t size)
{
    if (len == 0 || len >= size)
        return 0;
    if (memchr(name, '/', len) != NULL) {
        snprintf(path, size, "%.*s", (int)len, name);
        return access(path, X_OK) == 0;
    }
    const char *dirs = getenv("PATH");
    while (dirs != NULL && *dirs != '\0') {
        const char *end = strchr(dirs, ':');
        size_t dirlen = end != NULL ? (size_t)(end - dirs) : strlen(dirs);
        if (dirlen > 0 && (size_t)snprintf(path, size, "%.*s/%.*s", (int)dirlen, dirs, (int)len, name) < size
            && access(path, X_OK) == 0)
            return 1;
        dirs = end != NULL ? end + 1 : NULL;
    }
    return 0;
}

uint32_t AssocQueryString(int flags, int str, const char *pszAssoc, const char *pszExtra, char *pszOut, uint32_t *pcchOut)
{
    char path[4096];
    const char *browser = getenv("BROWSER");
    int found = 0;

    (void)flags;
    (void)pszExtra;
    if (str != ASSOCSTR_EXECUTABLE || pszAssoc == NULL || pcchOut == NULL
        || (strcasecmp(pszAssoc, "http") != 0 && strcasecmp(pszAssoc, "https") != 0))
        return HRESULT_NO_ASSOCIATION;

    if (browser != NULL)
        found = find_program(browser, strcspn(browser, ":"), path, sizeof path);
    if (!found)
        found = find_program("x-www-browser", 13, path, sizeof path) || find_program("xdg-open", 8, path, sizeof path);
    if (!found)
        return HRESULT_NO_ASSOCIATION;

    uint32_t needed = (uint32_t)strlen(path) + 1;
    if (pszOut == NULL) {
        *pcchOut = needed;
        return S_FALSE;
    }
    if (*pcchOut < needed) {
        *pcchOut = needed;
        return E_POINTER;
    }
    memcpy(pszOut, path, needed);
    *pcchOut = needed;
    return S_OK;
}
