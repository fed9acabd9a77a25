/* Stand-in for the phone (Windows Mobile device): the frame (device facts, text, last error,
 * handles, windows and messages, memory) and the system calls of coredll, its GDI part and
 * aygshell, each answering from its arguments, the facts and what other calls left. */
#define _GNU_SOURCE
#include "device.h"
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <time.h>

static int last_error;

void say(const char *fmt, ...)
{
	va_list ap;
	va_start(ap, fmt);
	fputs("device: ", stderr);
	vfprintf(stderr, fmt, ap);
	fputc('\n', stderr);
	fflush(stderr);
	va_end(ap);
}

int fail(int err)
{
	last_error = err;
	errno = err;
	return 0;
}

API int GetLastError(void)
{
	return last_error;
}

/* ---- device facts ---- */

static const char *facts_file(char *buf, int len)
{
	const char *env = getenv("DEVICE_FACTS");
	Dl_info info;
	char *slash;
	if (env && *env)
		return env;
	if (!dladdr((void *)facts_file, &info) || !info.dli_fname)
		return "device.facts";
	snprintf(buf, len, "%s", info.dli_fname);
	slash = strrchr(buf, '/');
	snprintf(slash ? slash + 1 : buf, len - (slash ? slash + 1 - buf : 0), "device.facts");
	return buf;
}

const char *fact(const char *key, char *buf, int len)
{
	char path[1024], line[1024];
	const char *found = NULL;
	size_t klen = strlen(key);
	FILE *f = fopen(facts_file(path, sizeof path), "r");
	if (!f)
		return NULL;
	while (fgets(line, sizeof line, f))
	{
		line[strcspn(line, "\r\n")] = 0;
		if (strncmp(line, key, klen) == 0 && line[klen] == '=')
		{
			snprintf(buf, len, "%s", line + klen + 1);
			found = buf;
		}
	}
	fclose(f);
	return found;
}

int fact_int(const char *key, int def)
{
	char buf[64];
	return fact(key, buf, sizeof buf) && *buf ? atoi(buf) : def;
}

const char *dev_path(const char *path, char *out, int len)
{
	char root[512] = "";
	char *p;
	if (!path)
		return NULL;
	if (path[0] == '\\')
		fact("root", root, sizeof root);
	snprintf(out, len, "%s%s", root, path);
	for (p = out + strlen(root); *p; p++)
		if (*p == '\\')
			*p = '/';
	return out;
}

/* ---- text ---- */

int put_text(char *buf, int len, const char *s)
{
	int n = (int)strlen(s);
	if (!buf || len <= 0)
		return FALSE;
	if (n > len - 1)
	{
		n = len - 1;
		while (n > 0 && ((unsigned char)s[n] & 0xC0) == 0x80)
			n--;
	}
	memcpy(buf, s, n);
	buf[n] = 0;
	return TRUE;
}

int utf8_to_16(const char *s, uint16_t *out, int max)
{
	const unsigned char *p = (const unsigned char *)s;
	int n = 0;
	while (*p && n < max - 1)
	{
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more)
			c &= 0x3F >> more;
		while (more-- && (*p & 0xC0) == 0x80)
			c = (c << 6) | (*p++ & 0x3F);
		if (c >= 0x10000)
		{
			if (n + 2 > max - 1)
				break;
			c -= 0x10000;
			out[n++] = (uint16_t)(0xD800 | (c >> 10));
			c = 0xDC00 | (c & 0x3FF);
		}
		out[n++] = (uint16_t)c;
	}
	if (max > 0)
		out[n] = 0;
	return n;
}

void utf16_to_8(const uint16_t *s, int n, char *out, int len)
{
	int i, o = 0;
	for (i = 0; (n < 0 ? s[i] != 0 : i < n) && o < len - 4; i++)
	{
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && (n < 0 || i + 1 < n) && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80)
			out[o++] = (char)c;
		else if (c < 0x800)
			out[o++] = (char)(0xC0 | (c >> 6)), out[o++] = (char)(0x80 | (c & 0x3F));
		else if (c < 0x10000)
			out[o++] = (char)(0xE0 | (c >> 12)), out[o++] = (char)(0x80 | ((c >> 6) & 0x3F)),
			out[o++] = (char)(0x80 | (c & 0x3F));
		else
			out[o++] = (char)(0xF0 | (c >> 18)), out[o++] = (char)(0x80 | ((c >> 12) & 0x3F)),
			out[o++] = (char)(0x80 | ((c >> 6) & 0x3F)), out[o++] = (char)(0x80 | (c & 0x3F));
	}
	if (len > 0)
		out[o] = 0;
}

int64_t filetime_now(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_REALTIME, &ts);
	return ((int64_t)ts.tv_sec + 11644473600LL) * 10000000LL + ts.tv_nsec / 100;
}

/* ---- handles ---- */

#define MAX_HANDLES 1024
static handle_t handles[MAX_HANDLES];

intptr_t handle_new(int type)
{
	int i;
	for (i = 0; i < MAX_HANDLES; i++)
		if (handles[i].type == H_FREE)
		{
			memset(&handles[i], 0, sizeof handles[i]);
			handles[i].type = type;
			return (intptr_t)(i + 1) * 4;
		}
	return fail(ERROR_INVALID_HANDLE);
}

/* The handle's slot when it is of the type (H_FREE: of any type), else NULL. */
handle_t *handle_get(intptr_t h, int type)
{
	intptr_t i = h / 4 - 1;
	if (h % 4 || i < 0 || i >= MAX_HANDLES || handles[i].type == H_FREE)
		return NULL;
	return type == H_FREE || handles[i].type == type ? &handles[i] : NULL;
}

intptr_t handle_find(int type, const char *name)
{
	int i;
	for (i = 0; i < MAX_HANDLES; i++)
		if (handles[i].type == type && strcmp(handles[i].name, name) == 0)
			return (intptr_t)(i + 1) * 4;
	return 0;
}

void handle_free(intptr_t h)
{
	handle_t *slot = handle_get(h, H_FREE);
	if (slot)
		slot->type = H_FREE;
}

API int CloseHandle(intptr_t h)
{
	if (!handle_get(h, H_FREE))
		return fail(ERROR_INVALID_HANDLE);
	handle_free(h);
	return TRUE;
}

/* ---- windows and messages ---- */

#define MAX_WINDOWS 512
#define HWND_BASE 0x10000
typedef struct
{
	int alive;
	int visible;
	char cls[64];
	char name[64];
	wndproc_t proc;
} wnd_t;
static wnd_t wnds[MAX_WINDOWS];
static int nwnds;
static intptr_t focus, capture, desktop;
static int stylus_down;

static wnd_t *wnd_get(intptr_t hwnd)
{
	intptr_t i = hwnd - HWND_BASE;
	return i >= 0 && i < nwnds && wnds[i].alive ? &wnds[i] : NULL;
}

int wnd_valid(intptr_t hwnd)
{
	return wnd_get(hwnd) != NULL;
}

intptr_t wnd_create(const char *cls, const char *name, wndproc_t proc)
{
	wnd_t *w;
	if (nwnds == MAX_WINDOWS)
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	w = &wnds[nwnds];
	w->alive = 1;
	w->visible = 0;
	snprintf(w->cls, sizeof w->cls, "%s", cls ? cls : "");
	snprintf(w->name, sizeof w->name, "%s", name ? name : "");
	w->proc = proc;
	return HWND_BASE + nwnds++;
}

void wnd_destroy(intptr_t hwnd)
{
	wnd_t *w = wnd_get(hwnd);
	if (w)
		w->alive = 0;
	if (focus == hwnd)
		focus = 0;
	if (capture == hwnd)
		capture = 0;
}

intptr_t wnd_send(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
	wnd_t *w = wnd_get(hwnd);
	if (!w)
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	return w->proc ? w->proc(hwnd, msg, wParam, lParam) : 0;
}

typedef struct
{
	uint32_t style;
	wndproc_t lpfnWndProc;
	int cbClsExtra;
	int cbWndExtra;
	void *hInstance, *hIcon, *hCursor, *hbrBackground;
	const char *lpszMenuName;
	const char *lpszClassName;
} WNDCLASS;

#define MAX_CLASSES 64
static struct
{
	char name[64];
	wndproc_t proc;
} classes[MAX_CLASSES];
static int nclasses;

API int RegisterClassW(const WNDCLASS *wc)
{
	int i;
	if (!wc || !wc->lpszClassName || !*wc->lpszClassName || nclasses == MAX_CLASSES)
		return fail(ERROR_INVALID_PARAMETER);
	for (i = 0; i < nclasses; i++)
		if (strcmp(classes[i].name, wc->lpszClassName) == 0)
			return fail(1410); /* ERROR_CLASS_ALREADY_EXISTS */
	snprintf(classes[nclasses].name, sizeof classes[nclasses].name, "%s", wc->lpszClassName);
	classes[nclasses].proc = wc->lpfnWndProc;
	return 0xC000 + nclasses++;
}

API intptr_t CreateWindowExW(int exStyle, const char *cls, const char *name, int style, int x, int y, int width,
	int height, intptr_t parent, intptr_t menu, intptr_t instance, intptr_t param)
{
	int i;
	intptr_t hwnd;
	for (i = 0; i < nclasses; i++)
		if (cls && strcmp(classes[i].name, cls) == 0)
		{
			hwnd = wnd_create(cls, name, classes[i].proc);
			if (hwnd && (style & 0x10000000)) /* WS_VISIBLE */
				wnd_get(hwnd)->visible = 1;
			return hwnd;
		}
	return fail(1407); /* ERROR_CANNOT_FIND_WND_CLASS */
}

API int DestroyWindow(intptr_t hwnd)
{
	if (!wnd_valid(hwnd))
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	wnd_destroy(hwnd);
	return TRUE;
}

API intptr_t SendMessage(intptr_t hwnd, int msg, int wParam, int lParam)
{
	return wnd_send(hwnd, msg, wParam, lParam);
}

/* No message loop runs here, so a posted message is delivered before the call returns. */
API int PostMessage(intptr_t hwnd, int msg, int wParam, int lParam)
{
	if (!wnd_valid(hwnd))
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	wnd_send(hwnd, msg, wParam, lParam);
	return TRUE;
}

API intptr_t FindWindow(const char *cls, const char *name)
{
	int i;
	for (i = 0; i < nwnds; i++)
		if (wnds[i].alive && (!cls || strcmp(wnds[i].cls, cls) == 0) && (!name || strcmp(wnds[i].name, name) == 0))
			return HWND_BASE + i;
	return 0;
}

API int GetDesktopWindow(void)
{
	if (!desktop)
		desktop = wnd_create("DesktopExplorerWindow", "Desktop", NULL);
	return (int)desktop;
}

API int ShowWindow(intptr_t hwnd, int cmd)
{
	wnd_t *w = wnd_get(hwnd);
	int was;
	if (!w)
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	was = w->visible;
	w->visible = cmd != 0; /* SW_HIDE */
	say("window \"%s\" %s", w->name, w->visible ? "shown" : "hidden");
	return was;
}

API int SetForegroundWindow(intptr_t hwnd)
{
	if (!wnd_valid(hwnd))
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	focus = hwnd;
	return TRUE;
}

API intptr_t SetFocus(intptr_t hwnd)
{
	intptr_t was = focus;
	if (hwnd && !wnd_valid(hwnd))
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	focus = hwnd;
	return was;
}

API intptr_t GetFocus(void)
{
	return focus;
}

API intptr_t GetCapture(void)
{
	return capture;
}

/* Key input goes to the focus window as WM_KEYDOWN or, with KEYEVENTF_KEYUP, WM_KEYUP. */
API void keybd_event(unsigned char vk, unsigned char scan, int flags, int extra)
{
	if (focus)
		wnd_send(focus, flags & 2 ? 0x0101 : 0x0100, vk, (intptr_t)scan << 16);
}

/* The stylus: going down captures the focus window, which gets the button messages. */
API void mouse_event(int flags, int dx, int dy, int buttons, int extra)
{
	intptr_t pos = (dy & 0xFFFF) << 16 | (dx & 0xFFFF);
	if (flags & 0x0002) /* MOUSEEVENTF_LEFTDOWN */
	{
		stylus_down = 1;
		capture = focus;
		wnd_send(capture, 0x0201, 1, pos);
	}
	if (flags & 0x0004) /* MOUSEEVENTF_LEFTUP */
	{
		wnd_send(capture, 0x0202, 0, pos);
		stylus_down = 0;
		capture = 0;
	}
}

typedef struct
{
	uint32_t cbSize;
	intptr_t hwndClient;
	int32_t x, y;
	uint32_t dwFlags;
} SHRGINFO;

/* A tap and hold is recognized while the stylus is down: GN_CONTEXTMENU. */
API int SHRecognizeGesture(const SHRGINFO *info)
{
	if (!info || info->cbSize != sizeof *info || !wnd_valid(info->hwndClient))
		return fail(ERROR_INVALID_PARAMETER);
	return stylus_down ? 1000 : 0;
}

/* ---- memory: the device is 32-bit, so its memory lies below 2 GB and a pointer fits an int
 * message parameter ---- */

#define POOL_SIZE (16 << 20)
#define MAX_BLOCKS 4096
static char *pool;
static int pool_top, nblocks;
static struct
{
	char *p;
	int size;
	int used;
} blocks[MAX_BLOCKS];

API intptr_t LocalAlloc(int flags, int bytes)
{
	int i, size = (bytes + 15) & ~15;
	if (!pool)
	{
		pool = mmap((void *)0x20000000, POOL_SIZE, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
		if (pool == MAP_FAILED)
			pool = NULL;
	}
	for (i = 0; i < nblocks; i++)
		if (!blocks[i].used && blocks[i].size >= size)
			break;
	if (i == nblocks)
	{
		if (!pool || bytes < 0 || nblocks == MAX_BLOCKS || size > POOL_SIZE - pool_top)
			return fail(8); /* ERROR_NOT_ENOUGH_MEMORY */
		blocks[i].p = pool + pool_top;
		blocks[i].size = size;
		pool_top += size;
		nblocks++;
	}
	blocks[i].used = 1;
	if (flags & 0x40) /* LMEM_ZEROINIT */
		memset(blocks[i].p, 0, size);
	return (intptr_t)blocks[i].p;
}

static int block_of(intptr_t mem)
{
	int i;
	for (i = 0; i < nblocks; i++)
		if (blocks[i].used && (intptr_t)blocks[i].p == mem)
			return i;
	return -1;
}

API int LocalFree(intptr_t mem)
{
	int i = block_of(mem);
	if (i < 0)
	{
		fail(ERROR_INVALID_HANDLE);
		return (int)mem;
	}
	blocks[i].used = 0;
	return 0;
}

API intptr_t LocalReAlloc(intptr_t mem, int bytes, int flags)
{
	int i = block_of(mem);
	intptr_t moved;
	if (i < 0)
		return fail(ERROR_INVALID_HANDLE);
	if (bytes <= blocks[i].size)
		return mem;
	if (!(flags & 2)) /* LMEM_MOVEABLE */
		return fail(8);
	moved = LocalAlloc(flags & 0x40, bytes);
	if (moved)
	{
		memcpy((void *)moved, blocks[i].p, blocks[i].size);
		blocks[i].used = 0;
	}
	return moved;
}

/* ---- device facts through the system calls ---- */

/* SPI_GETPLATFORMTYPE and SPI_GETOEMINFO: UTF-16 with a NUL, in a buffer of size bytes. */
API int SystemParametersInfo(int action, int size, uint16_t *buf, int winIni)
{
	char text[256];
	uint16_t wide[256];
	int n;
	if ((action != 0x101 || !fact("platform", text, sizeof text)) && (action != 0x102 || !fact("oem", text, sizeof text)))
		return fail(ERROR_INVALID_PARAMETER);
	n = utf8_to_16(text, wide, 256) + 1;
	if (!buf || size < n * 2)
		return fail(ERROR_INSUFFICIENT_BUFFER);
	memcpy(buf, wide, n * 2);
	return TRUE;
}

API int GetUserDefaultLCID(void)
{
	return fact_int("lcid", 1033);
}

API int GetSystemDefaultLCID(void)
{
	return GetUserDefaultLCID();
}

API int GetUserDefaultUILanguage(void)
{
	return GetUserDefaultLCID() & 0xFFFF;
}

API int GetSystemDefaultUILanguage(void)
{
	return GetUserDefaultUILanguage();
}

/* The screen: 240 by 320 at 96 DPI, scaled by the DPI of the facts. */
API int GetSystemMetrics(int index)
{
	int dx = fact_int("dpix", 96), dy = fact_int("dpiy", 96);
	switch (index)
	{
	case 0: /* SM_CXSCREEN */
		return 240 * dx / 96;
	case 1: /* SM_CYSCREEN */
		return 320 * dy / 96;
	case 11: /* SM_CXICON */
		return 32 * dx / 96;
	case 12: /* SM_CYICON */
		return 32 * dy / 96;
	case 49: /* SM_CXSMICON */
		return 16 * dx / 96;
	case 50: /* SM_CYSMICON */
		return 16 * dy / 96;
	}
	return 0;
}

API intptr_t GetDC(intptr_t hwnd)
{
	intptr_t dc;
	if (hwnd && !wnd_valid(hwnd))
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	if ((dc = handle_new(H_DC)))
		handle_get(dc, H_DC)->n = (int)hwnd;
	return dc;
}

API int ReleaseDC(intptr_t hwnd, intptr_t dc)
{
	handle_t *slot = handle_get(dc, H_DC);
	if (!slot || slot->n != (int)hwnd)
		return 0;
	handle_free(dc);
	return 1;
}

API int GetDeviceCaps(intptr_t dc, int index)
{
	if (!handle_get(dc, H_DC))
		return fail(ERROR_INVALID_HANDLE);
	switch (index)
	{
	case 8: /* HORZRES */
		return GetSystemMetrics(0);
	case 10: /* VERTRES */
		return GetSystemMetrics(1);
	case 88: /* LOGPIXELSX */
		return fact_int("dpix", 96);
	case 90: /* LOGPIXELSY */
		return fact_int("dpiy", 96);
	}
	return 0;
}

/* ---- power, sound and LEDs ---- */

API int SetSystemPowerState(const char *state, int flags, int options)
{
	if ((!state || !*state) && !flags)
		return ERROR_INVALID_PARAMETER;
	say("power state %s, flags 0x%x", state ? state : "(none)", flags);
	return 0;
}

/* Plays only a file that exists and is RIFF/WAVE; no sound stops what plays. */
API int PlaySound(const char *sound, intptr_t module, unsigned flags)
{
	char path[1024], head[12];
	FILE *f;
	int wave;
	if (!sound)
		return TRUE;
	if (!(f = fopen(dev_path(sound, path, sizeof path), "rb")))
		return fail(ERROR_FILE_NOT_FOUND);
	wave = fread(head, 1, sizeof head, f) == sizeof head && memcmp(head, "RIFF", 4) == 0 && memcmp(head + 8, "WAVE", 4) == 0;
	fclose(f);
	if (!wave)
		return fail(ERROR_INVALID_PARAMETER);
	say("plays %s", sound);
	return TRUE;
}

typedef struct
{
	int32_t LedNum, OffOnBlink, TotalCycleTime, OnTime, OffTime, MetaCycleOn, MetaCycleOff;
} NLED_SETTINGS_INFO;

typedef struct
{
	uint32_t LedNum;
	int32_t lCycleAdjust;
	int32_t fAdjustTotalCycleTime, fAdjustOnTime, fAdjustOffTime, fMetaCycleOn, fMetaCycleOff;
} NLED_SUPPORTS_INFO;

#define MAX_LEDS 16
static NLED_SETTINGS_INFO leds[MAX_LEDS];

static int led_count(void)
{
	int n = fact_int("leds", 0);
	return n < 0 ? 0 : n > MAX_LEDS ? MAX_LEDS : n;
}

/* NLED_COUNT_INFO_ID, NLED_SUPPORTS_INFO_ID (for the LedNum given) or NLED_SETTINGS_INFO_ID. */
API int NLedGetDeviceInfo(short id, void *out)
{
	NLED_SUPPORTS_INFO *supports = out;
	NLED_SETTINGS_INFO *settings = out;
	if (!out)
		return fail(ERROR_INVALID_PARAMETER);
	switch (id)
	{
	case 0:
		*(uint32_t *)out = led_count();
		return TRUE;
	case 1:
		if (supports->LedNum >= (uint32_t)led_count())
			return fail(ERROR_INVALID_PARAMETER);
		supports->lCycleAdjust = 1000;
		supports->fAdjustTotalCycleTime = supports->fAdjustOnTime = supports->fAdjustOffTime = TRUE;
		supports->fMetaCycleOn = supports->fMetaCycleOff = FALSE;
		return TRUE;
	case 2:
		if (settings->LedNum < 0 || settings->LedNum >= led_count())
			return fail(ERROR_INVALID_PARAMETER);
		id = (short)settings->LedNum;
		*settings = leds[id];
		settings->LedNum = id;
		return TRUE;
	}
	return fail(ERROR_INVALID_PARAMETER);
}

API int NLedSetDevice(short id, const NLED_SETTINGS_INFO *settings)
{
	static const char *state[] = { "off", "on", "blinking" };
	if (id != 2 || !settings || settings->LedNum < 0 || settings->LedNum >= led_count() ||
		settings->OffOnBlink < 0 || settings->OffOnBlink > 2)
		return fail(ERROR_INVALID_PARAMETER);
	leds[settings->LedNum] = *settings;
	say("LED %d %s", settings->LedNum, state[settings->OffOnBlink]);
	return TRUE;
}
