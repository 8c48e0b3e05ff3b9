/* Stand-in for the two Windows entry points the module calls through DllImport
 * (kernel32.dll IsSystemResumeAutomatic, gdi32.dll DeleteObject); Mono maps them
 * here through VFTVUIPermanent.dll.config. */

/* libgdiplus: Mono's HBITMAP is a GpBitmap that this frees. */
extern int GdipDisposeImage(void *image);

/* This machine is never woken by a resume timer. */
int IsSystemResumeAutomatic(void)
{
    return 0;
}

/* Frees an HBITMAP made by Bitmap.GetHbitmap(); nonzero on success, as on Windows. */
int DeleteObject(void *handle)
{
    return GdipDisposeImage(handle) == 0;
}
