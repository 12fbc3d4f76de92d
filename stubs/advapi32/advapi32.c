/*
 * Stand-in for advapi32.dll's LookupAccountName (ANSI form), for the managed code that calls it
 * through DllImport("advapi32.dll") under Mono (renvevex's CWindowsAuthentication): the calling
 * assembly's .dll.config maps advapi32.dll to libadvapi32.so. There is no Windows account database
 * or domain here, so no account name is mapped: the call fails with ERROR_NONE_MAPPED, which Mono
 * hands to Marshal.GetLastWin32Error from errno.
 */
#include <errno.h>

#define ERROR_NONE_MAPPED 1332

int LookupAccountNameA(const char *lpSystemName, const char *lpAccountName, unsigned char *Sid, unsigned int *cbSid,
                       char *ReferencedDomainName, unsigned int *cchReferencedDomainName, int *peUse)
{
    (void)lpSystemName; (void)lpAccountName; (void)Sid; (void)cbSid;
    (void)ReferencedDomainName; (void)cchReferencedDomainName; (void)peUse;
    errno = ERROR_NONE_MAPPED;
    return 0;
}
