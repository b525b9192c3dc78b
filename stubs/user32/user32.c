/* Stand-in for user32, the Windows desktop API: the five functions that HtmlUtil declares, drawing
   with libgdiplus on the X display that DISPLAY names. */
#include <X11/Xlib.h>

typedef struct { unsigned int version; void *callback; int noThread; int noCodecs; } StartupInput;
int GdiplusStartup (unsigned long *token, const StartupInput *input, void *output);
int GdipCreateFromXDrawable_linux (Drawable drawable, Display *display, void **graphics);
int GdipDeleteGraphics (void *graphics);

static Display *display;

/* GetDC runs before System.Drawing has started GDI+, so it is started here, once, at load. */
__attribute__ ((constructor)) static void open_display (void)
{
	StartupInput input = { 1, 0, 0, 0 };
	unsigned long token;
	XInitThreads ();
	display = XOpenDisplay (NULL);
	if (display) {
		/* each stroke shows at once, not at the next flush */
		XSynchronize (display, True);
		GdiplusStartup (&token, &input, 0);
	}
}

Window GetDesktopWindow (void)
{
	return display ? DefaultRootWindow (display) : 0;
}

void *GetDC (Window window)
{
	void *graphics = 0;
	if (display)
		GdipCreateFromXDrawable_linux (window ? window : GetDesktopWindow (), display, &graphics);
	return graphics;
}

void *GetWindowDC (Window window)
{
	return GetDC (window);
}

void ReleaseDC (Window window, void *dc)
{
	if (dc)
		GdipDeleteGraphics (dc);
}

int InvalidateRect (Window window, void *rect, int erase)
{
	if (!display)
		return 0;
	XClearWindow (display, window ? window : GetDesktopWindow ());
	return 1;
}
