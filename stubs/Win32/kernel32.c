/* Stands in for kernel32.dll's CreateProcess (Windows API) under Mono: MisaVik's
 * [DllImport("kernel32.dll")] is mapped here by a <dllmap> in MisaVik.dll.config.
 * Backslashes in the paths become '/', the program starts in lpCurrentDirectory, keeping only
 * its standard streams unless bInheritHandles, and the command line, which Windows hands to the
 * program as one string, is its one argument. */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct
{
	void *hProcess;
	void *hThread;
	uint32_t dwProcessId;
	uint32_t dwThreadId;
} PROCESS_INFORMATION;

static char *unix_path(const char *path)
{
	char *copy = path ? strdup(path) : NULL;
	for (char *p = copy; p && *p; p++)
		if (*p == '\\')
			*p = '/';
	return copy;
}

/* Returns nonzero once the program runs; zero when it cannot be started, as on Windows. */
int CreateProcess(const char *lpApplicationName, const char *lpCommandLine,
	void *lpProcessAttributes, void *lpThreadAttributes, int bInheritHandles,
	uint32_t dwCreationFlags, void *lpEnvironment, const char *lpCurrentDirectory,
	void *lpStartupInfo, PROCESS_INFORMATION *lpProcessInformation)
{
	char *app = unix_path(lpApplicationName), *dir = unix_path(lpCurrentDirectory);
	char *argv[] = { app, (char *)lpCommandLine, NULL };
	int status[2], err = 0;
	pid_t pid;

	if (app == NULL || pipe2(status, O_CLOEXEC) != 0)
		return 0;
	pid = fork();
	if (pid == 0)
	{
		/* The child reports through the pipe why it could not start; exec closes the pipe. */
		if (!bInheritHandles)
		{
			close_range(3, status[1] - 1, 0);
			close_range(status[1] + 1, ~0U, 0);
		}
		if (dir == NULL || *dir == '\0' || chdir(dir) == 0)
			execv(app, argv);
		err = errno;
		write(status[1], &err, sizeof err);
		_exit(127);
	}
	close(status[1]);
	if (pid < 0 || read(status[0], &err, sizeof err) > 0)
		pid = -1;
	close(status[0]);
	free(app);
	free(dir);
	if (pid < 0)
		return 0;
	lpProcessInformation->hProcess = (void *)(intptr_t)pid;
	lpProcessInformation->hThread = NULL;
	lpProcessInformation->dwProcessId = (uint32_t)pid;
	lpProcessInformation->dwThreadId = 0;
	return 1;
}
