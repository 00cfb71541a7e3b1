/* Stand-in for the Windows kernel32 library on other systems: only SetDllDirectory, which the dxFeed connector (021)
   calls before it loads the dxFeed API. Other systems' loaders have no such search folder; the folder is kept and the
   call reports success, so the connector runs on. */
#include <string.h>

static char dll_directory[4096];

int SetDllDirectory(const char *path)
{
	if (path == 0)
		dll_directory[0] = 0;
	else
	{
		strncpy(dll_directory, path, sizeof dll_directory - 1);
		dll_directory[sizeof dll_directory - 1] = 0;
	}
	return 1;
}
