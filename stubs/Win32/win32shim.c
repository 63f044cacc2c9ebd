/* Stand-in for the Windows system libraries that Dratavo.CDPClientCore and dratavo import
 * (Kernel32, Mpr, User32, shell32), mapped for Mono by the assemblies' .dll.config files. Each call answers from this
 * machine: statvfs and the mount table for disks, POSIX named semaphores, the X server for
 * windows, libgdiplus for shell icons. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <stdio.h>
#include <fcntl.h>
#include <time.h>
#include <ctype.h>
#include <limits.h>
#include <mntent.h>
#include <semaphore.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <sys/sysmacros.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define API __attribute__((visibility("default")))

/* UTF-16LE (NUL terminated) to a malloc'd UTF-8 string; NULL gives "". */
static char* utf8(const uint16_t* s)
{
    size_t n = 0, i = 0, o = 0;
    while (s && s[n]) n++;
    char* r = malloc(n * 3 + 1);
    for (; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) r[o++] = c;
        else if (c < 0x800) { r[o++] = 0xC0 | c >> 6; r[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { r[o++] = 0xE0 | c >> 12; r[o++] = 0x80 | (c >> 6 & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
        else { r[o++] = 0xF0 | c >> 18; r[o++] = 0x80 | (c >> 12 & 0x3F); r[o++] = 0x80 | (c >> 6 & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
    }
    r[o] = 0;
    return r;
}

/* ---- Kernel32: disks ------------------------------------------------------------------------ */

API int32_t GetDiskFreeSpaceExW(const uint16_t* path, uint64_t* freeToCaller, uint64_t* total, uint64_t* totalFree)
{
    char* p = utf8(path);
    struct statvfs st;
    int rc = statvfs(*p ? p : ".", &st);
    free(p);
    if (rc != 0) return 0;
    if (freeToCaller) *freeToCaller = (uint64_t)st.f_bavail * st.f_frsize;
    if (total) *total = (uint64_t)st.f_blocks * st.f_frsize;
    if (totalFree) *totalFree = (uint64_t)st.f_bfree * st.f_frsize;
    return 1;
}

/* The mount holding path (longest mount point that prefixes its real path); 0 if none. */
static int find_mount(const char* path, char* dir, char* fsname, char* type, size_t n)
{
    char real[PATH_MAX];
    if (!realpath(*path ? path : ".", real)) return 0;
    FILE* f = setmntent("/proc/self/mounts", "r");
    struct mntent* m;
    size_t best = 0;
    while (f && (m = getmntent(f)) != NULL) {
        size_t l = strlen(m->mnt_dir);
        if (strncmp(real, m->mnt_dir, l) == 0 && (real[l] == '/' || real[l] == 0 || l == 1) && l >= best) {
            best = l;
            snprintf(dir, n, "%s", m->mnt_dir);
            snprintf(fsname, n, "%s", m->mnt_fsname);
            snprintf(type, n, "%s", m->mnt_type);
        }
    }
    if (f) endmntent(f);
    return best > 0;
}

static int is_remote(const char* type)
{
    return !strncmp(type, "nfs", 3) || !strcmp(type, "cifs") || !strncmp(type, "smb", 3) ||
        !strcmp(type, "fuse.sshfs") || !strcmp(type, "9p") || !strcmp(type, "afs") || !strcmp(type, "ncpfs");
}

API uint32_t GetDriveTypeW(const uint16_t* rootPath)
{
    char* p = utf8(rootPath);
    char dir[PATH_MAX], fsname[PATH_MAX], type[PATH_MAX], sys[128];
    struct stat st;
    uint32_t r = 0; /* DRIVE_UNKNOWN */
    if (stat(*p ? p : ".", &st) != 0) r = 1; /* DRIVE_NO_ROOT_DIR */
    else if (find_mount(p, dir, fsname, type, sizeof dir)) {
        if (is_remote(type)) r = 4; /* DRIVE_REMOTE */
        else if (!strcmp(type, "iso9660") || !strcmp(type, "udf")) r = 5; /* DRIVE_CDROM */
        else if (!strcmp(type, "tmpfs") || !strcmp(type, "ramfs")) r = 6; /* DRIVE_RAMDISK */
        else {
            /* removable block device: the disk's (or its parent disk's) sysfs flag */
            int c = 0;
            for (int up = 0; up < 2 && !c; up++) {
                snprintf(sys, sizeof sys, "/sys/dev/block/%u:%u/%sremovable", major(st.st_dev), minor(st.st_dev), up ? "../" : "");
                FILE* f = fopen(sys, "r");
                if (f) { c = fgetc(f); fclose(f); }
            }
            r = c == '1' ? 2 /* DRIVE_REMOVABLE */ : 3; /* DRIVE_FIXED */
        }
    }
    free(p);
    return r;
}

/* ---- Mpr: the remote name of a network mount ------------------------------------------------ */

API uint32_t WNetGetConnectionW(const uint16_t* localName, uint16_t* remoteName, uint32_t* length)
{
    char* p = utf8(localName);
    char dir[PATH_MAX], fsname[PATH_MAX], type[PATH_MAX], unc[PATH_MAX + 2];
    int found = *p && find_mount(p, dir, fsname, type, sizeof dir) && !strcmp(dir, p) && is_remote(type);
    free(p);
    if (!found) return 2250; /* ERROR_NOT_CONNECTED */
    /* "//host/share" (cifs) or "host:/export" (nfs) -> "\\host\share" */
    const char* s = fsname;
    while (*s == '/') s++;
    snprintf(unc, sizeof unc, "\\\\%s", s);
    char* colon = strchr(unc, ':');
    if (colon && colon[1] == '/') memmove(colon, colon + 1, strlen(colon));
    for (char* c = unc; *c; c++) if (*c == '/') *c = '\\';
    size_t n = strlen(unc);
    if (n + 1 > *length) { *length = n + 1; return 234; /* ERROR_MORE_DATA */ }
    for (size_t i = 0; i <= n; i++) remoteName[i] = (unsigned char)unc[i];
    return 0;
}

/* ---- Kernel32: semaphores ------------------------------------------------------------------- */

/* A named semaphore lives until its creator closes it (POSIX names outlive every handle). */
typedef struct { sem_t* sem; sem_t own; int maximum; char* name; } Semaphore;

/* Windows names may hold '\' (e.g. "Global\x"); POSIX names are "/" + one component. */
static char* sem_name(const uint16_t* name)
{
    char* u = utf8(name);
    char* r = malloc(strlen(u) + 2);
    r[0] = '/';
    strcpy(r + 1, u);
    for (char* c = r + 1; *c; c++) if (*c == '/' || *c == '\\') *c = '_';
    free(u);
    return r;
}

API void* CreateSemaphoreW(void* attributes, int32_t initialCount, int32_t maximumCount, const uint16_t* name)
{
    if (maximumCount <= 0 || initialCount < 0 || initialCount > maximumCount) { errno = EINVAL; return NULL; }
    Semaphore* h = calloc(1, sizeof *h);
    h->maximum = maximumCount;
    if (name && *name) {
        h->name = sem_name(name);
        h->sem = sem_open(h->name, O_CREAT | O_EXCL, 0666, (unsigned)initialCount);
        if (h->sem == SEM_FAILED && errno == EEXIST) { /* an existing one is opened as is */
            h->sem = sem_open(h->name, 0);
            free(h->name);
            h->name = NULL;
        }
        if (h->sem == SEM_FAILED) { free(h->name); free(h); return NULL; }
    } else if (sem_init(&h->own, 0, (unsigned)initialCount) == 0) h->sem = &h->own;
    else { free(h); return NULL; }
    return h;
}

API void* OpenSemaphoreW(uint32_t desiredAccess, int32_t inheritHandle, const uint16_t* name)
{
    if (!name || !*name) { errno = EINVAL; return NULL; }
    char* n = sem_name(name);
    sem_t* s = sem_open(n, 0);
    free(n);
    if (s == SEM_FAILED) return NULL;
    Semaphore* h = calloc(1, sizeof *h);
    h->sem = s;
    h->maximum = SEM_VALUE_MAX; /* POSIX keeps no maximum with the name: the creator's handle enforces it */
    return h;
}

API int32_t ReleaseSemaphore(void* handle, int32_t releaseCount, int32_t* previousCount)
{
    Semaphore* h = handle;
    int cur;
    if (!h || releaseCount <= 0 || sem_getvalue(h->sem, &cur) != 0) { errno = EINVAL; return 0; }
    if ((int64_t)cur + releaseCount > h->maximum) { errno = EOVERFLOW; return 0; } /* ERROR_TOO_MANY_POSTS */
    if (previousCount) *previousCount = cur;
    for (int i = 0; i < releaseCount; i++)
        if (sem_post(h->sem) != 0) return 0;
    return 1;
}

API uint32_t WaitForSingleObject(void* handle, uint32_t milliseconds)
{
    Semaphore* h = handle;
    int rc;
    if (!h) return 0xFFFFFFFF; /* WAIT_FAILED */
    if (milliseconds == 0) rc = sem_trywait(h->sem);
    else if (milliseconds == 0xFFFFFFFF) {
        while ((rc = sem_wait(h->sem)) != 0 && errno == EINTR) {}
    } else {
        struct timespec t;
        clock_gettime(CLOCK_REALTIME, &t);
        t.tv_sec += milliseconds / 1000;
        t.tv_nsec += (long)(milliseconds % 1000) * 1000000;
        if (t.tv_nsec >= 1000000000) { t.tv_sec++; t.tv_nsec -= 1000000000; }
        while ((rc = sem_timedwait(h->sem, &t)) != 0 && errno == EINTR) {}
    }
    if (rc == 0) return 0; /* WAIT_OBJECT_0 */
    return (errno == EAGAIN || errno == ETIMEDOUT) ? 0x102 /* WAIT_TIMEOUT */ : 0xFFFFFFFF;
}

API int32_t CloseHandle(void* handle)
{
    Semaphore* h = handle;
    if (!h) return 0;
    if (h->sem == &h->own) sem_destroy(&h->own);
    else sem_close(h->sem);
    if (h->name) sem_unlink(h->name);
    free(h->name);
    free(h);
    return 1;
}

/* ---- User32: windows are X11 windows under Mono ----------------------------------------------- */

static int x_failed;
static int x_error(Display* d, XErrorEvent* e) { x_failed = 1; return 0; }

/* Runs op on the window through a private display; 0 if there is no display or no such window. */
static int32_t with_window(void* hWnd, int (*op)(Display*, Window, int), int arg)
{
    Display* d = XOpenDisplay(NULL);
    if (!d) return 0;
    int (*old)(Display*, XErrorEvent*) = XSetErrorHandler(x_error);
    XWindowAttributes wa;
    x_failed = 0;
    int ok = XGetWindowAttributes(d, (Window)(uintptr_t)hWnd, &wa) && !x_failed;
    if (ok) op(d, (Window)(uintptr_t)hWnd, arg);
    XSync(d, False);
    XSetErrorHandler(old);
    XCloseDisplay(d);
    return ok && !x_failed;
}

static int show_op(Display* d, Window w, int cmd)
{
    if (cmd == 0) XUnmapWindow(d, w); /* SW_HIDE */
    else if (cmd == 2 || cmd == 6 || cmd == 7 || cmd == 11) XIconifyWindow(d, w, DefaultScreen(d)); /* minimize */
    else XMapRaised(d, w);
    return 0;
}

static int activate_op(Display* d, Window w, int unused)
{
    XEvent e;
    memset(&e, 0, sizeof e);
    e.xclient.type = ClientMessage;
    e.xclient.window = w;
    e.xclient.message_type = XInternAtom(d, "_NET_ACTIVE_WINDOW", False);
    e.xclient.format = 32;
    e.xclient.data.l[0] = 1; /* request from an application */
    XSendEvent(d, DefaultRootWindow(d), False, SubstructureRedirectMask | SubstructureNotifyMask, &e);
    XRaiseWindow(d, w);
    return 0;
}

API int32_t ShowWindowAsync(void* hWnd, int32_t cmdShow) { return with_window(hWnd, show_op, cmdShow); }
API int32_t SetForegroundWindow(void* hWnd) { return with_window(hWnd, activate_op, 0); }

/* ---- shell32: type names and icons ---------------------------------------------------------- */

typedef struct {
    void* hIcon;
    int32_t iIcon;
    uint32_t dwAttributes;
    char szDisplayName[260];
    char szTypeName[80];
} SHFILEINFO;

/* libgdiplus (already loaded by Mono's System.Drawing): on Mono an HICON is a GpBitmap*. */
typedef struct { uint32_t GdiplusVersion; void* DebugEventCallback; int SuppressBackgroundThread; int SuppressExternalCodecs; } GdiplusStartupInput;
int GdiplusStartup(uintptr_t* token, const GdiplusStartupInput* input, void* output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t* scan0, void** bitmap);
int GdipBitmapSetPixel(void* bitmap, int x, int y, uint32_t argb);

/* A small drawn icon: a yellow folder with a tab, or a white page with a folded corner. */
static void* make_icon(int size, int folder)
{
    void* bmp = NULL;
    if (GdipCreateBitmapFromScan0(size, size, 0, 0x26200A /* 32bppARGB */, NULL, &bmp) != 0) {
        GdiplusStartupInput in = { 1, NULL, 0, 0 };
        uintptr_t token;
        if (GdiplusStartup(&token, &in, NULL) != 0 ||
            GdipCreateBitmapFromScan0(size, size, 0, 0x26200A, NULL, &bmp) != 0) return NULL;
    }
    int m = size / 8, e = size - 1 - m, top = 3 * m, l = m + size / 16, r = e - size / 16, fold = size / 4;
    for (int y = 0; y < size; y++)
        for (int x = 0; x < size; x++) {
            uint32_t c = 0;
            if (folder) {
                if (y >= top && y <= e) c = (x == 0 || x == size - 1 || y == top || y == e) ? 0xFF9A7B10 : 0xFFF4C542;
                else if (y >= 2 * m && x <= size / 2) c = 0xFF9A7B10;
            } else if (x >= l && x <= r && x <= r - fold + y) {
                c = (x == l || x == r || y == 0 || y == size - 1 || x == r - fold + y) ? 0xFF606060 : 0xFFFFFFFF;
            }
            GdipBitmapSetPixel(bmp, x, y, c);
        }
    return bmp;
}

API uint32_t SHGetFileInfo(const char* path, uint32_t fileAttributes, SHFILEINFO* psfi, uint32_t cbSizeFileInfo, uint32_t flags)
{
    if (!path || !psfi) return 0;
    int folder;
    if (flags & 0x10) folder = (fileAttributes & 0x10) != 0; /* SHGFI_USEFILEATTRIBUTES */
    else {
        struct stat st;
        if (stat(path, &st) != 0) return 0;
        folder = S_ISDIR(st.st_mode);
    }
    const char* name = path + strlen(path);
    while (name > path && name[-1] != '/' && name[-1] != '\\') name--;
    if (flags & 0x200) snprintf(psfi->szDisplayName, sizeof psfi->szDisplayName, "%s", name); /* SHGFI_DISPLAYNAME */
    if (flags & 0x400) { /* SHGFI_TYPENAME, as Windows names unregistered types: "TXT File" */
        const char* ext = strrchr(name, '.');
        if (folder) strcpy(psfi->szTypeName, "File Folder");
        else if (!ext || !ext[1]) strcpy(psfi->szTypeName, "File");
        else {
            int i = 0;
            for (ext++; *ext && i < 70; ext++) psfi->szTypeName[i++] = toupper((unsigned char)*ext);
            strcpy(psfi->szTypeName + i, " File");
        }
    }
    if (flags & 0x100) { /* SHGFI_ICON: small (SHGFI_SMALLICON) 16, large or shell size 32 */
        psfi->hIcon = make_icon((flags & 0x1) ? 16 : 32, folder);
        psfi->iIcon = 0;
        if (!psfi->hIcon) return 0;
    }
    return 1;
}
