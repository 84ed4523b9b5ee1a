/*
 * Stand-in for the Windows user32.dll and shcore.dll functions declared in
 * Velocity.Shared.WinDesktop.Native.User32 and Shcore, for Mono on X11.
 * Mono loads it in place of user32.dll/shcore.dll through the <dllmap> in
 * Velocity.Shared.WinDesktop.dll.config.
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
 *
 * libX11 is opened at run time (Mono's WinForms has it loaded already), so building needs only a
 * C compiler; the few Xlib types used are declared below as Xlib lays them out.
 */
#include <dlfcn.h>
#include <string.h>

#define WM_MOUSEWHEEL 0x020A
#define WM_MOUSEHWHEEL 0x020E
#define CLIENT_MESSAGE 33

typedef struct { int x; int y; } POINT;
typedef struct _XDisplay Display;
typedef unsigned long Window;
typedef unsigned long Atom;

typedef struct {
	int type;
	unsigned long serial;
	int send_event;
	Display *display;
	Window window;
	Atom message_type;
	int format;
	long l[5];
} XClientMessageEvent;

typedef union {
	int type;
	XClientMessageEvent xclient;
	long pad[24];
} XEvent;

static struct {
	Display *display;
	Window (*DefaultRootWindow)(Display *);
	int (*QueryPointer)(Display *, Window, Window *, Window *, int *, int *, int *, int *, unsigned int *);
	Atom (*InternAtom)(Display *, const char *, int);
	int (*SendEvent)(Display *, Window, int, long, XEvent *);
	int (*Flush)(Display *);
} x;

static Display *get_display(void)
{
	void *lib;
	Display *(*open_display)(const char *);

	if (x.display == NULL && (lib = dlopen("libX11.so.6", RTLD_NOW)) != NULL) {
		x.DefaultRootWindow = dlsym(lib, "XDefaultRootWindow");
		x.QueryPointer = dlsym(lib, "XQueryPointer");
		x.InternAtom = dlsym(lib, "XInternAtom");
		x.SendEvent = dlsym(lib, "XSendEvent");
		x.Flush = dlsym(lib, "XFlush");
		open_display = dlsym(lib, "XOpenDisplay");
		x.display = open_display(NULL);
	}
	return x.display;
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
	Window root_window, window, root, child;
	int root_x, root_y, win_x, win_y;
	unsigned int mask;

	if (d == NULL)
		return NULL;

	root_window = window = x.DefaultRootWindow(d);
	while (x.QueryPointer(d, window, &root, &child, &root_x, &root_y, &win_x, &win_y, &mask) && child != 0)
		window = child;

	return window == root_window ? NULL : (void *)window;
}

long SendMessage(void *hwnd, unsigned int msg, long wparam, long lparam)
{
	Display *d;
	XEvent event;

	if ((msg != WM_MOUSEWHEEL && msg != WM_MOUSEHWHEEL) || hwnd == NULL || (d = get_display()) == NULL)
		return 0;

	memset(&event, 0, sizeof event);
	event.xclient.type = CLIENT_MESSAGE;
	event.xclient.window = (Window)hwnd;
	event.xclient.message_type = x.InternAtom(d, "_SWF_PostMessageAtom", 0);
	event.xclient.format = 32;
	event.xclient.l[0] = (long)hwnd;
	event.xclient.l[1] = msg;
	event.xclient.l[2] = wparam;
	event.xclient.l[3] = lparam;
	x.SendEvent(d, (Window)hwnd, 0, 0, &event);
	x.Flush(d);
	return 0;
}
