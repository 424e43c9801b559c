/* Stands in for user32.dll's SetForegroundWindow (Windows API) under Mono: CyriZo's
 * [DllImport("user32.dll")] is mapped here by a <dllmap> in CyriZo.exe.config. Under Mono a
 * form's handle is its X11 window: the top-level window that holds it is raised and given the
 * input focus on the display the program runs on. libX11 is loaded when first needed. */
#include <dlfcn.h>
#include <stddef.h>
#include <stdint.h>

typedef void Display;
typedef unsigned long Window;

static void *x11;
static Display *(*pXOpenDisplay)(const char *);
static int (*pXQueryTree)(Display *, Window, Window *, Window *, Window **, unsigned int *);
static int (*pXFree)(void *);
static int (*pXRaiseWindow)(Display *, Window);
static int (*pXSetInputFocus)(Display *, Window, int, unsigned long);
static int (*pXFlush)(Display *);
static int (*pXCloseDisplay)(Display *);
static void *(*pXSetErrorHandler)(int (*)(Display *, void *));

/* A window that is gone gives an X error: it is ignored rather than ending the program. */
static int ignore_error(Display *display, void *event)
{
	return 0;
}

static int load_x11(void)
{
	if (x11)
		return 1;
	x11 = dlopen("libX11.so.6", RTLD_NOW);
	if (!x11)
		return 0;
	pXOpenDisplay = dlsym(x11, "XOpenDisplay");
	pXQueryTree = dlsym(x11, "XQueryTree");
	pXFree = dlsym(x11, "XFree");
	pXRaiseWindow = dlsym(x11, "XRaiseWindow");
	pXSetInputFocus = dlsym(x11, "XSetInputFocus");
	pXFlush = dlsym(x11, "XFlush");
	pXCloseDisplay = dlsym(x11, "XCloseDisplay");
	pXSetErrorHandler = dlsym(x11, "XSetErrorHandler");
	pXSetErrorHandler(ignore_error);
	return 1;
}

int SetForegroundWindow(intptr_t hWnd)
{
	Display *display;
	Window window = (Window)hWnd, root, parent, *children;
	unsigned int count;
	int found = 0;

	if (!load_x11() || !(display = pXOpenDisplay(NULL)))
		return 0;
	/* Climb to the child of the root window: the one that stacks among the others. */
	while (pXQueryTree(display, window, &root, &parent, &children, &count))
	{
		if (children)
			pXFree(children);
		found = 1;
		if (parent == root || parent == 0)
			break;
		window = parent;
	}
	if (found)
	{
		pXRaiseWindow(display, window);
		pXSetInputFocus(display, (Window)hWnd, 2 /* RevertToParent */, 0 /* CurrentTime */);
		pXFlush(display);
	}
	pXCloseDisplay(display);
	return found;
}
