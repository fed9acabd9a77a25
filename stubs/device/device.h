/* Stand-in for the phone (Windows Mobile device): what the files of stubs/device share.
 * The device's DLLs (coredll, aygshell, cellcore, phone, the client's helper DLL and the camera
 * DLL) are one shared library here, libdevice.so, onto which Mono's dllmap sends every DllImport.
 * Arguments arrive as Mono marshals them: string as UTF-8 char*, StringBuilder as a char buffer,
 * bool as a 4-byte int, structs by ref as pointers. */
#ifndef DEVICE_H
#define DEVICE_H

#include <stdint.h>

#define API __attribute__((visibility("default")))
#define TRUE 1
#define FALSE 0

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_PATH_NOT_FOUND 3
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_ALREADY_EXISTS 183
#define ERROR_NOT_OWNER 288
#define ERROR_INVALID_WINDOW_HANDLE 1400
#define S_OK 0
#define S_FALSE 1
#define E_FAIL ((int)0x80004005)
#define E_INVALIDARG ((int)0x80070057)
#define HRESULT_NOT_FOUND ((int)0x80070490)
#define HRESULT_FILE_NOT_FOUND ((int)0x80070002)

#define WM_COPYDATA 0x004A

typedef intptr_t (*wndproc_t)(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam);

typedef struct
{
	intptr_t dwData;
	uint32_t cbData;
	void *lpData;
} COPYDATASTRUCT;

/* Prints one line to stderr for an action that leaves nothing to read back. */
void say(const char *fmt, ...) __attribute__((format(printf, 1, 2)));
/* Sets the last error (also errno, which Mono reads for SetLastError) and returns 0. */
int fail(int err);

/* Device facts: key=value lines of stubs/device.facts, or of the file that $DEVICE_FACTS names;
 * the last line of a key wins. The file is read at each call. */
const char *fact(const char *key, char *buf, int len);
int fact_int(const char *key, int def);

/* A device path (with backslashes) as a path of this machine, under the fact "root". */
const char *dev_path(const char *path, char *out, int len);
/* Copies UTF-8 text into a caller's buffer of len bytes, cut to fit; FALSE for no buffer. */
int put_text(char *buf, int len, const char *s);
/* UTF-8 to UTF-16: at most max units, NUL-ended; returns the units written before the NUL. */
int utf8_to_16(const char *s, uint16_t *out, int max);
/* n UTF-16 units (n < 0: up to the NUL) to UTF-8 in out; NUL-ended. */
void utf16_to_8(const uint16_t *s, int n, char *out, int len);
/* The time now as a FILETIME count. */
int64_t filetime_now(void);

/* Handles of the device: a type and a slot; 0 is no handle. */
enum { H_FREE, H_PROC, H_MUTEX, H_DC, H_LOG, H_CONTACT, H_SMS, H_SIM };
typedef struct
{
	int type;
	int n;
	void *p;
	char name[64];
} handle_t;
intptr_t handle_new(int type);
handle_t *handle_get(intptr_t h, int type);
/* The handle of the type with that name, or 0. */
intptr_t handle_find(int type, const char *name);
void handle_free(intptr_t h);

/* Windows of the device. */
intptr_t wnd_create(const char *cls, const char *name, wndproc_t proc);
int wnd_valid(intptr_t hwnd);
void wnd_destroy(intptr_t hwnd);
intptr_t wnd_send(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam);
API intptr_t FindWindow(const char *cls, const char *name);

#endif
