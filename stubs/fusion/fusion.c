/*
 * Stand-in for Windows' fusion.dll, for MDepends on Linux (built as libfusion.so beside MDepends.exe).
 * CreateAssemblyCache hands out an IAssemblyCache whose QueryAssemblyInfo looks an assembly up in
 * Mono's global assembly cache: GAC/NAME/VERSION__TOKEN/NAME.dll, where GAC is the folder that the
 * environment variable MDEPENDS_GAC names, else /usr/lib/mono/gac. Mono keeps mscorlib outside its GAC,
 * in the folder 4.5 beside it, so mscorlib is answered from there when the GAC has none.
 * Only the two calls that MDepends makes are there; the other slots of the vtable answer E_NOTIMPL.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef int32_t HRESULT;
typedef uint16_t WCHAR;

#define S_OK 0
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_NOT_SUFFICIENT_BUFFER ((HRESULT)0x8007007A)
#define HRESULT_FILE_NOT_FOUND ((HRESULT)0x80070002)

typedef struct
{
    uint32_t cbAssemblyInfo;
    uint32_t dwAssemblyFlags;
    uint64_t uliAssemblySizeInKB;
    WCHAR *pszCurrentAssemblyPathBuf;
    uint32_t cchBuf;
} ASSEMBLY_INFO;

typedef struct AssemblyCache AssemblyCache;

typedef struct
{
    HRESULT (*QueryInterface)(AssemblyCache *self, const void *iid, void **object);
    uint32_t (*AddRef)(AssemblyCache *self);
    uint32_t (*Release)(AssemblyCache *self);
    HRESULT (*UninstallAssembly)(AssemblyCache *self);
    HRESULT (*QueryAssemblyInfo)(AssemblyCache *self, uint32_t flags, const WCHAR *name, ASSEMBLY_INFO *info);
    HRESULT (*CreateAssemblyCacheItem)(AssemblyCache *self);
    HRESULT (*CreateAssemblyScavenger)(AssemblyCache *self);
    HRESULT (*InstallAssembly)(AssemblyCache *self);
} AssemblyCacheVtbl;

struct AssemblyCache
{
    const AssemblyCacheVtbl *vtbl;
};

static HRESULT QueryInterface(AssemblyCache *self, const void *iid, void **object)
{
    (void)iid;
    *object = self;
    return S_OK;
}

static uint32_t AddRef(AssemblyCache *self)
{
    (void)self;
    return 1;
}

static uint32_t Release(AssemblyCache *self)
{
    (void)self;
    return 1;
}

static HRESULT NotImplemented(AssemblyCache *self)
{
    (void)self;
    return E_NOTIMPL;
}

/* The value of "Key=" in a display name, or "" when the name has none. */
static void Attribute(const char *displayName, const char *key, char *value, size_t size)
{
    const char *found = strstr(displayName, key);
    size_t length = 0;
    value[0] = 0;
    if (found == NULL)
    {
        return;
    }
    found += strlen(key);
    while (found[length] != 0 && found[length] != ',' && found[length] != ' ' && length + 1 < size)
    {
        length++;
    }
    memcpy(value, found, length);
    value[length] = 0;
}

/* The GAC folder: MDEPENDS_GAC, else Mono's. */
static const char *GacFolder(void)
{
    const char *gac = getenv("MDEPENDS_GAC");
    return gac != NULL && gac[0] != 0 ? gac : "/usr/lib/mono/gac";
}

/* Finds GAC/NAME/VERSION__TOKEN/NAME.dll (any version when none is asked for); 1 when found. */
static int FindInGac(const char *name, const char *version, char *path, size_t size)
{
    char folder[1024];
    struct dirent *entry;
    struct stat info;
    int found = 0;
    DIR *dir;
    snprintf(folder, sizeof folder, "%s/%s", GacFolder(), name);
    dir = opendir(folder);
    if (dir == NULL)
    {
        return 0;
    }
    while (!found && (entry = readdir(dir)) != NULL)
    {
        const char *separator = strstr(entry->d_name, "__");
        if (separator == NULL || (version[0] != 0 && ((size_t)(separator - entry->d_name) != strlen(version)
                                                       || strncmp(entry->d_name, version, strlen(version)) != 0)))
        {
            continue;
        }
        snprintf(path, size, "%s/%s/%s.dll", folder, entry->d_name, name);
        found = stat(path, &info) == 0;
    }
    closedir(dir);
    return found;
}

/* Finds GAC/../4.5/mscorlib.dll when NAME is mscorlib; 1 when found. */
static int FindMscorlib(const char *name, char *path, size_t size)
{
    char beside[1024];
    char *found;
    if (strcmp(name, "mscorlib") != 0)
    {
        return 0;
    }
    snprintf(beside, sizeof beside, "%s/../4.5/mscorlib.dll", GacFolder());
    found = realpath(beside, NULL);
    if (found == NULL)
    {
        return 0;
    }
    snprintf(path, size, "%s", found);
    free(found);
    return 1;
}

static HRESULT QueryAssemblyInfo(AssemblyCache *self, uint32_t flags, const WCHAR *displayName, ASSEMBLY_INFO *info)
{
    char name[512], version[64], path[2048];
    size_t i, length;
    (void)self;
    (void)flags;
    if (displayName == NULL)
    {
        return E_INVALIDARG;
    }
    for (i = 0; displayName[i] != 0 && i + 1 < sizeof name; i++)
    {
        name[i] = displayName[i] < 128 ? (char)displayName[i] : '?';
    }
    name[i] = 0;
    Attribute(name, "Version=", version, sizeof version);
    name[strcspn(name, ", ")] = 0;
    if (!FindInGac(name, version, path, sizeof path) && !FindMscorlib(name, path, sizeof path))
    {
        return HRESULT_FILE_NOT_FOUND;
    }
    if (info == NULL || info->pszCurrentAssemblyPathBuf == NULL)
    {
        return S_OK;
    }
    length = strlen(path);
    if (length + 1 > info->cchBuf)
    {
        info->cchBuf = (uint32_t)(length + 1);
        return E_NOT_SUFFICIENT_BUFFER;
    }
    for (i = 0; i <= length; i++)
    {
        info->pszCurrentAssemblyPathBuf[i] = (WCHAR)(unsigned char)path[i];
    }
    info->cchBuf = (uint32_t)(length + 1);
    return S_OK;
}

static const AssemblyCacheVtbl vtbl =
{
    QueryInterface, AddRef, Release, NotImplemented, QueryAssemblyInfo, NotImplemented, NotImplemented, NotImplemented
};

static AssemblyCache cache = { &vtbl };

HRESULT CreateAssemblyCache(AssemblyCache **assemblyCache, uint32_t reserved)
{
    (void)reserved;
    *assemblyCache = &cache;
    return S_OK;
}
