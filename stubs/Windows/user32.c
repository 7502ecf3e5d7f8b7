/* Stand-in for user32.dll's system menu calls, built to libuser32.so beside MaintenanceApp.exe:
   each window's system menu keeps the state of its items; EnableMenuItem returns an item's previous state,
   or -1 for an item that the system menu does not hold, as Windows does. */
#include <stddef.h>

#define MAX_ITEMS 64

struct item { void *menu; unsigned id; unsigned state; };
static struct item items[MAX_ITEMS];
static const unsigned system_items[] = { 0xF000, 0xF010, 0xF020, 0xF030, 0xF060, 0xF120 };

void *GetSystemMenu(void *window, int revert)
{
    if (revert) {
        for (int i = 0; i < MAX_ITEMS; i++)
            if (items[i].menu == window)
                items[i].menu = NULL;
        return NULL;
    }
    return window;
}

int EnableMenuItem(void *menu, unsigned id, unsigned flags)
{
    struct item *free_item = NULL;
    for (int i = 0; i < MAX_ITEMS; i++) {
        if (items[i].menu == menu && items[i].id == id) {
            int previous = items[i].state;
            items[i].state = flags & 3;
            return previous;
        }
        if (!items[i].menu && !free_item)
            free_item = &items[i];
    }
    for (size_t i = 0; i < sizeof system_items / sizeof *system_items; i++) {
        if (system_items[i] == id && menu && free_item) {
            *free_item = (struct item){ menu, id, flags & 3 };
            return 0;
        }
    }
    return -1;
}
