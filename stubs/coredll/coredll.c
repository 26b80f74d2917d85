/*
 * Stand-in for coredll.dll, the handheld's Windows CE system library, as the handheld device
 * programs (TalteVan.Loader, TalteVan.BoardTest) reach it on a PC through the Colibri board path:
 * CALDAREX.Windows ComPort (005_CALDAREXWindows/src/Win32Api.cs) and the Loader's service-key
 * check (026_TalteVan/src/Loader/Program.cs). Built with gcc into libcoredll.so beside the
 * program by coredll.targets; Mono finds it for "coredll.dll".
 *
 * The device is idle and nothing is attached to it:
 *  - the serial ports "COM<n>:" open (each keeps the settings and timeouts it is given), carry
 *    no data (nothing ever arrives; what is written is sent and gone) and close; other devices
 *    are not found;
 *  - a read waits for the port's total read timeout and returns no bytes;
 *  - no key is down.
 * Only the functions these programs call are here. Failures set the Win32 error code in errno,
 * which Mono hands back as Marshal.GetLastWin32Error.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_TOO_MANY_OPEN_FILES 4
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define MAXPORTS 32

typedef uint16_t WCHAR;

/* The Win32 DCB, 28 bytes; the flag bits are one DWORD. */
typedef struct
{
    uint32_t DCBlength, BaudRate, Flags;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits;
    char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

typedef struct
{
    uint32_t ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant;
    uint32_t WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

typedef struct
{
    uint32_t Flags, cbInQue, cbOutQue;
} COMSTAT;

typedef struct
{
    int open;
    DCB dcb;
    COMMTIMEOUTS timeouts;
} PORT;

static PORT ports[MAXPORTS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* A handle is the port's slot number plus one, so it is neither 0 nor INVALID_HANDLE_VALUE. */
static PORT *port_of(void *handle)
{
    intptr_t slot = (intptr_t)handle - 1;
    if (slot < 0 || slot >= MAXPORTS || !ports[slot].open)
    {
        errno = ERROR_INVALID_HANDLE;
        return NULL;
    }
    return &ports[slot];
}

/* "COM<digits>:" in any case. */
static int is_serial_port_name(const WCHAR *name)
{
    const char *com = "COM";
    int i = 0;
    if (!name)
        return 0;
    for (; i < 3; i++)
        if ((name[i] & ~0x20) != com[i])
            return 0;
    if (name[i] < '0' || name[i] > '9')
        return 0;
    while (name[i] >= '0' && name[i] <= '9')
        i++;
    return name[i] == ':' && name[i + 1] == 0;
}

EXPORT void *CreateFileW(const WCHAR *fileName, uint32_t access, uint32_t share, void *security,
                         uint32_t creation, uint32_t flags, void *templateFile)
{
    int slot;
    (void)access; (void)share; (void)security; (void)creation; (void)flags; (void)templateFile;
    if (!is_serial_port_name(fileName))
    {
        errno = ERROR_FILE_NOT_FOUND;
        return (void *)(intptr_t)-1;
    }
    pthread_mutex_lock(&lock);
    for (slot = 0; slot < MAXPORTS && ports[slot].open; slot++)
        ;
    if (slot == MAXPORTS)
    {
        pthread_mutex_unlock(&lock);
        errno = ERROR_TOO_MANY_OPEN_FILES;
        return (void *)(intptr_t)-1;
    }
    memset(&ports[slot], 0, sizeof(PORT));
    ports[slot].open = 1;
    ports[slot].dcb.DCBlength = sizeof(DCB);
    ports[slot].dcb.BaudRate = 9600;
    ports[slot].dcb.Flags = 1; /* fBinary */
    ports[slot].dcb.ByteSize = 8;
    pthread_mutex_unlock(&lock);
    return (void *)(intptr_t)(slot + 1);
}

EXPORT int CloseHandle(void *handle)
{
    PORT *port;
    pthread_mutex_lock(&lock);
    port = port_of(handle);
    if (port)
        port->open = 0;
    pthread_mutex_unlock(&lock);
    return port != NULL;
}

EXPORT int GetCommState(void *handle, DCB *dcb)
{
    PORT *port;
    pthread_mutex_lock(&lock);
    port = port_of(handle);
    if (port && dcb)
        *dcb = port->dcb;
    pthread_mutex_unlock(&lock);
    return port != NULL && dcb != NULL;
}

EXPORT int SetCommState(void *handle, const DCB *dcb)
{
    PORT *port;
    pthread_mutex_lock(&lock);
    port = port_of(handle);
    if (port && dcb)
    {
        port->dcb = *dcb;
        port->dcb.DCBlength = sizeof(DCB);
    }
    pthread_mutex_unlock(&lock);
    return port != NULL && dcb != NULL;
}

EXPORT int SetCommMask(void *handle, uint32_t eventMask)
{
    PORT *port;
    (void)eventMask;
    pthread_mutex_lock(&lock);
    port = port_of(handle);
    pthread_mutex_unlock(&lock);
    return port != NULL;
}

EXPORT int SetCommTimeouts(void *handle, const COMMTIMEOUTS *timeouts)
{
    PORT *port;
    pthread_mutex_lock(&lock);
    port = port_of(handle);
    if (port && timeouts)
        port->timeouts = *timeouts;
    pthread_mutex_unlock(&lock);
    return port != NULL && timeouts != NULL;
}

/* No line errors, nothing received and nothing waiting to be sent. */
EXPORT int ClearCommError(void *handle, uint32_t *errors, COMSTAT *stat)
{
    PORT *port;
    pthread_mutex_lock(&lock);
    port = port_of(handle);
    pthread_mutex_unlock(&lock);
    if (errors)
        *errors = 0;
    if (stat)
        memset(stat, 0, sizeof(COMSTAT));
    return port != NULL;
}

/* Nothing arrives: the read lasts its total timeout (constant + multiplier * bytes asked). */
EXPORT int ReadFile(void *handle, void *buffer, uint32_t count, uint32_t *read, void *overlapped)
{
    PORT *port;
    uint64_t waitMs = 0;
    (void)buffer; (void)overlapped;
    pthread_mutex_lock(&lock);
    port = port_of(handle);
    if (port)
        waitMs = port->timeouts.ReadTotalTimeoutConstant + (uint64_t)port->timeouts.ReadTotalTimeoutMultiplier * count;
    pthread_mutex_unlock(&lock);
    if (read)
        *read = 0;
    if (!port)
        return 0;
    if (count > 0 && waitMs > 0)
    {
        struct timespec ts = { (time_t)(waitMs / 1000), (long)(waitMs % 1000) * 1000000L };
        while (nanosleep(&ts, &ts) != 0 && errno == EINTR)
            ;
    }
    return 1;
}

/* The bytes go out on the line, where nothing listens. */
EXPORT int WriteFile(void *handle, const void *buffer, uint32_t count, uint32_t *written, void *overlapped)
{
    PORT *port;
    (void)overlapped;
    pthread_mutex_lock(&lock);
    port = port_of(handle);
    pthread_mutex_unlock(&lock);
    if (written)
        *written = port ? count : 0;
    if (port && !buffer && count > 0)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    return port != NULL;
}

EXPORT int FlushFileBuffers(void *handle)
{
    PORT *port;
    pthread_mutex_lock(&lock);
    port = port_of(handle);
    pthread_mutex_unlock(&lock);
    return port != NULL;
}

/* No key is down, and none was pressed since the last call. */
EXPORT uint32_t GetAsyncKeyState(int virtualKey)
{
    (void)virtualKey;
    return 0;
}
