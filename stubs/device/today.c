/* Stand-in for the phone (Windows Mobile device): the helper DLL's home-screen ("Today") calls,
 * the Today plug-in itself (a window of the device that shows the items the client sends it and
 * prints them), the registration of the client and the Today item, and COM DLL registration. */
#include "device.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define WM_USER 0x0400
#define FWM_FETION_START (WM_USER + 100)
#define FWM_FETION_END (FWM_FETION_START + 1)
#define FWM_HORT_START (FWM_FETION_START + 2)
#define FWM_HORT_END (FWM_FETION_START + 3)
#define FWM_HORT_CLEAR (FWM_FETION_START + 4)
#define FWM_HORT_BEGIN_UPDATE (FWM_FETION_START + 5)
#define FWM_HORT_END_UPDATE (FWM_FETION_START + 6)
#define FWM_HORT_IS_FETION_ALIVE (FWM_FETION_START + 8)
#define CDTOKEN_UPDATE 0

typedef struct
{
	char key[128], image[260], sender[128], text[512];
	int64_t time;
	int order;
} item_t;

static item_t *items;
static int nitems, items_room;
static intptr_t plugin, client;
static int today_enabled, client_lines;
static char today_dll[260], client_path[260];

/* One item: key, image file, sender, text and FILETIME, each ended by a NUL. */
static int item_add(const uint16_t *data, int units)
{
	char field[5][512];
	int f = 0, start = 0, i;
	for (i = 0; i < units && f < 5; i++)
		if (data[i] == 0)
		{
			utf16_to_8(data + start, i - start, field[f++], sizeof field[0]);
			start = i + 1;
		}
	if (f < 5)
		return FALSE;
	if (nitems == items_room)
	{
		items_room = items_room ? items_room * 2 : 16;
		items = realloc(items, items_room * sizeof *items);
	}
	snprintf(items[nitems].key, sizeof items->key, "%s", field[0]);
	snprintf(items[nitems].image, sizeof items->image, "%s", field[1]);
	snprintf(items[nitems].sender, sizeof items->sender, "%s", field[2]);
	snprintf(items[nitems].text, sizeof items->text, "%s", field[3]);
	items[nitems].time = strtoll(field[4], NULL, 10);
	items[nitems].order = nitems;
	nitems++;
	return TRUE;
}

static int by_time(const void *a, const void *b)
{
	const item_t *x = a, *y = b;
	return x->time != y->time ? (x->time < y->time ? -1 : 1) : x->order - y->order;
}

/* Shows the items sorted by time, as many as the client's registered line count allows. */
static void show_items(void)
{
	int i, n = client_lines > 0 && client_lines < nitems ? client_lines : nitems;
	qsort(items, nitems, sizeof *items, by_time);
	say("today shows %d items", n);
	for (i = 0; i < n; i++)
		say("today item %d: %s | %s | %s | %s", i + 1, items[i].sender, items[i].text, items[i].key, items[i].image);
}

static intptr_t plugin_proc(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam)
{
	const COPYDATASTRUCT *cd = (const COPYDATASTRUCT *)lParam;
	switch (msg)
	{
	case FWM_FETION_START:
		client = wParam;
		return TRUE;
	case FWM_FETION_END:
		client = 0;
		return TRUE;
	case FWM_HORT_CLEAR:
		nitems = 0;
		show_items();
		return TRUE;
	case FWM_HORT_BEGIN_UPDATE:
		nitems = 0;
		return TRUE;
	case WM_COPYDATA:
		return cd && cd->dwData == CDTOKEN_UPDATE && item_add(cd->lpData, cd->cbData / 2);
	case FWM_HORT_END_UPDATE:
		show_items();
		return TRUE;
	}
	return 0;
}

/* The plug-in starts: it asks the client whether it is alive and gives it the plug-in's window. */
static int plugin_start(void)
{
	if (plugin)
		return FALSE;
	plugin = wnd_create("HorT", "HorT", plugin_proc);
	nitems = 0;
	say("today plug-in started");
	if (client && wnd_send(client, FWM_HORT_IS_FETION_ALIVE, 0, 0))
		wnd_send(client, FWM_HORT_START, plugin, 0);
	return TRUE;
}

static int plugin_stop(void)
{
	if (!plugin)
		return FALSE;
	if (client)
		wnd_send(client, FWM_HORT_END, 0, 0);
	wnd_destroy(plugin);
	plugin = 0;
	say("today plug-in ended");
	return TRUE;
}

API intptr_t apiInitFetionHorT(intptr_t self)
{
	client = self;
	return plugin;
}

API void apiClearFetionHorT(intptr_t today)
{
	if (today)
		wnd_send(today, FWM_HORT_CLEAR, 0, 0);
}

/* The text comes as UTF-16 (the declaration asks for it), len characters with embedded NULs. */
API int apiCopyDataToFetionHorT(intptr_t today, intptr_t from, int token, const uint16_t *str, int len)
{
	COPYDATASTRUCT cd;
	if (!wnd_valid(today))
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	if (len < 0 || (!str && len))
		return fail(ERROR_INVALID_PARAMETER);
	cd.dwData = token;
	cd.cbData = len * 2;
	cd.lpData = (void *)str;
	return wnd_send(today, WM_COPYDATA, from, (intptr_t)&cd) != 0;
}

/* Enable and Start report whether the plug-in started, Disable and Stop whether it ended. */
API int apiEnableToday(int enable)
{
	today_enabled = enable;
	return enable ? plugin_start() : plugin_stop();
}

API int apiStartToday(void)
{
	return today_enabled ? plugin_start() : fail(ERROR_INVALID_PARAMETER);
}

API int apiStopToday(void)
{
	return plugin_stop();
}

API int apiRegisterToday(const char *dll)
{
	if (!dll || !*dll)
		return fail(ERROR_INVALID_PARAMETER);
	snprintf(today_dll, sizeof today_dll, "%s", dll);
	return TRUE;
}

API int apiUnregisterToday(void)
{
	if (!*today_dll)
		return fail(ERROR_FILE_NOT_FOUND);
	*today_dll = 0;
	return TRUE;
}

/* The client: its install folder must exist; the plug-in shows at most lines items. */
API int apiRegisterFetion(const char *path, int lines, const char *prefix)
{
	char real[1024];
	struct stat st;
	if (!path || stat(dev_path(path, real, sizeof real), &st) != 0 || !S_ISDIR(st.st_mode))
		return fail(ERROR_PATH_NOT_FOUND);
	if (lines <= 0)
		return fail(ERROR_INVALID_PARAMETER);
	snprintf(client_path, sizeof client_path, "%s", path);
	client_lines = lines;
	say("client registered at %s, %d lines, SMS prefix \"%s\"", path, lines, prefix ? prefix : "");
	return TRUE;
}

API int apiUnregisterFetion(void)
{
	if (!*client_path)
		return fail(ERROR_FILE_NOT_FOUND);
	*client_path = 0;
	client_lines = 0;
	return TRUE;
}

/* ---- COM DLL registration: HRESULTs; the DLL must exist to be (un)registered ---- */

#define MAX_COM 32
static char com_dlls[MAX_COM][260];

static int com_find(const char *dll)
{
	int i;
	for (i = 0; i < MAX_COM; i++)
		if (strcmp(com_dlls[i], dll) == 0)
			return i;
	return -1;
}

static int com_exists(const char *dll)
{
	char real[1024];
	struct stat st;
	return dll && *dll && stat(dev_path(dll, real, sizeof real), &st) == 0 && S_ISREG(st.st_mode);
}

API int apiRegisterComDll(const char *dll)
{
	int i;
	if (!com_exists(dll))
		return HRESULT_FILE_NOT_FOUND;
	if (com_find(dll) >= 0)
		return S_OK;
	if ((i = com_find("")) < 0)
		return E_FAIL;
	snprintf(com_dlls[i], sizeof com_dlls[i], "%s", dll);
	return S_OK;
}

API int apiUnregisterComDll(const char *dll)
{
	int i;
	if (!com_exists(dll))
		return HRESULT_FILE_NOT_FOUND;
	if ((i = com_find(dll)) < 0)
		return S_FALSE;
	*com_dlls[i] = 0;
	return S_OK;
}
