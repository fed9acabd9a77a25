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
