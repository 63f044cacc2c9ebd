// Stand-in for the native CDPClientCore.dll: FreeMemory, which releases every block, string and
// exception the library hands out (all malloc'd).
#include "cdp.h"
#include <cstdlib>

CDP_API void FreeMemory(void* p) { free(p); }
