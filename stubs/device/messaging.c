/* Stand-in for the phone (Windows Mobile device): the helper DLL's messaging calls. Sending an
 * SMS, showing a notification and TextOut print a line; the SMS inbox (MAPI), the SMS rule and
 * the notification shown keep their state for the calls that read it. */
#include "device.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

static int send_sms(const char *number, const char *body, const char *coding)
{
	if (!number || !*number)
		return fail(ERROR_INVALID_PARAMETER);
	say("sends SMS (%s) to %s: %s", coding, number, body ? body : "");
	return TRUE;
}

API int apiSendSms(const char *number, const char *body)
{
	return send_sms(number, body, "7-bit");
}

API int apiSendSmsUnicode(const char *number, const char *body)
{
	return send_sms(number, body, "UCS-2");
}

API void apiTextOut(intptr_t hwnd, const char *text)
{
	say("TextOut to window %ld: %s", (long)hwnd, text ? text : "");
}

/* ---- the SMS inbox; a message's ID is 8 bytes: "SMS" and its number ---- */

typedef struct
{
	int id, flags;
	char number[64], subject[1024], sender[128];
	time_t time;
} sms_t;

#define MAX_SMS 512
static sms_t inbox[MAX_SMS];
static int nsms, next_sms = 1, mapi_open;

static sms_t *sms_at(intptr_t h)
{
	handle_t *slot = handle_get(h, H_SMS);
	int i;
	for (i = 0; mapi_open && slot && i < nsms; i++)
		if (inbox[i].id == slot->n)
			return &inbox[i];
	fail(ERROR_INVALID_HANDLE);
	return NULL;
}

static intptr_t sms_open(const sms_t *sms)
{
	intptr_t h = handle_new(H_SMS);
	if (h)
		handle_get(h, H_SMS)->n = sms->id;
	return h;
}

API int apiOpenFetionMAPI(intptr_t hwnd)
{
	if (mapi_open)
		return fail(ERROR_ALREADY_EXISTS);
	return mapi_open = TRUE;
}

API void apiCloseFetionMAPI(void)
{
	mapi_open = FALSE;
}

API int apiGetInboxCount(void)
{
	return mapi_open ? nsms : fail(ERROR_INVALID_HANDLE);
}

API int apiCreateSMS(const char *number, const char *subject, const char *sender, int flags)
{
	sms_t *sms = &inbox[nsms];
	if (!mapi_open || !number || !*number || nsms == MAX_SMS)
		return fail(ERROR_INVALID_PARAMETER);
	memset(sms, 0, sizeof *sms);
	sms->id = next_sms++;
	sms->flags = flags;
	sms->time = time(NULL);
	snprintf(sms->number, sizeof sms->number, "%s", number);
	snprintf(sms->subject, sizeof sms->subject, "%s", subject ? subject : "");
	snprintf(sms->sender, sizeof sms->sender, "%s", sender ? sender : "");
	nsms++;
	return TRUE;
}

API intptr_t apiGetSMSHandle(int index)
{
	if (!mapi_open || index < 0 || index >= nsms)
		return fail(ERROR_INVALID_PARAMETER);
	return sms_open(&inbox[index]);
}

API int apiGetSMSInfo(intptr_t h, char *number, int numberLen, char *subject, int subjectLen, char *time, int timeLen,
	char *sender, int senderLen, int *flags)
{
	const sms_t *sms = sms_at(h);
	char when[32];
	if (!sms)
		return FALSE;
	strftime(when, sizeof when, "%Y-%m-%d %H:%M:%S", localtime(&sms->time));
	*flags = sms->flags;
	return put_text(number, numberLen, sms->number) && put_text(subject, subjectLen, sms->subject) &&
		put_text(time, timeLen, when) && put_text(sender, senderLen, sms->sender);
}

/* *len goes in as the buffer's size and comes back as the ID's. */
API int apiGetSMSID(intptr_t h, unsigned char *buf, int *len)
{
	const sms_t *sms = sms_at(h);
	if (!sms)
		return FALSE;
	if (!buf || *len < 8)
	{
		*len = 8;
		return fail(ERROR_INSUFFICIENT_BUFFER);
	}
	memcpy(buf, "SMS", 4);
	memcpy(buf + 4, &sms->id, 4);
	*len = 8;
	return TRUE;
}

API intptr_t apiGetSMSHandle_ByID(const unsigned char *buf, int len)
{
	int i, id;
	if (mapi_open && buf && len == 8 && memcmp(buf, "SMS", 4) == 0)
	{
		memcpy(&id, buf + 4, 4);
		for (i = 0; i < nsms; i++)
			if (inbox[i].id == id)
				return sms_open(&inbox[i]);
	}
	return fail(ERROR_FILE_NOT_FOUND);
}

API int apiReleaseSMSHandle(intptr_t h)
{
	if (!handle_get(h, H_SMS))
		return fail(ERROR_INVALID_HANDLE);
	handle_free(h);
	return TRUE;
}

API int apiSetSMSReadFlag(intptr_t h, int read)
{
	sms_t *sms = sms_at(h);
	if (!sms)
		return FALSE;
	sms->flags = read ? sms->flags | 1 : sms->flags & ~1; /* MSGFLAG_READ */
	return TRUE;
}

API int apiDeleteSMS(intptr_t h)
{
	sms_t *sms = sms_at(h);
	if (!sms)
		return FALSE;
	memmove(sms, sms + 1, (inbox + --nsms - sms) * sizeof *sms);
	return TRUE;
}

API int apiDeleteAllSMS(void)
{
	if (!mapi_open)
		return fail(ERROR_INVALID_HANDLE);
	nsms = 0;
	return TRUE;
}

/* ---- the SMS rule: registered once, then bound to a window with its options ---- */

static int rule_registered, rule_running;
static intptr_t rule_window;
static int rule_options[5];
static char rule_prefixes[256];

API int apiRegisterFetionMapiRule(void)
{
	if (rule_registered)
		return fail(ERROR_ALREADY_EXISTS);
	return rule_registered = TRUE;
}

static int rule_start(const char *how)
{
	if (!rule_registered || !wnd_valid(rule_window))
		return fail(ERROR_INVALID_PARAMETER);
	rule_running = TRUE;
	say("SMS rule %s for window %ld: client messages %d (removed %d), other SMS %d (removed %d, read %d), prefixes \"%s\"",
		how, (long)rule_window, rule_options[0], rule_options[1], rule_options[2], rule_options[3], rule_options[4],
		rule_prefixes);
	return TRUE;
}

API int apiEnableFetionMapiRuleEx(intptr_t hwnd, int client, int clientRemove, int sms, int smsRemove, int smsRead,
	const char *prefixes)
{
	if (!wnd_valid(hwnd))
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	rule_window = hwnd;
	rule_options[0] = client;
	rule_options[1] = clientRemove;
	rule_options[2] = sms;
	rule_options[3] = smsRemove;
	rule_options[4] = smsRead;
	snprintf(rule_prefixes, sizeof rule_prefixes, "%s", prefixes ? prefixes : "");
	return rule_start("on");
}

/* The client's own messages, taken out of the system inbox. */
API int apiEnableFetionMapiRule(intptr_t hwnd)
{
	return apiEnableFetionMapiRuleEx(hwnd, TRUE, TRUE, FALSE, FALSE, FALSE, NULL);
}

API int apiRestartFetionMapiRule(void)
{
	return rule_start("restarted");
}

API int apiIsFetionMapiRuleRunning(void)
{
	return rule_running;
}

API int apiDisableFetionMapiRule(void)
{
	if (!rule_running)
		return fail(ERROR_INVALID_PARAMETER);
	rule_running = FALSE;
	say("SMS rule off");
	return TRUE;
}

/* ---- the notification: one shown at a time, for the window given to init ---- */

enum { NOTIFY_NONE, NOTIFY_SINGLE, NOTIFY_MULTI, NOTIFY_DEFAULT };
static intptr_t notify_window;
static int notify_shown;
static char notify_key[128];

API int apiInitNotify(intptr_t hwnd)
{
	if (!wnd_valid(hwnd))
		return fail(ERROR_INVALID_WINDOW_HANDLE);
	notify_window = hwnd;
	return TRUE;
}

static int notify_show(int kind, const char *key)
{
	if (!notify_window)
		return fail(ERROR_INVALID_HANDLE);
	notify_shown = kind;
	snprintf(notify_key, sizeof notify_key, "%s", key ? key : "");
	return TRUE;
}

API int apiSetSingleNotify(const char *number, const char *nick, const char *text, const char *key, const char *photo)
{
	if (!number || !*number || !notify_show(NOTIFY_SINGLE, key))
		return fail(ERROR_INVALID_PARAMETER);
	say("notification from %s (%s): %s [photo %s]", nick ? nick : "", number, text ? text : "", photo ? photo : "");
	return TRUE;
}

API int apiSetMultiNotify(int count)
{
	if (count <= 0 || !notify_show(NOTIFY_MULTI, NULL))
		return fail(ERROR_INVALID_PARAMETER);
	say("notification: %d new messages", count);
	return TRUE;
}

API int apiSetDefaultNotify(void)
{
	if (!notify_show(NOTIFY_DEFAULT, NULL))
		return FALSE;
	say("notification: new messages");
	return TRUE;
}

/* The key of the single notification shown. */
API int apiGetNotifyKey(char *buf, int len)
{
	return notify_shown == NOTIFY_SINGLE ? put_text(buf, len, notify_key) : fail(ERROR_FILE_NOT_FOUND);
}

API int apiClearNotify(void)
{
	if (!notify_shown)
		return fail(ERROR_FILE_NOT_FOUND);
	notify_shown = NOTIFY_NONE;
	say("notification cleared");
	return TRUE;
}

API int apiDestroyNotify(void)
{
	if (!notify_window)
		return fail(ERROR_INVALID_HANDLE);
	notify_window = 0;
	notify_shown = NOTIFY_NONE;
	return TRUE;
}
