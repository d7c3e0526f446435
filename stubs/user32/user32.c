/* Stand-in for Windows' user32.dll (not a window system): the player's one window, enough for
 * CommandLine.MinimizeWindow. Built by CAD.csproj as libuser32.dll.so, the name .NET looks for. */
#include <stdint.h>

static int shown = 1;   /* the last ShowWindow command; the window starts shown normally */

intptr_t GetActiveWindow(void) { return 1; }

/* Records the command (0 hides, 2 minimises) and says whether the window was visible before. */
int ShowWindow(intptr_t hwnd, int command)
{
    int wasVisible = shown != 0;
    (void)hwnd;
    shown = command;
    return wasVisible;
}

int IsIconic(intptr_t hwnd)
{
    (void)hwnd;
    return shown == 2;
}
