/* Stand-in for LACprima.dll, the native library of the line-array calculator (another program
   of the maker, not served by any registry). Only its version query is called. */
#include <stdint.h>

int64_t GetVersionDLL(void)
{
    return 900000;
}
