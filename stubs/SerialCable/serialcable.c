/*
 * Stand-in for a serial cable between two programs on this machine: a pseudo-terminal pair (made
 * by socat) carries the bytes, and this library, loaded with LD_PRELOAD, answers the modem-line
 * ioctls a pty refuses. Mono's SerialPort sets DTR/RTS with TIOCMGET/TIOCMSET (TIOCMBIS/TIOCMBIC
 * in other builds) when it opens a port; on a pty these fail with "Inappropriate ioctl for
 * device" and the open fails. Here they succeed on a pty: the lines a program sets are kept per
 * process, and the far end's lines (CTS, DSR, carrier) read as set, as on a null-modem cable.
 * Every other call, and every call on anything but a pty, is handed on unchanged.
 * Built with gcc into libserialcable.so by SerialCable.targets.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

/* Unix98 pty slaves (/dev/pts/N) use majors 136 to 143. */
static int is_pty(int fd)
{
    struct stat st;
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

static int modem_lines = TIOCM_DTR | TIOCM_RTS;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result != -1 || (errno != ENOTTY && errno != EINVAL) || !is_pty(fd))
        return result;

    switch (request) {
    case TIOCMGET:
        *(int *)arg = modem_lines | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
        return 0;
    case TIOCMSET:
        modem_lines = *(int *)arg & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIS:
        modem_lines |= *(int *)arg & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIC:
        modem_lines &= ~*(int *)arg;
        return 0;
    default:
        return result;
    }
}
