/*
 * Stand-in for the Windows user32.dll and shcore.dll functions declared in
 * Velocity.Shared.WinDesktop.Native.User32 and Shcore, for Mono on X11.
 * Mono loads it in place of user32.dll/shcore.dll through a <dllmap> in the program's config.
 *
 * - RegisterHotKey, AllowSetForegroundWindow: accepted; X11 has no global hot keys and no
 *   foreground permission.
 * - MonitorFromWindow, GetDpiForMonitor: one monitor at 96 DPI.
 * - WindowFromPoint: the X window under the mouse pointer. Under Mono a control's Handle is its
 *   X client window, so this is the control the pointer is over. Mono's X11 driver puts
 *   coordinates relative to the pointer's window, not screen coordinates, in a wheel message's
 *   lParam, so the pointer itself is asked instead of the point passed in.
 * - SendMessage: a wheel message is handed to the window as a message Mono's X11 driver posts to
 *   itself (a "_SWF_PostMessageAtom" client message), so it arrives at that control through the
 *   message loop; other messages (WM_SETREDRAW) have no X11 counterpart and do nothing.
 */
#include <string.h>
#include <X11/Xlib.h>

#define WM_MOUSEWHEEL 0x020A
#define WM_MOUSEHWHEEL 0x020E

typedef struct { int x; int y; } POINT;

static Display *display;

static Display *get_display(void)
{
	if (display == NULL)
		display = XOpenDisplay(NULL);
	return display;
}

int RegisterHotKey(void *hwnd, int id, unsigned int modifiers, unsigned int vk)
{
	return 1;
}

int AllowSetForegroundWindow(int process_id)
{
	return 1;
}

void *MonitorFromWindow(void *hwnd, unsigned int flags)
{
	return (void *)1;
}

int GetDpiForMonitor(void *monitor, int dpi_type, unsigned int *dpi_x, unsigned int *dpi_y)
{
	*dpi_x = 96;
	*dpi_y = 96;
	return 0;
}

void *WindowFromPoint(POINT point)
{
	Display *d = get_display();
	Window window, root, child;
	int root_x, root_y, x, y;
	unsigned int mask;

	if (d == NULL)
		return NULL;

	window = DefaultRootWindow(d);
	while (XQueryPointer(d, window, &root, &child, &root_x, &root_y, &x, &y, &mask) && child != None)
		window = child;

	return window == DefaultRootWindow(d) ? NULL : (void *)window;
}

long SendMessage(void *hwnd, unsigned int msg, long wparam, long lparam)
{
	Display *d;
	XEvent event;

	if ((msg != WM_MOUSEWHEEL && msg != WM_MOUSEHWHEEL) || hwnd == NULL || (d = get_display()) == NULL)
		return 0;

	memset(&event, 0, sizeof event);
	event.xclient.type = ClientMessage;
	event.xclient.window = (Window)hwnd;
	event.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
	event.xclient.format = 32;
	event.xclient.data.l[0] = (long)hwnd;
	event.xclient.data.l[1] = msg;
	event.xclient.data.l[2] = wparam;
	event.xclient.data.l[3] = lparam;
	XSendEvent(d, (Window)hwnd, False, NoEventMask, &event);
	XFlush(d);
	return 0;
}
