/* Stand-in for the phone (Windows Mobile device): processes, mutexes, files and folders, power
 * control and the camera. Processes and files are this machine's; device paths (with
 * backslashes) lie under the fact "root". */
#define _GNU_SOURCE
#include "device.h"
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <signal.h>
#include <spawn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <sys/wait.h>
#include <unistd.h>

extern char **environ;

/* Starts exe with the space-separated args; 0 or the error. */
static int spawn(const char *exe, const char *args, pid_t *pid)
{
	char path[1024], line[1024], *argv[64], *save = NULL, *word;
	int argc = 0;
	if (!exe || !*exe)
		return ERROR_FILE_NOT_FOUND;
	argv[argc++] = (char *)dev_path(exe, path, sizeof path);
	snprintf(line, sizeof line, "%s", args ? args : "");
	for (word = strtok_r(line, " ", &save); word && argc < 63; word = strtok_r(NULL, " ", &save))
		argv[argc++] = word;
	argv[argc] = NULL;
	return posix_spawnp(pid, path, NULL, NULL, argv, environ) ? ERROR_FILE_NOT_FOUND : 0;
}

API int CreateProcess(const char *app, const char *cmdline, int z1, int z2, int z3, int z4, int z5, int z6, int z7, int z8)
{
	pid_t pid;
	int err = spawn(app, cmdline, &pid);
	return err ? fail(err) : TRUE;
}

API int apiStartProcess(const char *exe, const char *args)
{
	return CreateProcess(exe, args, 0, 0, 0, 0, 0, 0, 0, 0);
}

/* TRUE once the process has run to its end. */
API int apiStartAndWaitProcess(const char *exe, const char *args)
{
	pid_t pid;
	int status, err = spawn(exe, args, &pid);
	if (err)
		return fail(err);
	return waitpid(pid, &status, 0) == pid && WIFEXITED(status);
}

/* A program's name is its first argument's file name; ".exe" may end the name asked for. */
API int apiFindProcess(const char *name)
{
	char path[64], line[1024], want[256], *base, *dot, state;
	DIR *proc = opendir("/proc");
	struct dirent *e;
	FILE *f;
	int pid, found = 0;
	if (!name || !proc)
		return fail(ERROR_FILE_NOT_FOUND);
	snprintf(want, sizeof want, "%s", name);
	if ((dot = strrchr(want, '.')) && strcasecmp(dot, ".exe") == 0)
		*dot = 0;
	while (!found && (e = readdir(proc)))
	{
		if (!isdigit((unsigned char)e->d_name[0]) || (pid = atoi(e->d_name)) == getpid())
			continue;
		snprintf(path, sizeof path, "/proc/%d/stat", pid);
		if (!(f = fopen(path, "r")))
			continue;
		state = fscanf(f, "%*d (%*[^)]) %c", &state) == 1 ? state : 'Z';
		fclose(f);
		snprintf(path, sizeof path, "/proc/%d/cmdline", pid);
		if (state == 'Z' || !(f = fopen(path, "r")))
			continue;
		if (fgets(line, sizeof line, f))
		{
			base = strrchr(line, '/') ? strrchr(line, '/') + 1 : line;
			found = strcasecmp(base, want) == 0 || strcasecmp(base, name) == 0 ? pid : 0;
		}
		fclose(f);
	}
	closedir(proc);
	return found ? found : fail(ERROR_FILE_NOT_FOUND);
}

API int apiKillProcess(const char *name)
{
	int pid = apiFindProcess(name);
	return pid && kill(pid, SIGKILL) == 0 ? TRUE : fail(ERROR_FILE_NOT_FOUND);
}

/* Every window here belongs to the calling process, which this call does not end. */
API int apiKillProcessByWindowName(const char *cls, const char *name)
{
	return FindWindow(cls, name) ? fail(5) /* ERROR_ACCESS_DENIED */ : fail(ERROR_FILE_NOT_FOUND);
}

/* A program is started, any other file is opened with its program. */
API int apiShellOpenFile(const char *file)
{
	char path[1024];
	struct stat st;
	if (!file || stat(dev_path(file, path, sizeof path), &st) != 0)
		return fail(ERROR_FILE_NOT_FOUND);
	if (S_ISREG(st.st_mode) && (st.st_mode & S_IXUSR))
		return apiStartProcess(file, NULL);
	say("opens %s", file);
	return TRUE;
}

API intptr_t OpenProcess(int access, int inherit, int pid)
{
	intptr_t h;
	if (pid <= 0 || (kill(pid, 0) != 0 && errno != EPERM))
		return fail(ERROR_INVALID_PARAMETER);
	if ((h = handle_new(H_PROC)))
		handle_get(h, H_PROC)->n = pid;
	return h;
}

API int TerminateProcess(intptr_t h, int code)
{
	handle_t *slot = handle_get(h, H_PROC);
	if (!slot)
		return fail(ERROR_INVALID_HANDLE);
	return kill(slot->n, SIGKILL) == 0 ? TRUE : fail(5);
}

/* ---- mutexes: a name already made gives the same mutex and ERROR_ALREADY_EXISTS ---- */

API intptr_t CreateMutex(intptr_t attributes, int owner, const char *name)
{
	intptr_t h = name && *name ? handle_find(H_MUTEX, name) : 0;
	if (h)
	{
		fail(ERROR_ALREADY_EXISTS);
		return h;
	}
	if ((h = handle_new(H_MUTEX)))
	{
		snprintf(handle_get(h, H_MUTEX)->name, 64, "%s", name ? name : "");
		handle_get(h, H_MUTEX)->n = owner != 0;
		fail(0);
	}
	return h;
}

API int ReleaseMutex(intptr_t h)
{
	handle_t *slot = handle_get(h, H_MUTEX);
	if (!slot)
		return fail(ERROR_INVALID_HANDLE);
	if (slot->n <= 0)
		return fail(ERROR_NOT_OWNER);
	slot->n--;
	return TRUE;
}

/* ---- files and folders ---- */

#define FILE_ATTRIBUTE_READONLY 0x01
API int GetFileAttributes(const char *file)
{
	char path[1024];
	const char *base;
	struct stat st;
	int attributes;
	if (!file || stat(dev_path(file, path, sizeof path), &st) != 0)
	{
		fail(ERROR_FILE_NOT_FOUND);
		return -1;
	}
	attributes = S_ISDIR(st.st_mode) ? 0x10 : 0x20; /* DIRECTORY, ARCHIVE */
	if (!(st.st_mode & S_IWUSR))
		attributes |= FILE_ATTRIBUTE_READONLY;
	base = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
	if (base[0] == '.')
		attributes |= 0x02; /* HIDDEN */
	return attributes;
}

/* Only the read-only attribute lands on this machine's files. */
API int SetFileAttributes(const char *file, int attributes)
{
	char path[1024];
	struct stat st;
	if (!file || stat(dev_path(file, path, sizeof path), &st) != 0)
		return fail(ERROR_FILE_NOT_FOUND);
	return chmod(path, attributes & FILE_ATTRIBUTE_READONLY ? st.st_mode & ~0222 : st.st_mode | S_IWUSR) == 0 ? TRUE : fail(5);
}

static int disk(const char *dir, struct statvfs *vfs)
{
	char path[1024];
	return statvfs(dev_path(dir && *dir ? dir : "\\", path, sizeof path), vfs) == 0 ? TRUE : fail(ERROR_PATH_NOT_FOUND);
}

static int clamp(unsigned long long n)
{
	return n > 0x7FFFFFFF ? 0x7FFFFFFF : (int)n;
}

API int GetDiskFreeSpace(const char *root, int *sectorsPerCluster, int *bytesPerSector, int *freeClusters, int *clusters)
{
	struct statvfs vfs;
	if (!disk(root, &vfs))
		return FALSE;
	*bytesPerSector = 512;
	*sectorsPerCluster = vfs.f_frsize / 512 ? (int)(vfs.f_frsize / 512) : 1;
	*freeClusters = clamp(vfs.f_bavail);
	*clusters = clamp(vfs.f_blocks);
	return TRUE;
}

API int GetDiskFreeSpaceEx(const char *dir, int64_t *available, int64_t *total, int64_t *free)
{
	struct statvfs vfs;
	if (!disk(dir, &vfs))
		return FALSE;
	*available = (int64_t)vfs.f_bavail * vfs.f_frsize;
	*total = (int64_t)vfs.f_blocks * vfs.f_frsize;
	*free = (int64_t)vfs.f_bfree * vfs.f_frsize;
	return TRUE;
}

static void make_dirs(const char *path)
{
	char dir[1024], *p;
	snprintf(dir, sizeof dir, "%s", path);
	for (p = dir + 1; *p; p++)
		if (*p == '/')
		{
			*p = 0;
			mkdir(dir, 0755);
			*p = '/';
		}
	mkdir(dir, 0755);
}

/* The buffer comes without a length: MAX_PATH characters. */
API int SHGetSpecialFolderPath(intptr_t owner, char *buf, int folder, int create)
{
	static const struct
	{
		int csidl;
		const char *path;
	} folders[] = { { 0x02, "\\Windows\\Start Menu\\Programs" }, { 0x05, "\\My Documents" },
		{ 0x07, "\\Windows\\StartUp" }, { 0x0B, "\\Windows\\Start Menu" }, { 0x1A, "\\Application Data" },
		{ 0x24, "\\Windows" }, { 0x26, "\\Program Files" }, { 0x27, "\\My Documents\\My Pictures" } };
	char path[1024];
	unsigned i;
	for (i = 0; i < sizeof folders / sizeof *folders; i++)
		if (folders[i].csidl == folder)
		{
			if (create)
				make_dirs(dev_path(folders[i].path, path, sizeof path));
			return put_text(buf, 260, folders[i].path);
		}
	return fail(ERROR_INVALID_PARAMETER);
}

/* A shortcut file holds the target's length, '#' and the target. */
API int SHCreateShortcut(const char *shortcut, const char *target)
{
	char path[1024];
	FILE *f;
	if (!shortcut || !target || !*target || !(f = fopen(dev_path(shortcut, path, sizeof path), "w")))
		return fail(ERROR_PATH_NOT_FOUND);
	fprintf(f, "%d#%s", (int)strlen(target), target);
	fclose(f);
	return TRUE;
}

/* ---- power control: kept on between enable and disable ---- */

static int power_control;

API int apiEnablePowerControl(void)
{
	if (power_control)
		return fail(ERROR_ALREADY_EXISTS);
	say("power control on");
	return power_control = TRUE;
}

API int apiDisablePowerControl(void)
{
	if (!power_control)
		return fail(ERROR_INVALID_PARAMETER);
	say("power control off");
	power_control = FALSE;
	return TRUE;
}

/* ---- the camera: takes stills only, as grey pictures of the resolution asked ---- */

typedef struct
{
	uint32_t cbSize;
	intptr_t hwndOwner;
	uint16_t szFile[260];
	const uint16_t *pszInitialDir, *pszDefaultFileName, *pszTitle;
	int32_t StillQuality, VideoTypes;
	uint32_t nResolutionWidth, nResolutionHeight, nVideoTimeLimit;
	int32_t Mode;
} SHCAMERACAPTURE;

static void put32(unsigned char *p, uint32_t v)
{
	p[0] = v, p[1] = v >> 8, p[2] = v >> 16, p[3] = v >> 24;
}

static int write_bmp(const char *path, int width, int height)
{
	unsigned char head[54] = { 'B', 'M' }, row[3 * 2048 + 4];
	int stride = (3 * width + 3) & ~3, y;
	FILE *f = fopen(path, "wb");
	if (!f)
		return FALSE;
	put32(head + 2, 54 + stride * height);
	put32(head + 10, 54);
	put32(head + 14, 40);
	put32(head + 18, width);
	put32(head + 22, height);
	head[26] = 1, head[28] = 24;
	memset(row, 0x80, stride);
	fwrite(head, 1, sizeof head, f);
	for (y = 0; y < height; y++)
		fwrite(row, 1, stride, f);
	return fclose(f) == 0;
}

API int SHCameraCapture(SHCAMERACAPTURE *capture)
{
	char dir[512] = "\\My Documents\\My Pictures", name[256] = "Photo.bmp", file[1024], path[1024];
	int width, height;
	if (!capture || capture->cbSize != sizeof *capture || (capture->hwndOwner && !wnd_valid(capture->hwndOwner)))
		return fail(ERROR_INVALID_PARAMETER), E_INVALIDARG;
	if (capture->Mode != 0) /* CAMERACAPTURE_MODE_STILL */
		return fail(50), (int)0x80070032; /* ERROR_NOT_SUPPORTED */
	if (capture->pszInitialDir && capture->pszInitialDir[0])
		utf16_to_8(capture->pszInitialDir, -1, dir, sizeof dir);
	if (capture->pszDefaultFileName && capture->pszDefaultFileName[0])
		utf16_to_8(capture->pszDefaultFileName, -1, name, sizeof name);
	snprintf(file, sizeof file, "%s\\%s", dir, name);
	width = capture->nResolutionWidth ? (int)capture->nResolutionWidth : 320;
	height = capture->nResolutionHeight ? (int)capture->nResolutionHeight : 240;
	if (width > 2048 || height > 2048)
		return fail(ERROR_INVALID_PARAMETER), E_INVALIDARG;
	if (!write_bmp(dev_path(file, path, sizeof path), width, height))
		return fail(ERROR_PATH_NOT_FOUND), E_FAIL;
	utf8_to_16(file, capture->szFile, 260);
	say("camera took a %dx%d photo: %s", width, height, file);
	return S_OK;
}

/* The camera DLL's photo for a phone number. */
API int GetPhoto(const char *number)
{
	if (!number || !*number)
		return fail(ERROR_INVALID_PARAMETER);
	say("camera takes a photo for %s", number);
	return TRUE;
}
