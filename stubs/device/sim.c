/* Stand-in for the phone (Windows Mobile device): the SIM cards. The dual-SIM phone's OEM calls
 * read the two slots from the device facts at each open; the IMSI is that of the active card. */
#include "device.h"
#include <stdio.h>
#include <string.h>

typedef struct
{
	int readable, disabled, active;
	char imsi[32];
} slot_t;

static slot_t slots[2];
static int oem_open, slots_loaded;
static intptr_t select_window;

/* "dualsim=yes" and each slot as IMSI,disabled,active (an empty IMSI: no card) or "unreadable". */
static int load_slots(void)
{
	char buf[128], key[8], *comma;
	int i;
	slots_loaded = FALSE;
	if (!fact("dualsim", buf, sizeof buf) || strcmp(buf, "yes") != 0)
		return FALSE;
	for (i = 0; i < 2; i++)
	{
		memset(&slots[i], 0, sizeof slots[i]);
		snprintf(key, sizeof key, "sim%d", i + 1);
		if (!fact(key, buf, sizeof buf) || !(comma = strchr(buf, ',')))
			continue;
		*comma = 0;
		snprintf(slots[i].imsi, sizeof slots[i].imsi, "%s", buf);
		slots[i].readable = sscanf(comma + 1, "%d,%d", &slots[i].disabled, &slots[i].active) == 2;
	}
	return slots_loaded = TRUE;
}

static int usable(int card)
{
	return card >= 1 && card <= 2 && slots[card - 1].readable && *slots[card - 1].imsi && !slots[card - 1].disabled;
}

API int api_OEMN99_Open(void)
{
	return load_slots() ? (oem_open = TRUE) : fail(ERROR_INVALID_PARAMETER);
}

API void api_OEMN99_Close(void)
{
	oem_open = FALSE;
}

API int api_OEMN99_GetSimCardInfo(int card, int *disabled, int *active, char *imsi, int len)
{
	const slot_t *s = slots + card - 1;
	if (!oem_open || card < 1 || card > 2 || !s->readable)
		return fail(ERROR_INVALID_PARAMETER);
	*disabled = s->disabled;
	*active = s->active;
	return put_text(imsi, len, s->imsi);
}

/* Choosing a card closes the selection window. */
API int api_OEMN99_SetActiveCard(int card)
{
	if (!oem_open || !usable(card))
		return fail(ERROR_INVALID_PARAMETER);
	slots[card - 1].active = TRUE;
	slots[2 - card].active = FALSE;
	wnd_destroy(select_window);
	select_window = 0;
	say("SIM card %d is active", card);
	return TRUE;
}

API int api_OEMN99_SwitchNetSelect(void)
{
	return api_OEMN99_SetActiveCard(slots[0].active ? 2 : 1);
}

API int api_OEMN99_ShowNetSelectWindow(void)
{
	if (!oem_open)
		return fail(ERROR_INVALID_PARAMETER);
	if (!select_window)
		select_window = wnd_create("NetSelect", "SIM", NULL);
	say("shows the SIM selection window");
	return TRUE;
}

/* The buffer comes without a length: an IMSI has at most 15 digits. */
API void apiGetIMSI(char *buf)
{
	char imsi[32] = "";
	int i;
	if (!slots_loaded && !load_slots())
		fact("imsi", imsi, sizeof imsi);
	for (i = 0; i < 2 && !*imsi; i++)
		if (slots[i].readable && slots[i].active)
			snprintf(imsi, sizeof imsi, "%s", slots[i].imsi);
	put_text(buf, 16, imsi);
}

/* ---- the SIM phonebook (cellcore and the helper DLL): HRESULTs, indexes from 1 ---- */

#define STORAGES 5
#define MAX_ADDRESS 40
#define MAX_TEXT 20
typedef struct
{
	int used, params, type, plan;
	char address[4 * MAX_ADDRESS + 1], text[4 * MAX_TEXT + 1];
} entry_t;

/* SIM_PBSTORAGE_EMERGENCY, _FIXEDDIALING, _LASTDIALING, _OWNNUMBERS and _SIM */
static const int totals[STORAGES] = { 5, 20, 10, 4, 250 };
static entry_t book_emergency[5], book_fixed[20], book_last[10], book_own[4], book_sim[250];
static entry_t *books[STORAGES] = { book_emergency, book_fixed, book_last, book_own, book_sim };

typedef struct
{
	uint32_t cbSize, dwParams, dwPBStorages, dwMinPBIndex, dwMaxPBIndex, dwMaxPBEAddressLength, dwMaxPBETextLength,
		dwLockFacilities, dwReadMsgStorages, dwWriteMsgStorages, dwNumLockingPwdLengths;
	uint32_t rgLockingPwdLengths[10][2];
} SIMCAPS;

/* The storage's slot for a SIM_PBSTORAGE_* flag, or -1. */
static int storage(intptr_t sim, int location)
{
	int i;
	for (i = 0; handle_get(sim, H_SIM) && i < STORAGES; i++)
		if (location == 1 << i)
			return i;
	return -1;
}

static entry_t *entry(intptr_t sim, int location, unsigned index)
{
	int s = storage(sim, location);
	return s < 0 || index < 1 || index > (unsigned)totals[s] ? NULL : &books[s][index - 1];
}

API intptr_t SimInitialize(int flags, int callback, int param, intptr_t *sim)
{
	*sim = handle_new(H_SIM);
	return *sim ? S_OK : E_FAIL;
}

API intptr_t SimDeinitialize(intptr_t sim)
{
	if (!handle_get(sim, H_SIM))
		return E_INVALIDARG;
	handle_free(sim);
	return S_OK;
}

API intptr_t SimGetPhonebookStatus(intptr_t sim, int location, int *used, int *total)
{
	int s = storage(sim, location), i;
	if (s < 0)
		return E_INVALIDARG;
	for (*used = i = 0; i < totals[s]; i++)
		*used += books[s][i].used;
	*total = totals[s];
	return S_OK;
}

API intptr_t SimGetDevCaps(intptr_t sim, int type, SIMCAPS *caps)
{
	if (!handle_get(sim, H_SIM) || !caps || caps->cbSize != sizeof *caps || !(type & 0x3F))
		return E_INVALIDARG;
	memset(caps, 0, sizeof *caps);
	caps->cbSize = sizeof *caps;
	caps->dwParams = type & 0x3F;
	caps->dwPBStorages = 0x1F;
	caps->dwMinPBIndex = 1;
	caps->dwMaxPBIndex = totals[STORAGES - 1];
	caps->dwMaxPBEAddressLength = MAX_ADDRESS;
	caps->dwMaxPBETextLength = MAX_TEXT;
	return S_OK;
}

/* SIM_PBINDEX_FIRSTAVAILABLE (-1) takes the first free entry; lengths are in characters. */
API intptr_t apiSimWritePhonebookEntry(intptr_t sim, int location, int index, int params, const char *address, int type,
	int plan, const char *text)
{
	uint16_t wide[MAX_ADDRESS + 2];
	int s = storage(sim, location);
	entry_t *e;
	if (s < 0 || !address || !text || utf8_to_16(address, wide, MAX_ADDRESS + 2) > MAX_ADDRESS ||
		utf8_to_16(text, wide, MAX_TEXT + 2) > MAX_TEXT)
		return E_INVALIDARG;
	if (index == -1)
		for (index = 1; index <= totals[s] && books[s][index - 1].used; index++)
			;
	if (index == totals[s] + 1)
		return E_FAIL;
	if (!(e = entry(sim, location, index)))
		return E_INVALIDARG;
	e->used = TRUE;
	e->params = params;
	e->type = type;
	e->plan = plan;
	snprintf(e->address, sizeof e->address, "%s", address);
	snprintf(e->text, sizeof e->text, "%s", text);
	return S_OK;
}

API intptr_t apiSimReadPhonebookEntry(intptr_t sim, unsigned location, unsigned index, int *params, char *address,
	int addressLen, int *type, int *plan, char *text, int textLen)
{
	const entry_t *e = entry(sim, location, index);
	if (!e)
		return E_INVALIDARG;
	if (!e->used)
		return HRESULT_NOT_FOUND;
	*params = e->params;
	*type = e->type;
	*plan = e->plan;
	return put_text(address, addressLen, e->address) && put_text(text, textLen, e->text) ? S_OK : E_INVALIDARG;
}

API intptr_t SimDeletePhonebookEntry(intptr_t sim, unsigned location, unsigned index)
{
	entry_t *e = entry(sim, location, index);
	if (!e)
		return E_INVALIDARG;
	if (!e->used)
		return HRESULT_NOT_FOUND;
	e->used = FALSE;
	return S_OK;
}
