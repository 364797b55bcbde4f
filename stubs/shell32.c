/*
 * Stand-in for shell32.dll SHGetFileInfo and User32.dll DestroyIcon. Every icon handed out is a
 * blank libgdiplus bitmap of the asked size (16 with SHGFI_SMALLICON, else 32), which Mono's
 * Icon.FromHandle takes as an icon handle; DestroyIcon disposes it.
 */
#include <stdint.h>
#include <string.h>

#define SHGFI_SMALLICON 0x1
#define PixelFormat32bppARGB 0x26200A

typedef struct { intptr_t hIcon; int iIcon; unsigned dwAttributes; char szDisplayName[260]; char szTypeName[80]; } SHFILEINFO;
typedef struct { unsigned version; void *callback; int suppressThread; int suppressCodecs; } StartupInput;

int GdiplusStartup(uintptr_t *token, const StartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipDisposeImage(void *image);

intptr_t SHGetFileInfo(const char *path, unsigned attributes, SHFILEINFO *info, unsigned size, unsigned flags)
{
	static uintptr_t token;
	StartupInput input = { 1, 0, 0, 0 };
	int side = (flags & SHGFI_SMALLICON) ? 16 : 32;
	void *bitmap = 0;
	if (token == 0)
		GdiplusStartup(&token, &input, 0);
	GdipCreateBitmapFromScan0(side, side, 0, PixelFormat32bppARGB, 0, &bitmap);
	memset(info, 0, sizeof *info);
	info->hIcon = (intptr_t)bitmap;
	return bitmap != 0;
}

int DestroyIcon(intptr_t icon)
{
	return GdipDisposeImage((void *)icon) == 0;
}
