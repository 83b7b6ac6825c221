/*
 * Stand-in for the Windows registry calls of advapi32.dll that 003_App's RegistryNative declares and its
 * Handle class calls (RegOpenKeyEx, RegCreateKeyEx, RegDeleteKey, RegDeleteKeyEx, RegQueryValueEx,
 * RegSetValueEx, RegCloseKey), and those of stubs/LogicNP.CryptoLicensing's registry storage (RegDeleteValue
 * too), so the registry code runs under Mono. Keys are folders and values are files under a root folder:
 * $ADVAPI32_REGISTRY_ROOT, else $HOME/.advapi32-registry, else /tmp/advapi32-registry. A value file is named
 * "=" + value name ("=" alone is the default value) and holds its 4-byte type followed by the data. There is
 * one view (WOW64 view bits are ignored) and names are case-sensitive. Built by 003_App/App.csproj with gcc;
 * mapped in by App.dll.config and LogicNP.CryptoLicensing.dll.config.
 */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234

typedef struct { char *path; } key_t_;

static const char *roots[] = { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS",
    "HKEY_PERFORMANCE_DATA", "HKEY_CURRENT_CONFIG" };

static void root_dir(char *out, size_t n)
{
    const char *r = getenv("ADVAPI32_REGISTRY_ROOT"), *home = getenv("HOME");
    if (r && *r) snprintf(out, n, "%s", r);
    else if (home && *home) snprintf(out, n, "%s/.advapi32-registry", home);
    else snprintf(out, n, "/tmp/advapi32-registry");
}

/* Folder of a key handle: predefined roots are 0x80000000.. (sign-extended on 64-bit), others are ours. */
static int key_dir(intptr_t h, char *out, size_t n)
{
    uint32_t low = (uint32_t)h;
    if ((h == (intptr_t)(int32_t)low || h == (intptr_t)low) && low >= 0x80000000u && low <= 0x80000005u) {
        char root[2048];
        root_dir(root, sizeof root);
        snprintf(out, n, "%s/%s", root, roots[low - 0x80000000u]);
        return 1;
    }
    if (h == 0 || h == -1) return 0;
    snprintf(out, n, "%s", ((key_t_ *)h)->path);
    return 1;
}

static void join(char *out, size_t n, const char *dir, const char *sub)
{
    size_t i;
    snprintf(out, n, "%s/%s", dir, sub ? sub : "");
    for (i = strlen(dir); out[i]; i++) if (out[i] == '\\') out[i] = '/';
    while ((i = strlen(out)) > 1 && out[i - 1] == '/') out[i - 1] = 0;
}

static int is_dir(const char *p) { struct stat s; return stat(p, &s) == 0 && S_ISDIR(s.st_mode); }

static int mkdirs(const char *p)
{
    char tmp[4096], *c;
    snprintf(tmp, sizeof tmp, "%s", p);
    for (c = tmp + 1; *c; c++)
        if (*c == '/') { *c = 0; if (mkdir(tmp, 0700) != 0 && errno != EEXIST) return -1; *c = '/'; }
    return mkdir(tmp, 0700) != 0 && errno != EEXIST ? -1 : 0;
}

static intptr_t new_key(const char *path)
{
    key_t_ *k = malloc(sizeof *k);
    k->path = strdup(path);
    return (intptr_t)k;
}

int RegCloseKey(intptr_t h)
{
    uint32_t low = (uint32_t)h;
    if (low >= 0x80000000u && low <= 0x800000FFu) return ERROR_SUCCESS;
    if (h == 0 || h == -1) return ERROR_INVALID_HANDLE;
    free(((key_t_ *)h)->path);
    free((key_t_ *)h);
    return ERROR_SUCCESS;
}

int RegOpenKeyEx(intptr_t h, const char *sub, int options, int sam, intptr_t *result)
{
    char dir[4096], path[4096];
    *result = 0;
    if (!key_dir(h, dir, sizeof dir)) return ERROR_INVALID_HANDLE;
    join(path, sizeof path, dir, sub);
    if (!is_dir(path)) return ERROR_FILE_NOT_FOUND;
    *result = new_key(path);
    return ERROR_SUCCESS;
}

int RegCreateKeyEx(intptr_t h, const char *sub, int reserved, const char *cls, int options, int sam, void *sa,
    intptr_t *result, int *disposition)
{
    char dir[4096], path[4096];
    int existed;
    *result = 0;
    if (!key_dir(h, dir, sizeof dir)) return ERROR_INVALID_HANDLE;
    join(path, sizeof path, dir, sub);
    existed = is_dir(path);
    if (!existed && mkdirs(path) != 0) return ERROR_ACCESS_DENIED;
    if (disposition) *disposition = existed ? 2 : 1;
    *result = new_key(path);
    return ERROR_SUCCESS;
}

/* Deletes a key with no subkeys, and its values; a key that still has subkeys is refused as on Windows. */
int RegDeleteKeyEx(intptr_t h, const char *sub, int sam, int reserved)
{
    char dir[4096], path[4096], file[4096];
    struct dirent *e;
    DIR *d;
    if (!key_dir(h, dir, sizeof dir)) return ERROR_INVALID_HANDLE;
    join(path, sizeof path, dir, sub);
    if (!sub || !*sub || !is_dir(path)) return ERROR_FILE_NOT_FOUND;
    if (!(d = opendir(path))) return ERROR_ACCESS_DENIED;
    while ((e = readdir(d)))
        if (e->d_name[0] != '.' && e->d_name[0] != '=') { closedir(d); return ERROR_ACCESS_DENIED; }
    rewinddir(d);
    while ((e = readdir(d)))
        if (e->d_name[0] == '=' && snprintf(file, sizeof file, "%s/%s", path, e->d_name) > 0) unlink(file);
    closedir(d);
    return rmdir(path) == 0 ? ERROR_SUCCESS : ERROR_ACCESS_DENIED;
}

int RegDeleteKey(intptr_t h, const char *sub) { return RegDeleteKeyEx(h, sub, 0, 0); }

static void value_file(char *out, size_t n, const char *dir, const char *name)
{
    snprintf(out, n, "%s/=%s", dir, name ? name : "");
}

int RegQueryValueEx(intptr_t h, const char *name, int *reserved, int *type, unsigned char *data, int *cb)
{
    char dir[4096], file[4096];
    unsigned char buf[65536 + 4];
    size_t n;
    FILE *f;
    if (!key_dir(h, dir, sizeof dir)) return ERROR_INVALID_HANDLE;
    value_file(file, sizeof file, dir, name);
    if (!(f = fopen(file, "rb"))) return ERROR_FILE_NOT_FOUND;
    n = fread(buf, 1, sizeof buf, f);
    fclose(f);
    if (n < 4) return ERROR_FILE_NOT_FOUND;
    if (type) memcpy(type, buf, 4);
    if (data && cb && *cb < (int)(n - 4)) { *cb = (int)(n - 4); return ERROR_MORE_DATA; }
    if (data) memcpy(data, buf + 4, n - 4);
    if (cb) *cb = (int)(n - 4);
    return ERROR_SUCCESS;
}

int RegSetValueEx(intptr_t h, const char *name, int reserved, int type, const unsigned char *data, int cb)
{
    char dir[4096], file[4096];
    FILE *f;
    if (!key_dir(h, dir, sizeof dir)) return ERROR_INVALID_HANDLE;
    if (!is_dir(dir)) return ERROR_FILE_NOT_FOUND;
    value_file(file, sizeof file, dir, name);
    if (!(f = fopen(file, "wb"))) return ERROR_ACCESS_DENIED;
    fwrite(&type, 1, 4, f);
    if (cb > 0) fwrite(data, 1, (size_t)cb, f);
    fclose(f);
    return ERROR_SUCCESS;
}

int RegDeleteValue(intptr_t h, const char *name)
{
    char dir[4096], file[4096];
    if (!key_dir(h, dir, sizeof dir)) return ERROR_INVALID_HANDLE;
    value_file(file, sizeof file, dir, name);
    return unlink(file) == 0 ? ERROR_SUCCESS : ERROR_FILE_NOT_FOUND;
}
