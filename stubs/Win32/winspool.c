/* Stands in for winspool.drv's EnumPrinters, EnumPorts, OpenPrinter, GetPrinterDriver,
 * StartDocPrinter, WritePrinter, EndDocPrinter and ClosePrinter (Windows API) under Mono: the
 * printer detector of SyveLor (007) and the print app's DriverSocket (011) are mapped here by a
 * <dllmap> in SyveLor.dll.config and GalbeLix.exe.config. A raw job that a program writes to a
 * printer is kept, as the printer would get it, in $HOME/.config/Win32/spool/<printer name>. The spooler's printers and ports are read, at each call, from
 * $HOME/.config/Win32/winspool.txt, a line each, fields separated by tabs:
 *   printer <name> <driver> <port> <attributes> <driver version a.b.c.d> <driver's manufacturer>
 *   port <name> <monitor>
 * Strings are UTF-8, as Mono marshals them here; a buffer that is too small fails with
 * ERROR_INSUFFICIENT_BUFFER (122) and the size needed, as on Windows. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define MAX_ENTRIES 64

typedef struct
{
	char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
	void *pDevMode;
	char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
	void *pSecurityDescriptor;
	uint32_t Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2;

typedef struct
{
	char *pPortName, *pMonitorName, *pDescription;
	uint32_t fPortType, Reserved;
} PORT_INFO_2;

typedef struct
{
	uint32_t cVersion;
	char *pName, *pEnvironment, *pDriverPath, *pDataFile, *pConfigFile, *pHelpFile, *pDependentFiles,
		*pMonitorName, *pDefaultDataType, *pszzPreviousNames;
	uint32_t ftDriverDate[2];
	uint64_t dwlDriverVersion;
	char *pszMfgName, *pszOEMUrl, *pszHardwareID, *pszProvider;
} DRIVER_INFO_6;

typedef struct
{
	char kind[16], name[256], driver[256], port[256], maker[256];
	uint32_t attributes;
	uint64_t version;
} ENTRY;

/* Reads the entries of one kind ("printer" or "port"); returns how many. */
static int read_entries(const char *kind, ENTRY *entries)
{
	char path[1024], line[1100];
	int count = 0;
	FILE *file;

	snprintf(path, sizeof path, "%s/.config/Win32/winspool.txt", getenv("HOME") ? getenv("HOME") : ".");
	file = fopen(path, "r");
	if (file == NULL)
		return 0;
	while (count < MAX_ENTRIES && fgets(line, sizeof line, file))
	{
		ENTRY *e = &entries[count];
		char *fields[7] = { 0 };
		unsigned a = 0, b = 0, c = 0, d = 0;
		int n = 0;
		line[strcspn(line, "\r\n")] = '\0';
		for (char *p = line; p && n < 7; n++)
		{
			fields[n] = p;
			p = strchr(p, '\t');
			if (p)
				*p++ = '\0';
		}
		if (n < 3 || strcmp(fields[0], kind) != 0)
			continue;
		memset(e, 0, sizeof *e);
		snprintf(e->name, sizeof e->name, "%s", fields[1]);
		snprintf(e->driver, sizeof e->driver, "%s", fields[2]);
		snprintf(e->port, sizeof e->port, "%s", fields[3] ? fields[3] : "");
		snprintf(e->maker, sizeof e->maker, "%s", fields[6] ? fields[6] : "");
		e->attributes = fields[4] ? (uint32_t)strtoul(fields[4], NULL, 0) : 0;
		if (fields[5])
			sscanf(fields[5], "%u.%u.%u.%u", &a, &b, &c, &d);
		e->version = ((uint64_t)a << 48) | ((uint64_t)b << 32) | ((uint64_t)c << 16) | d;
		count++;
	}
	fclose(file);
	return count;
}

/* Copies a string to the end of the buffer's free space. */
static char *put(char **end, const char *text)
{
	size_t length = strlen(text) + 1;
	*end -= length;
	memcpy(*end, text, length);
	return *end;
}

static int too_small(uint32_t needed, uint32_t cbBuf, uint32_t *pcbNeeded)
{
	*pcbNeeded = needed;
	if (needed <= cbBuf)
		return 0;
	errno = ERROR_INSUFFICIENT_BUFFER;
	return 1;
}

int EnumPrinters(int32_t flags, const char *name, uint32_t level, uint8_t *pPrinterEnum, uint32_t cbBuf,
	uint32_t *pcbNeeded, uint32_t *pcReturned)
{
	ENTRY entries[MAX_ENTRIES];
	int count = read_entries("printer", entries);
	uint32_t needed = count * sizeof(PRINTER_INFO_2);
	for (int i = 0; i < count; i++)
		needed += strlen(entries[i].name) + strlen(entries[i].driver) + strlen(entries[i].port) + 3;
	*pcReturned = 0;
	if (count > 0 && too_small(needed, cbBuf, pcbNeeded))
		return 0;
	char *end = (char *)pPrinterEnum + needed;
	for (int i = 0; i < count; i++)
	{
		PRINTER_INFO_2 *info = (PRINTER_INFO_2 *)pPrinterEnum + i;
		memset(info, 0, sizeof *info);
		info->pPrinterName = put(&end, entries[i].name);
		info->pDriverName = put(&end, entries[i].driver);
		info->pPortName = put(&end, entries[i].port);
		info->Attributes = entries[i].attributes;
	}
	*pcReturned = count;
	return 1;
}

int EnumPorts(const char *name, uint32_t level, uint8_t *lpbPorts, uint32_t cbBuf, uint32_t *pcbNeeded,
	uint32_t *pcReturned)
{
	ENTRY entries[MAX_ENTRIES];
	int count = read_entries("port", entries);
	uint32_t needed = count * sizeof(PORT_INFO_2);
	for (int i = 0; i < count; i++)
		needed += strlen(entries[i].name) + strlen(entries[i].driver) + 2;
	*pcReturned = 0;
	if (too_small(needed, cbBuf, pcbNeeded))
		return 0;
	char *end = (char *)lpbPorts + needed;
	for (int i = 0; i < count; i++)
	{
		PORT_INFO_2 *info = (PORT_INFO_2 *)lpbPorts + i;
		memset(info, 0, sizeof *info);
		info->pPortName = put(&end, entries[i].name);
		info->pMonitorName = put(&end, entries[i].driver);
	}
	*pcReturned = count;
	return 1;
}

/* The handle is the printer's position in the file, from 1. */
int OpenPrinter(const char *pPrinterName, intptr_t *phPrinter, void *pDefault)
{
	ENTRY entries[MAX_ENTRIES];
	int count = read_entries("printer", entries);
	*phPrinter = 0;
	for (int i = 0; i < count; i++)
		if (strcmp(entries[i].name, pPrinterName) == 0)
			*phPrinter = i + 1;
	return *phPrinter != 0;
}

int ClosePrinter(intptr_t hPrinter)
{
	return 1;
}

int GetPrinterDriver(intptr_t hPrinter, const char *pEnvironment, uint32_t level, uint8_t *pDriverInfo,
	uint32_t cbBuf, uint32_t *pcbNeeded)
{
	ENTRY entries[MAX_ENTRIES];
	int count = read_entries("printer", entries);
	if (hPrinter < 1 || hPrinter > count)
		return 0;
	ENTRY *e = &entries[hPrinter - 1];
	if (too_small(sizeof(DRIVER_INFO_6) + strlen(e->driver) + strlen(e->maker) + 2, cbBuf, pcbNeeded))
		return 0;
	DRIVER_INFO_6 *info = (DRIVER_INFO_6 *)pDriverInfo;
	char *end = (char *)pDriverInfo + *pcbNeeded;
	memset(info, 0, sizeof *info);
	info->cVersion = 3;
	info->pName = put(&end, e->driver);
	info->pszMfgName = put(&end, e->maker);
	info->dwlDriverVersion = e->version;
	return 1;
}

/* The job open on each printer handle. */
static FILE *jobs[MAX_ENTRIES + 1];

int StartDocPrinter(intptr_t hPrinter, uint32_t level, void *pDocInfo)
{
	ENTRY entries[MAX_ENTRIES];
	char path[1400];
	const char *home = getenv("HOME") ? getenv("HOME") : ".";
	int count = read_entries("printer", entries);
	if (hPrinter < 1 || hPrinter > count || jobs[hPrinter] != NULL)
		return 0;
	snprintf(path, sizeof path, "%s/.config/Win32/spool", home);
	mkdir(path, 0755);
	snprintf(path, sizeof path, "%s/.config/Win32/spool/%s", home, entries[hPrinter - 1].name);
	jobs[hPrinter] = fopen(path, "wb");
	return jobs[hPrinter] != NULL ? (int)hPrinter : 0;
}

int WritePrinter(intptr_t hPrinter, const void *pBuf, uint32_t cbBuf, uint32_t *pcWritten)
{
	if (hPrinter < 1 || hPrinter > MAX_ENTRIES || jobs[hPrinter] == NULL)
		return 0;
	*pcWritten = (uint32_t)fwrite(pBuf, 1, cbBuf, jobs[hPrinter]);
	return *pcWritten == cbBuf;
}

int EndDocPrinter(intptr_t hPrinter)
{
	if (hPrinter < 1 || hPrinter > MAX_ENTRIES || jobs[hPrinter] == NULL)
		return 0;
	fclose(jobs[hPrinter]);
	jobs[hPrinter] = NULL;
	return 1;
}
