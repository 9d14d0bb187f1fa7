/*
 * Stand-in for the Windows user32 functions that WindowsUtilities.WinUtils imports, so that
 * it runs under Mono on X11 (Xvfb). A window handle is an X window id; the top-level windows
 * are the children of the X root window and a window's text is its WM_NAME.
 * Build: gcc -shared -fPIC -o libuser32.so user32.c -lX11
 */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

typedef int (*EnumWindowsProc)(void *hWnd, void *lParam);

static Display *display;

static Display *GetDisplay(void)
{
    if (display == NULL)
        display = XOpenDisplay(NULL);
    return display;
}

static int IgnoreXError(Display *d, XErrorEvent *e)
{
    /* A window may be destroyed between the listing and the call on it. */
    return 0;
}

/* Fetches the WM_NAME of a window; the caller frees the result with XFree. */
static char *FetchName(void *hWnd)
{
    char *name = NULL;
    Display *d = GetDisplay();

    if (d != NULL)
    {
        XErrorHandler previous = XSetErrorHandler(IgnoreXError);
        if (!XFetchName(d, (Window)hWnd, &name))
            name = NULL;
        XSetErrorHandler(previous);
    }
    return name;
}

int EnumWindows(EnumWindowsProc enumProc, void *lParam)
{
    Display *d = GetDisplay();
    Window root, parent, *children = NULL;
    unsigned int count = 0, i;

    if (d == NULL || !XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count))
        return 0;
    for (i = 0; i < count; i++)
    {
        if (!enumProc((void *)children[i], lParam))
            break;
    }
    if (children != NULL)
        XFree(children);
    return 1;
}

int GetWindowTextLength(void *hWnd)
{
    int length = 0;
    char *name = FetchName(hWnd);

    if (name != NULL)
    {
        length = (int)strlen(name);
        XFree(name);
    }
    return length;
}

int GetWindowText(void *hWnd, char *text, int maxCount)
{
    int length = 0;
    char *name = FetchName(hWnd);

    if (maxCount > 0)
    {
        text[0] = '\0';
        if (name != NULL)
        {
            /* Truncated to maxCount - 1 characters, always null terminated. */
            strncat(text, name, maxCount - 1);
            length = (int)strlen(text);
        }
    }
    if (name != NULL)
        XFree(name);
    return length;
}

int SetForegroundWindow(void *hWnd)
{
    Display *d = GetDisplay();
    XErrorHandler previous;

    if (d == NULL)
        return 0;
    previous = XSetErrorHandler(IgnoreXError);
    XRaiseWindow(d, (Window)hWnd);
    XSetInputFocus(d, (Window)hWnd, RevertToParent, CurrentTime);
    XSync(d, False);
    XSetErrorHandler(previous);
    return 1;
}
