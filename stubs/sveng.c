/*
 * Stand-in for the language DLL Languages\SVEng.DLL. LoadString answers a display string from
 * the plain data file SVEng.txt beside this library, whose lines read "Control Id=Value".
 * It returns 0 when the string is found and 1 when it is not.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int LoadString(const char *control, const char *id, char **value)
{
	Dl_info info;
	char file[4096], line[1024], key[512];
	FILE *f;
	int found = 1;
	dladdr((void *)LoadString, &info);
	snprintf(file, sizeof file, "%s", info.dli_fname);
	strcpy(strrchr(file, '/') ? strrchr(file, '/') + 1 : file, "SVEng.txt");
	snprintf(key, sizeof key, "%s %s=", control, id);
	if ((f = fopen(file, "r")) == NULL)
		return 1;
	while (found && fgets(line, sizeof line, f))
		if (strncmp(line, key, strlen(key)) == 0) {
			line[strcspn(line, "\r\n")] = '\0';
			free(*value);
			*value = strdup(line + strlen(key));
			found = 0;
		}
	fclose(f);
	return found;
}
