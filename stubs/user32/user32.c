/* Stand-in for RegisterWindowMessage of Windows' user32.dll, which Mono does not have.
 * The same string gives the same id in every process, compared without case as Windows does,
 * in the range 0xC000-0xFFFF. Built into libuser32.so beside the program. */
#include <ctype.h>

unsigned int RegisterWindowMessage(const char *lpString)
{
    unsigned int hash = 2166136261u;
    for (; *lpString; lpString++)
    {
        hash = (hash ^ (unsigned char)tolower((unsigned char)*lpString)) * 16777619u;
    }
    return 0xC000 + hash % 0x4000;
}
