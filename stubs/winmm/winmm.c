/*
 * Stand-in for the Windows sound device: the PlaySound entry point of winmm.dll, which
 * BelbeTia.Core's MultiMedia.PlaySound calls. Mono finds this library (libwinmm.so) beside the
 * assemblies.
 *
 * It plays nothing aloud. For a sound file it answers as PlaySound does: TRUE when the file can be
 * played (it exists and is a RIFF WAVE file), FALSE otherwise. Each sound it plays is appended,
 * one path a line, to the file named by the environment variable WINMM_TRACE (when set), so that a
 * run can see which sound played. Backslashes count as path separators, as on Windows.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SND_MEMORY   0x00000004 /* also part of SND_RESOURCE (0x00040004) */
#define SND_ALIAS    0x00010000

static int is_wave_file(const char *path)
{
	unsigned char header[12];
	size_t got;
	FILE *f = fopen(path, "rb");

	if (f == NULL)
		return 0;
	got = fread(header, 1, sizeof header, f);
	fclose(f);
	return got == sizeof header && memcmp(header, "RIFF", 4) == 0 && memcmp(header + 8, "WAVE", 4) == 0;
}

static void trace(const char *sound)
{
	const char *name = getenv("WINMM_TRACE");
	FILE *f;

	if (name == NULL || *name == '\0')
		return;
	f = fopen(name, "a");
	if (f == NULL)
		return;
	fprintf(f, "%s\n", sound);
	fclose(f);
}

int PlaySound(const char *sound, void *module, unsigned int flags)
{
	char *path;
	char *p;
	int played;

	(void)module;
	/* No sound: stop what is playing, which always succeeds. */
	if (sound == NULL)
		return 1;
	/* Sounds from memory, resources or system aliases are not found on this device. */
	if (flags & (SND_MEMORY | SND_ALIAS))
		return 0;

	path = strdup(sound);
	if (path == NULL)
		return 0;
	for (p = path; *p; p++)
		if (*p == '\\')
			*p = '/';
	played = is_wave_file(path);
	free(path);

	if (played)
		trace(sound);
	return played;
}
