/* Stand-in for a serial line's modem-control lines, loaded with LD_PRELOAD.
 * Pseudo-terminals have no DTR/RTS, so their driver rejects TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC
 * and Mono's SerialPort.Open fails ("Inappropriate ioctl for device"). For a descriptor whose
 * driver rejects them, this answers them from a per-descriptor line state; every other call
 * passes through to the real ioctl.
 * Build: gcc -shared -fPIC -o libserialline.so serialline.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

#define MAXFD 4096
static int lines[MAXFD];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, arg);
    if (rc == 0 || (errno != ENOTTY && errno != EINVAL) || fd < 0 || fd >= MAXFD || !arg)
        return rc;
    int *bits = (int *)arg;
    switch (request) {
    case TIOCMGET: *bits = lines[fd]; return 0;
    case TIOCMSET: lines[fd] = *bits; return 0;
    case TIOCMBIS: lines[fd] |= *bits; return 0;
    case TIOCMBIC: lines[fd] &= ~*bits; return 0;
    }
    return rc;
}
