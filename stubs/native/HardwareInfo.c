/*
 * HardwareInfo.c - a stand-in for the Windows DLL "HardwareInfo.dll", written for this
 * project so that it runs on Linux under Mono. It has only the four functions the project
 * calls (ClientConnectRegister.cs, ClientInfoUpload.cs, GlobalUtil.cs):
 *
 *   void GetHardwareID(char16 *buf)      a machine id: /etc/machine-id, else
 *                                        /var/lib/dbus/machine-id, else the host name
 *   void GetIPAddress(char16 *buf)       the first IPv4 address of an interface that is up
 *                                        and not loopback, else "127.0.0.1"
 *   void GetCurrentVersion(char16 *buf)  the program's version, "1.0.0.0" unless the build
 *                                        gives another with -DZV_APP_VERSION="\"x.y.z.w\""
 *   void GetOSVersion(char16 *buf)       from uname: "<sysname> <release> <machine>",
 *                                        e.g. "Linux 6.1.0-18-amd64 x86_64"
 *
 * Each one fills a StringBuilder marshalled as LPWStr, which under Mono on Linux is UTF-16
 * (2 bytes a character, not wchar_t). The callers pass no length; the smallest capacity
 * they use is 100 characters, so at most OUT_MAX - 1 = 99 characters and a NUL are written.
 * Characters outside ASCII are written as '?'. Calling convention: cdecl.
 */
#define _DEFAULT_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <ctype.h>
#include <unistd.h>
#include <ifaddrs.h>
#include <net/if.h>
#include <netinet/in.h>
#include <arpa/inet.h>
#include <sys/utsname.h>

#ifndef ZV_APP_VERSION
#define ZV_APP_VERSION "1.0.0.0"
#endif

#define OUT_MAX 100 /* characters, NUL included: the smallest StringBuilder the callers pass */

#define EXPORT __attribute__((visibility("default")))

/* Copies an ASCII string into a UTF-16LE buffer of OUT_MAX characters, NUL-terminated. */
static void put_utf16(uint16_t *out, const char *s)
{
    size_t i = 0;
    if (out == NULL)
        return;
    for (; s != NULL && s[i] != '\0' && i < OUT_MAX - 1; i++) {
        unsigned char c = (unsigned char)s[i];
        out[i] = (c < 0x80) ? c : '?';
    }
    out[i] = 0;
}

/* Reads the first line of a file, without its line end; returns 0 when it is not empty. */
static int read_line(const char *path, char *buf, size_t size)
{
    FILE *f = fopen(path, "r");
    if (f == NULL)
        return -1;
    if (fgets(buf, (int)size, f) == NULL)
        buf[0] = '\0';
    fclose(f);
    buf[strcspn(buf, "\r\n")] = '\0';
    return buf[0] != '\0' ? 0 : -1;
}

EXPORT void GetHardwareID(uint16_t *buf)
{
    char id[OUT_MAX];
    if (read_line("/etc/machine-id", id, sizeof id) != 0 &&
        read_line("/var/lib/dbus/machine-id", id, sizeof id) != 0 &&
        gethostname(id, sizeof id) != 0)
        id[0] = '\0';
    id[sizeof id - 1] = '\0';
    put_utf16(buf, id);
}

EXPORT void GetIPAddress(uint16_t *buf)
{
    char ip[INET_ADDRSTRLEN] = "127.0.0.1";
    struct ifaddrs *list, *a;
    if (getifaddrs(&list) == 0) {
        for (a = list; a != NULL; a = a->ifa_next) {
            if (a->ifa_addr == NULL || a->ifa_addr->sa_family != AF_INET)
                continue;
            if (!(a->ifa_flags & IFF_UP) || (a->ifa_flags & IFF_LOOPBACK))
                continue;
            inet_ntop(AF_INET, &((struct sockaddr_in *)a->ifa_addr)->sin_addr, ip, sizeof ip);
            break;
        }
        freeifaddrs(list);
    }
    put_utf16(buf, ip);
}

EXPORT void GetCurrentVersion(uint16_t *buf)
{
    put_utf16(buf, ZV_APP_VERSION);
}

EXPORT void GetOSVersion(uint16_t *buf)
{
    char text[3 * sizeof(((struct utsname *)0)->release) + 3] = "Unknown"; /* cut to 99 later */
    struct utsname u;
    if (uname(&u) == 0)
        snprintf(text, sizeof text, "%s %s %s", u.sysname, u.release, u.machine);
    put_utf16(buf, text);
}
