/* Stand-in for the phone (Windows Mobile device): dialling (phone.dll), the call log and the
 * contact store, as the helper DLL serves them. A dialled number becomes an outgoing call-log
 * record; contact values are kept per handle until they are saved. */
#include "device.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* ---- dialling and the call log, newest record first ---- */

typedef struct
{
	int id;
	int64_t start, end;
	int iom, outgoing, connected, ended, roam, cidt;
	char number[64], name[128], nametype[16], note[256];
} call_t;

#define MAX_CALLS 256
static call_t calls[MAX_CALLS];
static int ncalls, next_call = 1;

typedef struct
{
	intptr_t cbSize;
	intptr_t dwFlags;
	const uint16_t *pszDestAddress;
} PHONEMAKECALLINFO;

/* PMCF_DEFAULT or PMCF_PROMPTBEFORECALLING; the call is placed, no network answers it. */
API intptr_t PhoneMakeCall(const PHONEMAKECALLINFO *info)
{
	call_t *c = calls;
	if (!info || info->cbSize < (intptr_t)sizeof *info || !info->pszDestAddress || info->dwFlags < 1 || info->dwFlags > 2)
		return E_INVALIDARG;
	if (!info->pszDestAddress[0])
		return E_INVALIDARG;
	if (ncalls == MAX_CALLS)
		ncalls--;
	memmove(calls + 1, calls, ncalls++ * sizeof *calls);
	memset(c, 0, sizeof *c);
	c->id = next_call++;
	c->start = c->end = filetime_now();
	c->iom = 2; /* IOM_OUTGOING */
	c->outgoing = c->ended = TRUE;
	c->cidt = 2; /* CALLERIDTYPE_AVAILABLE */
	utf16_to_8(info->pszDestAddress, -1, c->number, sizeof c->number);
	say("dials %s%s", c->number, info->dwFlags == 2 ? " after a prompt" : "");
	return S_OK;
}

API intptr_t apiOpenPhoneLog(void)
{
	return handle_new(H_LOG);
}

API void apiClosePhoneLog(intptr_t h)
{
	if (handle_get(h, H_LOG))
		handle_free(h);
}

API int apiGetPhoneLogCount(intptr_t h)
{
	return handle_get(h, H_LOG) ? ncalls : fail(ERROR_INVALID_HANDLE);
}

API int apiGetPhoneLog(intptr_t h, int i, int *id, int64_t *start, int64_t *end, int *iom, int *outgoing,
	int *connected, int *ended, int *roam, int *cidt, char *number, int numberLen, char *name, int nameLen,
	char *nametype, int nametypeLen, char *note, int noteLen)
{
	const call_t *c = calls + i;
	if (!handle_get(h, H_LOG))
		return fail(ERROR_INVALID_HANDLE);
	if (i < 0 || i >= ncalls)
		return fail(ERROR_INVALID_PARAMETER);
	*id = c->id;
	*start = c->start;
	*end = c->end;
	*iom = c->iom;
	*outgoing = c->outgoing;
	*connected = c->connected;
	*ended = c->ended;
	*roam = c->roam;
	*cidt = c->cidt;
	return put_text(number, numberLen, c->number) && put_text(name, nameLen, c->name) &&
		put_text(nametype, nametypeLen, c->nametype) && put_text(note, noteLen, c->note);
}

API int apiDeletePhoneLog_ByIndex(intptr_t h, int i)
{
	if (!handle_get(h, H_LOG))
		return fail(ERROR_INVALID_HANDLE);
	if (i < 0 || i >= ncalls)
		return fail(ERROR_INVALID_PARAMETER);
	memmove(calls + i, calls + i + 1, (--ncalls - i) * sizeof *calls);
	return TRUE;
}

API int apiDeletePhoneLog_ByID(intptr_t h, int id)
{
	int i;
	for (i = 0; i < ncalls; i++)
		if (calls[i].id == id)
			return apiDeletePhoneLog_ByIndex(h, i);
	return handle_get(h, H_LOG) ? fail(ERROR_FILE_NOT_FOUND) : fail(ERROR_INVALID_HANDLE);
}

API int apiDeleteAllPhoneLog(intptr_t h)
{
	if (!handle_get(h, H_LOG))
		return fail(ERROR_INVALID_HANDLE);
	ncalls = 0;
	return TRUE;
}

/* ---- contacts: values by PIMPR id, or named properties and streams by name ---- */

typedef struct
{
	int id;
	char name[64];
	char *val;
	int len;
} prop_t;

typedef struct
{
	int oid;
	int nprops;
	prop_t *props;
} contact_t;

#define MAX_CONTACTS 1024
#define PIMPR_FIRST_NAME 0x0082001F
#define PIMPR_LAST_NAME 0x0084001F
#define PIMPR_MOBILE_TELEPHONE_NUMBER 0x0096001F
static contact_t *store[MAX_CONTACTS];
static int ncontacts, next_oid = 1, poom_open;

static contact_t *contact_copy(const contact_t *from)
{
	contact_t *c = calloc(1, sizeof *c);
	int i;
	if (!from)
		return c;
	*c = *from;
	c->props = calloc(from->nprops + 1, sizeof *c->props);
	for (i = 0; i < from->nprops; i++)
	{
		c->props[i] = from->props[i];
		c->props[i].val = malloc(from->props[i].len + 1);
		memcpy(c->props[i].val, from->props[i].val, from->props[i].len + 1);
	}
	return c;
}

static void contact_free(contact_t *c)
{
	int i;
	for (i = 0; i < c->nprops; i++)
		free(c->props[i].val);
	free(c->props);
	free(c);
}

static prop_t *prop_find(const contact_t *c, int id, const char *name)
{
	int i;
	for (i = 0; i < c->nprops; i++)
		if (id ? c->props[i].id == id : name && !c->props[i].id && strcmp(c->props[i].name, name) == 0)
			return &c->props[i];
	return NULL;
}

static int prop_set(contact_t *c, int id, const char *name, const void *val, int len)
{
	prop_t *p;
	if ((!id && (!name || !*name)) || len < 0 || (!val && len))
		return fail(ERROR_INVALID_PARAMETER);
	if (!(p = prop_find(c, id, name)))
	{
		c->props = realloc(c->props, (c->nprops + 1) * sizeof *c->props);
		p = &c->props[c->nprops++];
		memset(p, 0, sizeof *p);
		p->id = id;
		snprintf(p->name, sizeof p->name, "%s", id ? "" : name);
	}
	free(p->val);
	p->val = malloc(len + 1);
	memcpy(p->val, val, len);
	p->val[len] = 0;
	p->len = len;
	return TRUE;
}

static const char *text_of(const contact_t *c, int id)
{
	const prop_t *p = prop_find(c, id, NULL);
	return p ? p->val : "";
}

/* The contact behind a handle, while the contact store is open. */
static contact_t *contact_at(intptr_t h)
{
	handle_t *slot = handle_get(h, H_CONTACT);
	if (!poom_open || !slot)
	{
		fail(ERROR_INVALID_HANDLE);
		return NULL;
	}
	return slot->p;
}

static int store_index(int oid)
{
	int i;
	for (i = 0; oid && i < ncontacts; i++)
		if (store[i]->oid == oid)
			return i;
	return -1;
}

/* A handle to a copy of the stored contact (NULL: a new one). */
static intptr_t contact_open(const contact_t *from)
{
	intptr_t h;
	if (!poom_open)
		return fail(ERROR_INVALID_HANDLE);
	if ((h = handle_new(H_CONTACT)))
		handle_get(h, H_CONTACT)->p = contact_copy(from);
	return h;
}

API int apiGetDllPlatform(void)
{
	return fact_int("dllplatform", 0);
}

API int apiOpenPoom(intptr_t hwnd)
{
	if (poom_open)
		return fail(ERROR_ALREADY_EXISTS);
	return poom_open = TRUE;
}

API void apiClosePoom(void)
{
	poom_open = FALSE;
}

API int apiGetContactsCount(void)
{
	return poom_open ? ncontacts : fail(ERROR_INVALID_HANDLE);
}

/* Indexes start at 1. */
API intptr_t apiGetContact(int index)
{
	if (index < 1 || index > ncontacts)
		return fail(ERROR_INVALID_PARAMETER);
	return contact_open(store[index - 1]);
}

API intptr_t apiAddContact(void)
{
	return contact_open(NULL);
}

API int apiGetContactID(intptr_t h)
{
	contact_t *c = contact_at(h);
	return c ? c->oid : 0;
}

API intptr_t apiGetContact_ByID(int oid)
{
	int i = store_index(oid);
	return i < 0 ? fail(ERROR_FILE_NOT_FOUND) : contact_open(store[i]);
}

API int apiGetContactID_ByIndex(int index)
{
	if (!poom_open || index < 1 || index > ncontacts)
		return fail(ERROR_INVALID_PARAMETER);
	return store[index - 1]->oid;
}

static int get_value(intptr_t h, int id, const char *name, char *buf, int len)
{
	contact_t *c = contact_at(h);
	prop_t *p = c ? prop_find(c, id, name) : NULL;
	return p ? put_text(buf, len, p->val) : fail(ERROR_FILE_NOT_FOUND);
}

static int set_value(intptr_t h, int id, const char *name, const char *value)
{
	contact_t *c = contact_at(h);
	return c && prop_set(c, id, name, value ? value : "", value ? strlen(value) : 0);
}

API int apiContactGetValue(intptr_t h, const char *name, char *buf, int len)
{
	return get_value(h, 0, name, buf, len);
}

API int apiContactSetValue(intptr_t h, const char *name, const char *value)
{
	return set_value(h, 0, name, value);
}

API int apiContactGetValueEx(intptr_t h, int pimpr, char *buf, int len)
{
	return pimpr ? get_value(h, pimpr, NULL, buf, len) : fail(ERROR_INVALID_PARAMETER);
}

API int apiContactSetValueEx(intptr_t h, int pimpr, const char *value)
{
	return pimpr ? set_value(h, pimpr, NULL, value) : fail(ERROR_INVALID_PARAMETER);
}

API int apiContactSetStream(intptr_t h, const char *name, const void *buf, int len)
{
	contact_t *c = contact_at(h);
	return c && prop_set(c, 0, name, buf, len);
}

/* *len goes in as the buffer's size and comes back as the stream's. */
API int apiContactGetStream(intptr_t h, const char *name, void *buf, int *len)
{
	contact_t *c = contact_at(h);
	prop_t *p = c ? prop_find(c, 0, name) : NULL;
	if (!p)
	{
		*len = 0;
		return fail(ERROR_FILE_NOT_FOUND);
	}
	if (!buf || *len < p->len)
	{
		*len = p->len;
		return fail(ERROR_INSUFFICIENT_BUFFER);
	}
	memcpy(buf, p->val, p->len);
	*len = p->len;
	return TRUE;
}

/* Values reach the store only here; a contact deleted meanwhile is not saved again. */
API int apiSaveContact(intptr_t h)
{
	contact_t *c = contact_at(h);
	int i;
	if (!c)
		return FALSE;
	if (!c->oid)
	{
		if (ncontacts == MAX_CONTACTS)
			return fail(ERROR_INVALID_PARAMETER);
		c->oid = next_oid++;
		i = ncontacts++;
	}
	else if ((i = store_index(c->oid)) < 0)
		return fail(ERROR_FILE_NOT_FOUND);
	else
		contact_free(store[i]);
	store[i] = contact_copy(c);
	return TRUE;
}

API int apiReleaseContact(intptr_t h)
{
	contact_t *c = contact_at(h);
	if (!c)
		return FALSE;
	contact_free(c);
	handle_free(h);
	return TRUE;
}

API int apiDeleteContact(intptr_t h)
{
	contact_t *c = contact_at(h);
	int i = c ? store_index(c->oid) : -1;
	if (i < 0)
		return fail(ERROR_FILE_NOT_FOUND);
	contact_free(store[i]);
	memmove(store + i, store + i + 1, (--ncontacts - i) * sizeof *store);
	c->oid = 0;
	return TRUE;
}

API int apiDisplayContact(intptr_t h)
{
	contact_t *c = contact_at(h);
	if (c)
		say("shows contact %d: %s %s", c->oid, text_of(c, PIMPR_FIRST_NAME), text_of(c, PIMPR_LAST_NAME));
	return c != NULL;
}

API int apiEditContact(intptr_t h)
{
	contact_t *c = contact_at(h);
	if (c)
		say("edits contact %d: %s %s", c->oid, text_of(c, PIMPR_FIRST_NAME), text_of(c, PIMPR_LAST_NAME));
	return c != NULL;
}

/* Phone numbers are the text properties from the mobile number (0x96) to the assistant's (0xA1);
 * two numbers are the same when their digits are. */
static int is_phone(int id)
{
	return (id & 0xFFFF) == 31 && (id >> 16) >= 0x96 && (id >> 16) <= 0xA1;
}

static int same_number(const char *a, const char *b)
{
	for (;; a++, b++)
	{
		while (*a && (*a < '0' || *a > '9'))
			a++;
		while (*b && (*b < '0' || *b > '9'))
			b++;
		if (*a != *b)
			return FALSE;
		if (!*a)
			return TRUE;
	}
}

static const char *first_number(const contact_t *c)
{
	int i;
	if (*text_of(c, PIMPR_MOBILE_TELEPHONE_NUMBER))
		return text_of(c, PIMPR_MOBILE_TELEPHONE_NUMBER);
	for (i = 0; i < c->nprops; i++)
		if (is_phone(c->props[i].id) && *c->props[i].val)
			return c->props[i].val;
	return "";
}

static int find_number(const char *number, int mobile_only)
{
	int i, j;
	for (i = 0; poom_open && number && *number && i < ncontacts; i++)
		for (j = 0; j < store[i]->nprops; j++)
		{
			const prop_t *p = &store[i]->props[j];
			if ((mobile_only ? p->id == PIMPR_MOBILE_TELEPHONE_NUMBER : is_phone(p->id)) && same_number(p->val, number))
				return store[i]->oid;
		}
	return fail(ERROR_FILE_NOT_FOUND);
}

API int apiFindContactPhoneNumber(const char *number)
{
	return find_number(number, FALSE);
}

API int apiFindContactMobilePhoneNumber(const char *number)
{
	return find_number(number, TRUE);
}

/* The buffers come without a length: the caller's capacity must hold what is written. */
static int important_values(const contact_t *c, int *id, char *first, char *last, char *number)
{
	if (!c)
		return FALSE;
	if (id)
		*id = c->oid;
	strcpy(first, text_of(c, PIMPR_FIRST_NAME));
	strcpy(last, text_of(c, PIMPR_LAST_NAME));
	strcpy(number, first_number(c));
	return TRUE;
}

API int apiContactGetImportantValues_ByIndex(int index, int *id, char *first, char *last, char *number)
{
	if (!poom_open || index < 1 || index > ncontacts)
		return fail(ERROR_INVALID_PARAMETER);
	return important_values(store[index - 1], id, first, last, number);
}

API int apiContactGetImportantValues_ByHandle(intptr_t h, int *id, char *first, char *last, char *number)
{
	return important_values(contact_at(h), id, first, last, number);
}

API int apiContactGetImportantValues_ById(int oid, char *first, char *last, char *number)
{
	int i = poom_open ? store_index(oid) : -1;
	return i < 0 ? fail(ERROR_FILE_NOT_FOUND) : important_values(store[i], NULL, first, last, number);
}
