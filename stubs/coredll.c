/*
 * Stand-in for the device's system library coredll.dll, which this host does not have.
 * It holds only the entry points that the program's jobs reach; the build compiles it into
 * libcoredll.so beside the program, and src/App.config maps both names the code imports
 * (coredll.dll, CoreDll.dll) to that one library.
 * There is no sound device, no device program and no device registry here: each call says
 * on stderr what it was asked to do and answers as the device would on success, or, for the
 * registry, that the key is not there.
 */
#include <stdio.h>
#include <stdint.h>

/* Strings arrive from Mono as UTF-8 (its default for char* in DllImport). */

int sndPlaySound(const void *data, int flags)
{
	fprintf(stderr, "coredll stand-in: sndPlaySound(%s, flags %d)\n", data ? "sound data" : "null", flags);
	return 1;
}

int CreateProcess(const char *image, const char *commandLine, void *processAttributes,
                  void *threadAttributes, int inheritHandles, int creationFlags,
                  void *environment, void *currentDir, void *startupInfo, void *processInfo)
{
	fprintf(stderr, "coredll stand-in: CreateProcess(%s, %s)\n", image ? image : "", commandLine ? commandLine : "");
	return 1;
}

#define ERROR_FILE_NOT_FOUND 2

int RegOpenKeyEx(uint32_t key, const char *subKey, int options, int samDesired, uint32_t *result)
{
	return ERROR_FILE_NOT_FOUND;
}
