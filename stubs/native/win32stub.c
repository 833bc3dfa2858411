/*
 * Stand-in for the Win32 functions RemoteAgent P/Invokes from user32.dll, kernel32.dll,
 * shcore.dll, shell32.dll, d3d11.dll and dxgi.dll, for running the agent under Mono on Linux
 * with an X server (Xvfb). Not the real thing; RemoteAgent.exe.config maps those dll names to
 * this library (libwin32stub.so).
 *   user32:  SendInput through XTest on $DISPLAY (absolute/virtual-desk moves, buttons, wheel as
 *            buttons 4/5 and 6/7, keys by scan code -> evdev X keycode, not auto-repeated while
 *            held), XSync before returning;
 *            GetCursorPos/SetCursorPos on the X pointer; WindowFromPoint = deepest mapped X window
 *            under the point; Set/GetForegroundWindow = X input focus; SetWindowDisplayAffinity,
 *            SetLayeredWindowAttributes and SetWindowPos only succeed (Mono's forms own their X
 *            windows).
 *   kernel32: AttachConsole succeeds (the console is inherited); CreateDirectoryW/MoveFileExW do
 *            the real file operation and leave the Win32 error code in errno, where Mono's
 *            Marshal.GetLastWin32Error reads it for SetLastError imports.
 *   shcore:  GetDpiForMonitor -> 96 x 96.
 *   shell32: SHGetKnownFolderPath(FOLDERID_Downloads) -> $HOME/Downloads, malloc'd UTF-16
 *            (Marshal.FreeCoTaskMem is free() under Mono).
 *   d3d11/dxgi: D3D11CreateDevice and CreateDXGIFactory* fail with DXGI_ERROR_UNSUPPORTED, so the
 *            agent captures through GDI.
 * Strings arrive as UTF-16 (CharSet.Unicode). BOOL is int, HWND an X window id.
 */
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/extensions/XTest.h>

typedef int32_t BOOL;
typedef int32_t HRESULT;
typedef uint16_t WCHAR;
typedef struct { int32_t x, y; } POINT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

#define S_OK 0
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define HRESULT_FILE_NOT_FOUND ((HRESULT)0x80070002)
#define DXGI_ERROR_UNSUPPORTED ((HRESULT)0x887A0004)

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_ACCESS_DENIED 5
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_NOT_SAME_DEVICE 17
#define ERROR_DIR_NOT_EMPTY 145
#define ERROR_SHARING_VIOLATION 32
#define ERROR_INVALID_PARAMETER 87
#define ERROR_DISK_FULL 112
#define ERROR_INVALID_NAME 123
#define ERROR_ALREADY_EXISTS 183
#define ERROR_FILENAME_EXCED_RANGE 206
#define ERROR_GEN_FAILURE 31
#define ERROR_INVALID_WINDOW_HANDLE 1400
#define ERROR_NO_DISPLAY ERROR_ACCESS_DENIED /* no X display: as when Windows blocks input */

/* ---------------------------------------------------------------- errors, strings */

static int win32_error(int e) {
    switch (e) {
    case EEXIST: return ERROR_ALREADY_EXISTS;
    case ENOENT: case ENOTDIR: return ERROR_PATH_NOT_FOUND;
    case EACCES: case EPERM: case EROFS: case EISDIR: return ERROR_ACCESS_DENIED;
    case ENOTEMPTY: return ERROR_DIR_NOT_EMPTY;
    case EBUSY: return ERROR_SHARING_VIOLATION;
    case ENAMETOOLONG: return ERROR_FILENAME_EXCED_RANGE;
    case ENOSPC: case EDQUOT: return ERROR_DISK_FULL;
    case EXDEV: return ERROR_NOT_SAME_DEVICE;
    case EINVAL: return ERROR_INVALID_NAME;
    case ENOMEM: return ERROR_NOT_ENOUGH_MEMORY;
    default: return ERROR_GEN_FAILURE;
    }
}

/* Returns FALSE with the Win32 code in errno (Mono copies errno after a SetLastError call). */
static BOOL fail(int win32) { errno = win32; return 0; }

/* UTF-16 -> malloc'd UTF-8 (NULL for NULL); lone surrogates become U+FFFD. */
static char *utf8(const WCHAR *s) {
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    if (!out) return NULL;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        else if (c >= 0xD800 && c < 0xE000)
            c = 0xFFFD;
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) {
            *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        } else {
            *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 0x3F));
            *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = 0;
    return out;
}

/* UTF-8 -> malloc'd NUL-terminated UTF-16 (invalid bytes become U+FFFD). */
static WCHAR *utf16(const char *s) {
    size_t n = strlen(s);
    WCHAR *out = malloc((n + 1) * sizeof(WCHAR)), *p = out;
    if (!out) return NULL;
    const unsigned char *u = (const unsigned char *)s;
    while (*u) {
        uint32_t c = *u;
        int extra = c < 0x80 ? 0 : (c & 0xE0) == 0xC0 ? 1 : (c & 0xF0) == 0xE0 ? 2 : (c & 0xF8) == 0xF0 ? 3 : -1;
        if (extra < 0) { *p++ = 0xFFFD; u++; continue; }
        c &= extra ? 0x3F >> extra : 0x7F;
        u++;
        int ok = 1;
        for (int k = 0; k < extra; k++, u++) {
            if ((*u & 0xC0) != 0x80) { ok = 0; break; }
            c = c << 6 | (*u & 0x3F);
        }
        if (!ok) { *p++ = 0xFFFD; continue; }
        if (c >= 0x10000) { c -= 0x10000; *p++ = (WCHAR)(0xD800 + (c >> 10)); *p++ = (WCHAR)(0xDC00 + (c & 0x3FF)); }
        else *p++ = (WCHAR)c;
    }
    *p = 0;
    return out;
}

/* ---------------------------------------------------------------- X display */

/* One connection of our own, used under a lock: Mono's forms have their own connection and the
 * process never calls XInitThreads. */
static pthread_mutex_t x_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *x_dpy;
static int x_error;

static int on_x_error(Display *d, XErrorEvent *e) { (void)d; x_error = e->error_code; return 0; }

/* Locks and returns the display (opened on first use), or NULL (unlocked) without one. */
static Display *x_begin(void) {
    pthread_mutex_lock(&x_lock);
    if (!x_dpy) {
        x_dpy = XOpenDisplay(NULL);
        int ev, er, maj, min;
        if (x_dpy && !XTestQueryExtension(x_dpy, &ev, &er, &maj, &min)) { XCloseDisplay(x_dpy); x_dpy = NULL; }
    }
    if (!x_dpy) { pthread_mutex_unlock(&x_lock); return NULL; }
    return x_dpy;
}

static void x_end(void) { pthread_mutex_unlock(&x_lock); }

/* Calls that name a window the caller passed may raise BadWindow/BadMatch; Xlib's handler is
 * process-wide, so ours stands in only until the XSync that collects the reply. */
typedef int (*XErrorHandlerFn)(Display *, XErrorEvent *);
static XErrorHandlerFn trap_begin(void) { x_error = 0; return XSetErrorHandler(on_x_error); }
static int trap_end(Display *d, XErrorHandlerFn old) { XSync(d, False); XSetErrorHandler(old); return x_error; }

/* ---------------------------------------------------------------- user32: SendInput */

enum { INPUT_MOUSE = 0, INPUT_KEYBOARD = 1 };
#define MOUSEEVENTF_MOVE 0x0001
#define MOUSEEVENTF_LEFTDOWN 0x0002
#define MOUSEEVENTF_LEFTUP 0x0004
#define MOUSEEVENTF_RIGHTDOWN 0x0008
#define MOUSEEVENTF_RIGHTUP 0x0010
#define MOUSEEVENTF_MIDDLEDOWN 0x0020
#define MOUSEEVENTF_MIDDLEUP 0x0040
#define MOUSEEVENTF_WHEEL 0x0800
#define MOUSEEVENTF_HWHEEL 0x1000
#define MOUSEEVENTF_VIRTUALDESK 0x4000
#define MOUSEEVENTF_ABSOLUTE 0x8000
#define KEYEVENTF_EXTENDEDKEY 0x0001
#define KEYEVENTF_KEYUP 0x0002
#define KEYEVENTF_UNICODE 0x0004
#define KEYEVENTF_SCANCODE 0x0008
#define WHEEL_DELTA 120

typedef struct { int32_t dx, dy, mouseData; uint32_t dwFlags, time; uintptr_t dwExtraInfo; } MOUSEINPUT;
typedef struct { uint16_t wVk, wScan; uint32_t dwFlags, time; uintptr_t dwExtraInfo; } KEYBDINPUT;
typedef struct { uint32_t type; union { MOUSEINPUT mi; KEYBDINPUT ki; } u; } INPUT;

/* Sub-notch wheel deltas carry over to the next call, as Windows applications accumulate them. */
static int wheel_rest[2];

static void wheel(Display *d, int axis, int delta, unsigned up_button, unsigned down_button) {
    wheel_rest[axis] += delta;
    while (wheel_rest[axis] >= WHEEL_DELTA) {
        XTestFakeButtonEvent(d, up_button, True, CurrentTime);
        XTestFakeButtonEvent(d, up_button, False, CurrentTime);
        wheel_rest[axis] -= WHEEL_DELTA;
    }
    while (wheel_rest[axis] <= -WHEEL_DELTA) {
        XTestFakeButtonEvent(d, down_button, True, CurrentTime);
        XTestFakeButtonEvent(d, down_button, False, CurrentTime);
        wheel_rest[axis] += WHEEL_DELTA;
    }
}

static void mouse(Display *d, const MOUSEINPUT *mi) {
    uint32_t f = mi->dwFlags;
    if (f & MOUSEEVENTF_MOVE) {
        if (f & MOUSEEVENTF_ABSOLUTE) {
            /* 0..65535 spans the virtual desktop (VIRTUALDESK) or the primary monitor; under X
             * both are the root window, whose origin is 0,0. */
            Window root = DefaultRootWindow(d);
            XWindowAttributes a;
            XGetWindowAttributes(d, root, &a);
            int x = (int)((int64_t)mi->dx * a.width / 65536);
            int y = (int)((int64_t)mi->dy * a.height / 65536);
            XTestFakeMotionEvent(d, DefaultScreen(d), x, y, CurrentTime);
        } else {
            XTestFakeRelativeMotionEvent(d, mi->dx, mi->dy, CurrentTime);
        }
    }
    if (f & MOUSEEVENTF_LEFTDOWN) XTestFakeButtonEvent(d, 1, True, CurrentTime);
    if (f & MOUSEEVENTF_LEFTUP) XTestFakeButtonEvent(d, 1, False, CurrentTime);
    if (f & MOUSEEVENTF_RIGHTDOWN) XTestFakeButtonEvent(d, 3, True, CurrentTime);
    if (f & MOUSEEVENTF_RIGHTUP) XTestFakeButtonEvent(d, 3, False, CurrentTime);
    if (f & MOUSEEVENTF_MIDDLEDOWN) XTestFakeButtonEvent(d, 2, True, CurrentTime);
    if (f & MOUSEEVENTF_MIDDLEUP) XTestFakeButtonEvent(d, 2, False, CurrentTime);
    /* +delta = away from the user (up) / to the right. */
    if (f & MOUSEEVENTF_WHEEL) wheel(d, 0, mi->mouseData, 4, 5);
    if (f & MOUSEEVENTF_HWHEEL) wheel(d, 1, mi->mouseData, 7, 6);
}

/* Set-1 scan code (+E0 when extended) -> X keycode of the evdev keymap (Linux KEY_* + 8).
 * Plain codes below 0x59 are KEY_* themselves; E0 codes and Pause are listed. */
static int keycode_for_scan(unsigned scan, int extended) {
    if (!extended) {
        if (scan == 0x45) return 119 + 8; /* Windows sends Pause as plain 0x45 (KEY_PAUSE) */
        if (scan >= 0x01 && scan <= 0x58) return (int)scan + 8;
        if (scan == 0x71) return 123 + 8; /* Lang2 / Hanja (KEY_HANJA) */
        if (scan == 0x72) return 122 + 8; /* Lang1 / Hangul (KEY_HANGEUL) */
        return 0;
    }
    switch (scan) {
    case 0x1C: return 96 + 8;  /* KEY_KPENTER */
    case 0x1D: return 97 + 8;  /* KEY_RIGHTCTRL */
    case 0x35: return 98 + 8;  /* KEY_KPSLASH */
    case 0x37: return 99 + 8;  /* KEY_SYSRQ (PrintScreen) */
    case 0x38: return 100 + 8; /* KEY_RIGHTALT */
    case 0x45: return 69 + 8;  /* KEY_NUMLOCK */
    case 0x47: return 102 + 8; /* KEY_HOME */
    case 0x48: return 103 + 8; /* KEY_UP */
    case 0x49: return 104 + 8; /* KEY_PAGEUP */
    case 0x4B: return 105 + 8; /* KEY_LEFT */
    case 0x4D: return 106 + 8; /* KEY_RIGHT */
    case 0x4F: return 107 + 8; /* KEY_END */
    case 0x50: return 108 + 8; /* KEY_DOWN */
    case 0x51: return 109 + 8; /* KEY_PAGEDOWN */
    case 0x52: return 110 + 8; /* KEY_INSERT */
    case 0x53: return 111 + 8; /* KEY_DELETE */
    case 0x5B: return 125 + 8; /* KEY_LEFTMETA */
    case 0x5C: return 126 + 8; /* KEY_RIGHTMETA */
    case 0x5D: return 127 + 8; /* KEY_COMPOSE (menu) */
    default: return 0;
    }
}

/* Virtual-key-only strokes (no KEYEVENTF_SCANCODE): the IME toggles the agent sends that way,
 * letters and digits. */
static int keycode_for_vk(Display *d, unsigned vk) {
    if (vk == 0x15) return 122 + 8; /* VK_HANGUL -> KEY_HANGEUL */
    if (vk == 0x19) return 123 + 8; /* VK_HANJA -> KEY_HANJA */
    if ((vk >= '0' && vk <= '9') || (vk >= 'A' && vk <= 'Z'))
        return XKeysymToKeycode(d, vk >= 'A' ? vk + ('a' - 'A') : vk);
    return 0;
}

static int key(Display *d, const KEYBDINPUT *ki) {
    if (ki->dwFlags & KEYEVENTF_UNICODE) return 0;
    int code = (ki->dwFlags & KEYEVENTF_SCANCODE)
        ? keycode_for_scan(ki->wScan & 0xFF, (ki->dwFlags & KEYEVENTF_EXTENDEDKEY) != 0)
        : keycode_for_vk(d, ki->wVk);
    if (!code) return 0;
    /* SendInput's key-down gives one stroke: the X server must not auto-repeat it while held. */
    XKeyboardControl kc = { .key = code, .auto_repeat_mode = (ki->dwFlags & KEYEVENTF_KEYUP)
        ? AutoRepeatModeDefault : AutoRepeatModeOff };
    XChangeKeyboardControl(d, KBKey | KBAutoRepeatMode, &kc);
    XTestFakeKeyEvent(d, (unsigned)code, !(ki->dwFlags & KEYEVENTF_KEYUP), CurrentTime);
    return 1;
}

uint32_t SendInput(uint32_t count, const INPUT *inputs, int32_t size) {
    if (size != (int32_t)sizeof(INPUT) || (count && !inputs)) return fail(ERROR_INVALID_PARAMETER);
    Display *d = x_begin();
    if (!d) return fail(ERROR_NO_DISPLAY);
    uint32_t done = 0;
    for (; done < count; done++) {
        const INPUT *in = &inputs[done];
        if (in->type == INPUT_MOUSE) mouse(d, &in->u.mi);
        else if (in->type != INPUT_KEYBOARD || !key(d, &in->u.ki)) break;
    }
    /* Synced so that a caller reading the pointer right away (Cursor.Position) sees the move. */
    XSync(d, False);
    x_end();
    if (done < count) errno = ERROR_INVALID_PARAMETER;
    return done;
}

/* ---------------------------------------------------------------- user32: cursor, windows */

BOOL GetCursorPos(POINT *p) {
    if (!p) return fail(ERROR_INVALID_PARAMETER);
    Display *d = x_begin();
    if (!d) return fail(ERROR_NO_DISPLAY);
    Window root, child;
    int rx, ry, wx, wy;
    unsigned mask;
    Bool ok = XQueryPointer(d, DefaultRootWindow(d), &root, &child, &rx, &ry, &wx, &wy, &mask);
    x_end();
    if (!ok) return fail(ERROR_ACCESS_DENIED);
    p->x = rx;
    p->y = ry;
    return 1;
}

BOOL SetCursorPos(int32_t x, int32_t y) {
    Display *d = x_begin();
    if (!d) return fail(ERROR_NO_DISPLAY);
    XTestFakeMotionEvent(d, DefaultScreen(d), x, y, CurrentTime);
    XSync(d, False);
    x_end();
    return 1;
}

/* The deepest mapped window under the point (Mono's Control.Handle is its X client window). */
intptr_t WindowFromPoint(POINT p) {
    Display *d = x_begin();
    if (!d) return 0;
    Window root = DefaultRootWindow(d), w = root, child = None;
    XErrorHandlerFn old = trap_begin();
    for (int depth = 0; depth < 64; depth++) {
        int lx, ly;
        if (!XTranslateCoordinates(d, root, w, p.x, p.y, &lx, &ly, &child) || child == None) break;
        w = child;
    }
    int err = trap_end(d, old);
    x_end();
    return err || w == root ? 0 : (intptr_t)w;
}

/* Foreground = X input focus; setting it raises the window's top-level and focuses the window. */
BOOL SetForegroundWindow(intptr_t hwnd) {
    if (!hwnd) return 0;
    Display *d = x_begin();
    if (!d) return 0;
    XErrorHandlerFn old = trap_begin();
    Window w = (Window)hwnd, root, parent, *kids = NULL, top = w;
    unsigned n;
    while (XQueryTree(d, top, &root, &parent, &kids, &n)) {
        if (kids) XFree(kids);
        if (parent == root || parent == None) break;
        top = parent;
    }
    XRaiseWindow(d, top);
    XSetInputFocus(d, w, RevertToParent, CurrentTime);
    int err = trap_end(d, old);
    x_end();
    return err ? 0 : 1;
}

intptr_t GetForegroundWindow(void) {
    Display *d = x_begin();
    if (!d) return 0;
    Window w;
    int revert;
    XGetInputFocus(d, &w, &revert);
    x_end();
    return w == None || w == PointerRoot ? 0 : (intptr_t)w;
}

/* Capture exclusion, layering and z-order are Windows compositor features with no X counterpart
 * here; the calls succeed so the forms behave as on Windows. */
BOOL SetWindowDisplayAffinity(intptr_t hwnd, uint32_t affinity) {
    (void)affinity;
    return hwnd ? 1 : fail(ERROR_INVALID_WINDOW_HANDLE);
}

BOOL SetLayeredWindowAttributes(intptr_t hwnd, uint32_t key, uint8_t alpha, uint32_t flags) {
    (void)key; (void)alpha; (void)flags;
    return hwnd ? 1 : fail(ERROR_INVALID_WINDOW_HANDLE);
}

BOOL SetWindowPos(intptr_t hwnd, intptr_t after, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t flags) {
    (void)after; (void)x; (void)y; (void)cx; (void)cy; (void)flags;
    return hwnd ? 1 : fail(ERROR_INVALID_WINDOW_HANDLE);
}

/* ---------------------------------------------------------------- kernel32 */

/* A Linux process already writes to the terminal it was started from. */
BOOL AttachConsole(uint32_t pid) { (void)pid; return 1; }

BOOL CreateDirectoryW(const WCHAR *path, const void *security) {
    (void)security;
    if (!path || !path[0]) return fail(ERROR_PATH_NOT_FOUND);
    char *p = utf8(path);
    if (!p) return fail(ERROR_NOT_ENOUGH_MEMORY);
    int r = mkdir(p, 0777), e = errno;
    free(p);
    return r == 0 ? 1 : fail(win32_error(e));
}

#define MOVEFILE_REPLACE_EXISTING 0x1

/* Renames a file or directory. Without MOVEFILE_REPLACE_EXISTING an existing target fails with
 * ERROR_ALREADY_EXISTS; a missing source is ERROR_FILE_NOT_FOUND, a missing folder
 * ERROR_PATH_NOT_FOUND. Moves across file systems are refused (ERROR_NOT_SAME_DEVICE). A NULL
 * target (delete at reboot) is not supported. */
BOOL MoveFileExW(const WCHAR *from, const WCHAR *to, uint32_t flags) {
    if (!from || !to) return fail(ERROR_INVALID_PARAMETER);
    char *src = utf8(from), *dst = utf8(to);
    if (!src || !dst) { free(src); free(dst); return fail(ERROR_NOT_ENOUGH_MEMORY); }
    struct stat st;
    int win = 0;
    if (lstat(src, &st) != 0) {
        int e = errno;
        /* The source's folder exists but the name does not -> file not found. */
        char *slash = strrchr(src, '/');
        if (e == ENOENT && slash) {
            *slash = 0;
            win = stat(slash == src ? "/" : src, &st) == 0 && S_ISDIR(st.st_mode) ? ERROR_FILE_NOT_FOUND : ERROR_PATH_NOT_FOUND;
        } else {
            win = win32_error(e);
        }
    } else if (!(flags & MOVEFILE_REPLACE_EXISTING) && lstat(dst, &st) == 0) {
        win = ERROR_ALREADY_EXISTS;
    } else if (rename(src, dst) != 0) {
        win = win32_error(errno);
    }
    free(src);
    free(dst);
    return win ? fail(win) : 1;
}

/* ---------------------------------------------------------------- shcore, shell32 */

HRESULT GetDpiForMonitor(intptr_t monitor, int32_t type, uint32_t *dpi_x, uint32_t *dpi_y) {
    (void)monitor; (void)type;
    if (!dpi_x || !dpi_y) return E_INVALIDARG;
    *dpi_x = *dpi_y = 96;
    return S_OK;
}

/* {374DE290-123F-4565-9164-39C4925E467B} */
static const GUID FOLDERID_Downloads = { 0x374DE290, 0x123F, 0x4565, { 0x91, 0x64, 0x39, 0xC4, 0x92, 0x5E, 0x46, 0x7B } };

HRESULT SHGetKnownFolderPath(const GUID *id, uint32_t flags, void *token, WCHAR **path) {
    (void)flags; (void)token;
    if (!path) return E_INVALIDARG;
    *path = NULL;
    if (!id) return E_INVALIDARG;
    if (memcmp(id, &FOLDERID_Downloads, sizeof(GUID)) != 0) return HRESULT_FILE_NOT_FOUND;
    const char *home = getenv("HOME");
    if (!home || !home[0]) {
        struct passwd *pw = getpwuid(getuid());
        home = pw ? pw->pw_dir : NULL;
    }
    if (!home) return HRESULT_FILE_NOT_FOUND;
    size_t n = strlen(home);
    while (n > 1 && home[n - 1] == '/') n--;
    char *s = malloc(n + sizeof "/Downloads");
    if (!s) return E_OUTOFMEMORY;
    memcpy(s, home, n);
    strcpy(s + n, "/Downloads");
    *path = utf16(s);
    free(s);
    return *path ? S_OK : E_OUTOFMEMORY;
}

/* ---------------------------------------------------------------- d3d11, dxgi */

HRESULT D3D11CreateDevice(void *adapter, int32_t driver, void *software, uint32_t flags,
                          const void *levels, uint32_t nlevels, uint32_t sdk, void **device,
                          void *level, void **context) {
    (void)adapter; (void)driver; (void)software; (void)flags; (void)levels; (void)nlevels; (void)sdk; (void)level;
    if (device) *device = NULL;
    if (context) *context = NULL;
    return DXGI_ERROR_UNSUPPORTED;
}

HRESULT CreateDXGIFactory(const GUID *riid, void **factory) {
    (void)riid;
    if (factory) *factory = NULL;
    return DXGI_ERROR_UNSUPPORTED;
}

HRESULT CreateDXGIFactory1(const GUID *riid, void **factory) { return CreateDXGIFactory(riid, factory); }

HRESULT CreateDXGIFactory2(uint32_t flags, const GUID *riid, void **factory) {
    (void)flags;
    return CreateDXGIFactory(riid, factory);
}
