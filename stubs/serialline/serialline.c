/* Stand-in for a serial line's modem-control lines and custom rate, loaded with LD_PRELOAD.
 * Pseudo-terminals have no DTR/RTS and no UART, so their driver rejects TIOCMGET/TIOCMSET/
 * TIOCMBIS/TIOCMBIC and TIOCGSERIAL/TIOCSSERIAL, and Mono's SerialPort fails ("Inappropriate
 * ioctl for device") to open a port, or to set a rate outside the standard table (62500, 125000,
 * 200000, 250000, 1000000) through a custom divisor. For a descriptor whose driver rejects them,
 * this answers them from a per-descriptor line state and serial_struct; every other call passes
 * through to the real ioctl.
 * Build: gcc -shared -fPIC -o libserialline.so serialline.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

#define MAXFD 4096
static int lines[MAXFD];
static struct serial_struct serials[MAXFD];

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
    case TIOCGSERIAL: *(struct serial_struct *)arg = serials[fd]; return 0;
    case TIOCSSERIAL: serials[fd] = *(struct serial_struct *)arg; return 0;
    }
    return rc;
}
