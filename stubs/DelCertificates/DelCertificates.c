/*
 * Stands in for the native DelCertificates.dll: its deleteReg clears IE's certificates (清除IE证书),
 * i.e. the current user's personal certificate store. Under Mono that store (X509Store My,
 * CurrentUser) is the folder .mono/certs/My in the user's config folder ($XDG_CONFIG_HOME, or
 * ~/.config), one file a certificate; deleteReg deletes those files. Returns TRUE (1) when the
 * store is empty afterwards, FALSE (0) otherwise. Built as libDelCertificates.so, which Mono finds
 * for [DllImport("DelCertificates.dll")] beside the assembly.
 */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>
#include <unistd.h>

int deleteReg(void)
{
    char dir[4096];
    char file[8192];
    const char *config = getenv("XDG_CONFIG_HOME");
    const char *home = getenv("HOME");
    DIR *d;
    struct dirent *entry;
    struct stat st;
    int ok = 1;

    if (config != NULL && config[0] != '\0')
        snprintf(dir, sizeof dir, "%s/.mono/certs/My", config);
    else if (home != NULL)
        snprintf(dir, sizeof dir, "%s/.config/.mono/certs/My", home);
    else
        return 0;

    d = opendir(dir);
    if (d == NULL)
        return 1; /* no store yet: nothing to clear */
    while ((entry = readdir(d)) != NULL)
    {
        snprintf(file, sizeof file, "%s/%s", dir, entry->d_name);
        if (stat(file, &st) == 0 && S_ISREG(st.st_mode) && unlink(file) != 0)
            ok = 0;
    }
    closedir(d);
    return ok;
}
