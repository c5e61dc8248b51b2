/*
 * STAND-IN for the Windows API functions that QuabeVex.COBOL.Runtime imports from kernel32.dll,
 * user32.dll and mpr.dll (the called functions only), built by gcc as libwin32.so during the test
 * build; QuabeVex.COBOL.Runtime.dll.config maps the three DLLs to it under Mono. Each function does
 * its work with Linux calls. A Win32 error code is left in errno, which Mono hands to
 * Marshal.GetLastWin32Error. Paths may be written the Windows way: '\' reads as '/' and a leading
 * drive letter is dropped, as MONO_IOMAP does. A library named "x.dll" (or "x" with no extension)
 * is looked for as "x.so", in the current folder, this library's folder (which stands for the
 * system folder), the PATH, then where dlopen looks.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <link.h>
#include <mntent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <sys/vfs.h>
#include <time.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_NOT_READY 21
#define ERROR_GEN_FAILURE 31
#define ERROR_BAD_NETPATH 53
#define ERROR_FILE_EXISTS 80
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127
#define ERROR_MORE_DATA 234
#define ERROR_NOT_CONNECTED 2250

#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_FIXED 3
#define DRIVE_REMOTE 4
#define DRIVE_CDROM 5
#define DRIVE_RAMDISK 6

static int win32_error(int e, int not_found)
{
    switch (e) {
    case ENOENT: return not_found;
    case ENOTDIR: return ERROR_PATH_NOT_FOUND;
    case EACCES: case EPERM: return ERROR_ACCESS_DENIED;
    case EEXIST: return ERROR_FILE_EXISTS;
    case ENOMEDIUM: return ERROR_NOT_READY;
    case ESTALE: case EHOSTDOWN: case EHOSTUNREACH: return ERROR_BAD_NETPATH;
    case EINVAL: return ERROR_INVALID_PARAMETER;
    default: return ERROR_GEN_FAILURE;
    }
}

/* A Windows path as a Linux one. */
static const char *unix_path(const char *path, char *out)
{
    if (isalpha((unsigned char)path[0]) && path[1] == ':')
        path += 2;
    snprintf(out, PATH_MAX, "%s", *path ? path : "/");
    for (char *p = out; *p; p++)
        if (*p == '\\')
            *p = '/';
    return out;
}

/* The file's full path (links kept), looked for as Windows looks for a program or library. */
static int find_file(const char *name, char *out)
{
    char dirs[8192], own[PATH_MAX] = ".", cwd[PATH_MAX] = "";
    Dl_info info;
    if (!getcwd(cwd, sizeof cwd))
        strcpy(cwd, ".");
    if (strchr(name, '/')) {
        snprintf(out, PATH_MAX, "%s%s%s", name[0] == '/' ? "" : cwd, name[0] == '/' ? "" : "/", name);
        return access(out, F_OK) == 0;
    }
    if (dladdr((void *)find_file, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
        snprintf(own, sizeof own, "%.*s", (int)(strrchr(info.dli_fname, '/') - info.dli_fname), info.dli_fname);
    const char *path = getenv("PATH");
    snprintf(dirs, sizeof dirs, "%s:%s:%s", cwd, own, path ? path : "");
    for (char *save, *dir = strtok_r(dirs, ":", &save); dir; dir = strtok_r(NULL, ":", &save)) {
        snprintf(out, PATH_MAX, "%s%s%s/%s", dir[0] == '/' ? "" : cwd, dir[0] == '/' ? "" : "/", dir, name);
        if (access(out, F_OK) == 0)
            return 1;
    }
    return 0;
}

/* A library name as its Linux file name: x.dll and x become x.so. */
static const char *library_name(const char *name, char *out)
{
    unix_path(name, out);
    size_t length = strlen(out);
    const char *base = strrchr(out, '/') ? strrchr(out, '/') + 1 : out;
    if (length > 4 && strcasecmp(out + length - 4, ".dll") == 0)
        strcpy(out + length - 4, ".so");
    else if (!strchr(base, '.') && length + 3 < PATH_MAX)
        strcat(out, ".so");
    return out;
}

static void *open_library(const char *name, int flags)
{
    char file[PATH_MAX], full[PATH_MAX];
    library_name(name, file);
    void *module = dlopen(find_file(file, full) ? full : file, flags);
    if (!module)
        errno = ERROR_MOD_NOT_FOUND;
    return module;
}

int GetStdHandle(int std_handle)
{
    if (std_handle >= -12 && std_handle <= -10)
        return -10 - std_handle;
    errno = ERROR_INVALID_HANDLE;
    return -1;
}

int GetFileType(int handle)
{
    struct stat st;
    if (fstat(handle, &st) != 0) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    if (S_ISFIFO(st.st_mode) || S_ISSOCK(st.st_mode))
        return 3;
    return S_ISCHR(st.st_mode) ? 2 : 1;
}

uint64_t GetTickCount64(void)
{
    struct timespec now;
    clock_gettime(CLOCK_BOOTTIME, &now);
    return (uint64_t)now.tv_sec * 1000 + now.tv_nsec / 1000000;
}

unsigned int SetErrorMode(unsigned int mode)
{
    static unsigned int error_mode;
    unsigned int previous = error_mode;
    error_mode = mode;
    return previous;
}

void *LoadLibraryA(const char *name)
{
    return open_library(name, RTLD_NOW);
}

void *LoadLibraryExA(const char *name, void *file, unsigned int flags)
{
    return open_library(name, RTLD_NOW);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}

/* Only the module's own symbols count, as only its own exports do on Windows. */
void *GetProcAddress(void *module, const char *name)
{
    struct link_map *map, *owner;
    Dl_info info;
    void *address = dlsym(module, name);
    if (!address || dlinfo(module, RTLD_DI_LINKMAP, &map) != 0
        || !dladdr1(address, &info, (void **)&owner, RTLD_DL_LINKMAP) || owner != map) {
        errno = ERROR_PROC_NOT_FOUND;
        return NULL;
    }
    return address;
}

/* A loaded module without its load count raised; the program itself for NULL. */
void *GetModuleHandleA(const char *name)
{
    void *module = name ? open_library(name, RTLD_LAZY | RTLD_NOLOAD) : dlopen(NULL, RTLD_LAZY);
    if (module)
        dlclose(module);
    return module;
}

unsigned int GetModuleFileNameA(void *module, char *buffer, unsigned int size)
{
    char file[PATH_MAX] = "";
    struct link_map *map;
    if (module && dlinfo(module, RTLD_DI_LINKMAP, &map) == 0 && map->l_name[0])
        snprintf(file, sizeof file, "%s", map->l_name);
    else {
        ssize_t length = readlink("/proc/self/exe", file, sizeof file - 1);
        file[length > 0 ? length : 0] = 0;
    }
    if (size == 0)
        return 0;
    snprintf(buffer, size, "%s", file);
    if (strlen(file) >= size) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return size;
    }
    return strlen(file);
}

unsigned int SearchPathA(const char *path, const char *file_name, const char *extension,
                         unsigned int size, char *buffer, char **file_part)
{
    char name[PATH_MAX], full[PATH_MAX];
    if (!find_file(unix_path(file_name, name), full)) {
        errno = ERROR_FILE_NOT_FOUND;
        return 0;
    }
    size_t length = strlen(full);
    if (length >= size)
        return length + 1;
    strcpy(buffer, full);
    if (file_part)
        *file_part = strrchr(buffer, '/') + 1;
    return length;
}

void *CreateFileA(const char *name, unsigned int access, unsigned int share, void *security,
                  unsigned int disposition, unsigned int flags, void *template_file)
{
    static const int creation[] = { 0, O_CREAT | O_EXCL, O_CREAT | O_TRUNC, 0, O_CREAT, O_TRUNC };
    char file[PATH_MAX];
    int write = access & (2 | 0x40000000), read = access & (1 | 0x80000000);
    if (disposition < 1 || disposition > 5) {
        errno = ERROR_INVALID_PARAMETER;
        return (void *)(intptr_t)-1;
    }
    int fd = open(unix_path(name, file), (write ? (read ? O_RDWR : O_WRONLY) : O_RDONLY) | creation[disposition], 0666);
    if (fd < 0) {
        errno = win32_error(errno, ERROR_FILE_NOT_FOUND);
        return (void *)(intptr_t)-1;
    }
    return (void *)(intptr_t)fd;
}

int GetDiskFreeSpaceExA(const char *directory, uint64_t *available, uint64_t *total, uint64_t *free_bytes)
{
    char path[PATH_MAX];
    struct statvfs st;
    if (statvfs(unix_path(directory, path), &st) != 0) {
        errno = win32_error(errno, ERROR_PATH_NOT_FOUND);
        return 0;
    }
    if (available)
        *available = (uint64_t)st.f_bavail * st.f_frsize;
    if (total)
        *total = (uint64_t)st.f_blocks * st.f_frsize;
    if (free_bytes)
        *free_bytes = (uint64_t)st.f_bfree * st.f_frsize;
    return 1;
}

int GetDriveTypeA(const char *root)
{
    char path[PATH_MAX];
    struct statfs st;
    if (statfs(unix_path(root, path), &st) != 0)
        return DRIVE_NO_ROOT_DIR;
    switch ((unsigned long)st.f_type) {
    case 0x6969: case 0x517B: case 0xFF534D42: case 0xFE534D42: case 0x01021997: case 0x564C:
    case 0x73757245: case 0x5346414F:
        return DRIVE_REMOTE; /* NFS, SMB, CIFS, SMB2, 9P, NCP, Coda, AFS */
    case 0x9660: case 0x15013346:
        return DRIVE_CDROM; /* ISO 9660, UDF */
    case 0x01021994: case 0x858458F6:
        return DRIVE_RAMDISK; /* tmpfs, ramfs */
    default:
        return DRIVE_FIXED;
    }
}

/* The mount that holds the path: its source and file system type. */
static int find_mount(const char *path, char *source, char *type)
{
    char full[PATH_MAX];
    size_t best = 0;
    if (!realpath(path, full))
        return 0;
    FILE *mounts = setmntent("/proc/self/mounts", "r");
    for (struct mntent *m; mounts && (m = getmntent(mounts));) {
        size_t length = strlen(m->mnt_dir);
        if (strncmp(full, m->mnt_dir, length) == 0 && (full[length] == '/' || !full[length] || length == 1)
            && length >= best) {
            best = length;
            snprintf(source, PATH_MAX, "%s", m->mnt_fsname);
            snprintf(type, 64, "%s", m->mnt_type);
        }
    }
    if (mounts)
        endmntent(mounts);
    return best > 0;
}

int GetVolumeInformationA(const char *root, char *volume_name, unsigned int volume_name_size,
                          unsigned int *serial, unsigned int *max_component, unsigned int *flags,
                          char *file_system, unsigned int file_system_size)
{
    char path[PATH_MAX], source[PATH_MAX], type[64];
    struct statvfs st;
    if (statvfs(unix_path(root, path), &st) != 0 || !find_mount(path, source, type)) {
        errno = win32_error(errno, ERROR_PATH_NOT_FOUND);
        return 0;
    }
    /* Windows names: NTFS and CDFS; any other file system by its Linux name in capitals. */
    if (strncmp(type, "ntfs", 4) == 0)
        strcpy(type, "NTFS");
    else if (strcmp(type, "iso9660") == 0)
        strcpy(type, "CDFS");
    for (char *p = type; *p; p++)
        *p = toupper((unsigned char)*p);
    if (volume_name && volume_name_size)
        volume_name[0] = 0;
    if (serial)
        *serial = (unsigned int)st.f_fsid;
    if (max_component)
        *max_component = st.f_namemax;
    if (flags)
        *flags = 3 | (st.f_flag & ST_RDONLY ? 0x80000 : 0); /* case-sensitive, case-preserved, read-only */
    if (file_system && file_system_size)
        snprintf(file_system, file_system_size, "%s", type);
    return 1;
}

/* The remote name of the network file system that holds the local path. */
int WNetGetConnectionA(const char *local_name, char *remote_name, int *length)
{
    char path[PATH_MAX], source[PATH_MAX], type[64];
    unix_path(local_name, path);
    if (GetDriveTypeA(path) != DRIVE_REMOTE || !find_mount(path, source, type))
        return ERROR_NOT_CONNECTED;
    int needed = strlen(source) + 1;
    if (!remote_name || *length < needed) {
        *length = needed;
        return ERROR_MORE_DATA;
    }
    strcpy(remote_name, source);
    return 0;
}

/*
 * No one is there to press a button: the text goes to stderr and the answer is the default button
 * of the box's set (MB_DEFBUTTON2 and 3 pick the second and third), as a user pressing Enter gives.
 */
int MessageBoxA(void *window, const char *text, const char *caption, unsigned int type)
{
    static const int buttons[7][3] = {
        { 1 }, { 1, 2 }, { 3, 4, 5 }, { 6, 7, 2 }, { 6, 7 }, { 4, 2 }, { 2, 10, 11 } /* IDOK .. IDCONTINUE */
    };
    unsigned int set = type & 0xF, button = (type >> 8) & 0xF;
    if (set > 6) {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    fprintf(stderr, "%s: %s\n", caption ? caption : "Error", text ? text : "");
    if (button > 2)
        button = 2;
    while (button > 0 && buttons[set][button] == 0)
        button--;
    return buttons[set][button];
}
