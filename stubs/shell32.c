/*
 * Stand-in for the Windows shell, for running under Mono: not the Windows API.
 * It holds only the four functions that Chin.MyFileIcon calls: SHGetFileInfo (shell32),
 * GetLastError and FormatMessage (kernel32), DestroyIcon (user32). CopyEx.dll.config maps the
 * three DLL names to this one library, so they share one error state. Under libgdiplus an HICON
 * is a GpBitmap.
 */
#include <errno.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

typedef struct {
	void *hIcon;
	int iIcon;
	int dwAttributes;
	char szDisplayName[260];
	char szTypeName[80];
} SHFILEINFO;

typedef struct {
	unsigned int GdiplusVersion;
	void *DebugEventCallback;
	int SuppressBackgroundThread;
	int SuppressExternalCodecs;
} GdiplusStartupInput;

int GdiplusStartup(unsigned long *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
int GdipCreateHICONFromBitmap(void *bitmap, void **hicon);
int GdipDisposeImage(void *image);

#define SHGFI_ICON 0x100
#define SHGFI_EXETYPE 0x2000
#define PixelFormat32bppARGB 0x26200A

static int last_error;

int SHGetFileInfo(const char *path, int attributes, SHFILEINFO *info, unsigned int size, unsigned int flags)
{
	struct stat st;
	const char *name = strrchr(path, '/');
	if (stat(path, &st) != 0) {
		last_error = errno;
		return 0;
	}
	if (flags & SHGFI_EXETYPE) {
		/* As on Windows, only the executable type is answered: "MZ" for a program, else 0. */
		char magic[2] = { 0 };
		FILE *file = fopen(path, "rb");
		if (file) {
			fread(magic, 1, 2, file);
			fclose(file);
		}
		return magic[0] == 'M' && magic[1] == 'Z' ? 0x5A4D : 0;
	}
	snprintf(info->szDisplayName, sizeof info->szDisplayName, "%s", name ? name + 1 : path);
	snprintf(info->szTypeName, sizeof info->szTypeName, "%s", S_ISDIR(st.st_mode) ? "Folder" : "File");
	info->hIcon = NULL;
	if (flags & SHGFI_ICON) {
		static int started;
		GdiplusStartupInput input = { 1, NULL, 0, 0 };
		unsigned long token;
		void *bitmap = NULL;
		if (!started) {
			started = GdiplusStartup(&token, &input, NULL) == 0;
		}
		/* A NULL scan0 gives a blank (transparent) bitmap. */
		if (GdipCreateBitmapFromScan0(32, 32, 0, PixelFormat32bppARGB, NULL, &bitmap) == 0) {
			GdipCreateHICONFromBitmap(bitmap, &info->hIcon);
			GdipDisposeImage(bitmap);
		}
	}
	return 1;
}

int DestroyIcon(void *icon)
{
	return GdipDisposeImage(icon) == 0;
}

int GetLastError(void)
{
	return last_error;
}

int FormatMessage(int flags, void *source, int messageId, int languageId, char *buffer, unsigned int size, int arguments)
{
	snprintf(buffer, size, "%s", strerror(messageId));
	return (int)strlen(buffer);
}
