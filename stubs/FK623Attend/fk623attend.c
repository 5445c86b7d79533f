/*
 * Stands in for FK623Attend.dll, the Hysoon (FK) attendance SDK, on Linux: the four calls that
 * 003 AttendanceImporter and 005 frmImport declare (mapped by a <dllmap> from
 * "C:\Windows\System32\FK623Attend.dll" to libFK623Attend.so). It talks to the Hysoon device
 * stand-in (stubs/DeviceStub, kind "hysoon") over TCP with a plain line protocol:
 *   "CONNECT hysoon <password>" -> "OK" | "ERR ...";
 *   "LOGS" -> "OK <count>" and one line per punch: enroll \t yyyy-MM-dd HH:mm:ss \t verify \t in/out;  "BYE".
 * Results: 1 = success; FK_ConnectNet returns the handle index (1 for the first open connection)
 * or RUN_ERR_CONNECT / RUN_ERR_REFUSED; FK_GetGeneralLogData returns 0 after the last punch.
 * The punch time is written as the caller's marshalled DateTime: an OLE Automation DATE (double,
 * days since 1899-12-30), which is how .NET and Mono marshal a DateTime.
 */
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define RUN_SUCCESS 1
#define RUN_NO_MORE_DATA 0
#define RUN_ERR_CONNECT (-1)
#define RUN_ERR_REFUSED (-2)
#define RUN_ERR_HANDLE (-3)
#define RUN_ERR_IO (-4)

#define MAX_HANDLES 16

struct record
{
    int enroll;
    int verify;
    int inout;
    double date;
};

struct connection
{
    int used;
    int fd;
    int timeout;
    char buffer[4096];
    int length;
    struct record *records;
    int count;
    int next;
};

static struct connection connections[MAX_HANDLES + 1];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Days from 1970-01-01 to a civil date (proleptic Gregorian). */
static long days_from_civil(long y, int m, int d)
{
    y -= m <= 2;
    long era = (y >= 0 ? y : y - 399) / 400;
    long yoe = y - era * 400;
    long doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
    long doe = yoe * 365 + yoe / 4 - yoe / 100 + doy;
    return era * 146097 + doe - 719468;
}

static double ole_date(int year, int month, int day, int hour, int minute, int second)
{
    long days = days_from_civil(year, month, day) - days_from_civil(1899, 12, 30);
    return (double)days + (hour * 3600 + minute * 60 + second) / 86400.0;
}

static struct connection *find(int64_t handle)
{
    if (handle < 1 || handle > MAX_HANDLES || !connections[handle].used)
    {
        return NULL;
    }
    return &connections[handle];
}

static void release(struct connection *c)
{
    if (c->fd >= 0)
    {
        close(c->fd);
    }
    free(c->records);
    memset(c, 0, sizeof(*c));
    c->fd = -1;
}

static int send_line(struct connection *c, const char *line)
{
    size_t length = strlen(line);
    size_t sent = 0;
    while (sent < length)
    {
        ssize_t n;
        do
        {
            n = send(c->fd, line + sent, length - sent, MSG_NOSIGNAL);
        } while (n < 0 && errno == EINTR);
        if (n <= 0)
        {
            return -1;
        }
        sent += (size_t)n;
    }
    return 0;
}

/* Reads one line (without its end) into out; -1 when the device is gone or silent. */
static int read_line(struct connection *c, char *out, size_t size)
{
    for (;;)
    {
        char *end = memchr(c->buffer, '\n', (size_t)c->length);
        if (end != NULL)
        {
            size_t n = (size_t)(end - c->buffer);
            size_t copy = n < size - 1 ? n : size - 1;
            memcpy(out, c->buffer, copy);
            out[copy] = '\0';
            if (copy > 0 && out[copy - 1] == '\r')
            {
                out[copy - 1] = '\0';
            }
            c->length -= (int)(n + 1);
            memmove(c->buffer, end + 1, (size_t)c->length);
            return 0;
        }
        if (c->length == (int)sizeof(c->buffer))
        {
            return -1;
        }
        struct pollfd p = { c->fd, POLLIN, 0 };
        int ready;
        do
        {
            ready = poll(&p, 1, c->timeout);
        } while (ready < 0 && errno == EINTR);
        if (ready <= 0)
        {
            return -1;
        }
        ssize_t n;
        do
        {
            n = recv(c->fd, c->buffer + c->length, sizeof(c->buffer) - (size_t)c->length, 0);
        } while (n < 0 && errno == EINTR);
        if (n <= 0)
        {
            return -1;
        }
        c->length += (int)n;
    }
}

static int open_socket(const char *host, int port, int timeout)
{
    char service[16];
    struct addrinfo hints, *found = NULL, *a;
    memset(&hints, 0, sizeof(hints));
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    snprintf(service, sizeof(service), "%d", port);
    if (getaddrinfo(host, service, &hints, &found) != 0)
    {
        return -1;
    }
    int fd = -1;
    for (a = found; a != NULL && fd < 0; a = a->ai_next)
    {
        fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
        if (fd < 0)
        {
            continue;
        }
        int flags = fcntl(fd, F_GETFL, 0);
        fcntl(fd, F_SETFL, flags | O_NONBLOCK);
        int ok = connect(fd, a->ai_addr, a->ai_addrlen) == 0;
        /* A non-blocking connect that a signal interrupts goes on by itself, as EINPROGRESS. */
        if (!ok && (errno == EINPROGRESS || errno == EINTR))
        {
            struct pollfd p = { fd, POLLOUT, 0 };
            int error = 0;
            socklen_t length = sizeof(error);
            int ready;
            do
            {
                ready = poll(&p, 1, timeout);
            } while (ready < 0 && errno == EINTR);
            ok = ready == 1 && getsockopt(fd, SOL_SOCKET, SO_ERROR, &error, &length) == 0 && error == 0;
        }
        if (!ok)
        {
            close(fd);
            fd = -1;
            continue;
        }
        fcntl(fd, F_SETFL, flags);
    }
    freeaddrinfo(found);
    return fd;
}

int FK_ConnectNet(int nMachineNo, char *pstrIpAddress, int nNetPort, int nTimeOut, int nProtocolType, int nNetPassword, int nLicense)
{
    (void)nMachineNo;
    (void)nProtocolType;
    (void)nLicense;
    int timeout = nTimeOut > 0 ? nTimeOut : 5000;
    int fd = open_socket(pstrIpAddress, nNetPort, timeout);
    if (fd < 0)
    {
        return RUN_ERR_CONNECT;
    }
    pthread_mutex_lock(&lock);
    int handle = 0;
    for (int i = 1; i <= MAX_HANDLES; i++)
    {
        if (!connections[i].used)
        {
            handle = i;
            break;
        }
    }
    if (handle == 0)
    {
        pthread_mutex_unlock(&lock);
        close(fd);
        return RUN_ERR_CONNECT;
    }
    struct connection *c = &connections[handle];
    memset(c, 0, sizeof(*c));
    c->used = 1;
    c->fd = fd;
    c->timeout = timeout;
    pthread_mutex_unlock(&lock);

    char line[256];
    snprintf(line, sizeof(line), "CONNECT hysoon %d\n", nNetPassword);
    if (send_line(c, line) != 0 || read_line(c, line, sizeof(line)) != 0)
    {
        release(c);
        return RUN_ERR_CONNECT;
    }
    if (strcmp(line, "OK") != 0)
    {
        release(c);
        return RUN_ERR_REFUSED;
    }
    return handle;
}

int FK_LoadGeneralLogData(int nHandleIndex, int64_t nReadMark)
{
    (void)nReadMark;
    struct connection *c = find(nHandleIndex);
    if (c == NULL)
    {
        return RUN_ERR_HANDLE;
    }
    char line[256];
    int count = 0;
    if (send_line(c, "LOGS\n") != 0 || read_line(c, line, sizeof(line)) != 0 || sscanf(line, "OK %d", &count) != 1 || count < 0)
    {
        return RUN_ERR_IO;
    }
    free(c->records);
    c->records = calloc((size_t)count + 1, sizeof(struct record));
    c->count = 0;
    c->next = 0;
    if (c->records == NULL)
    {
        return RUN_ERR_IO;
    }
    for (int i = 0; i < count; i++)
    {
        int enroll, year, month, day, hour, minute, second, verify, inout;
        if (read_line(c, line, sizeof(line)) != 0)
        {
            return RUN_ERR_IO;
        }
        if (sscanf(line, "%d\t%d-%d-%d %d:%d:%d\t%d\t%d", &enroll, &year, &month, &day, &hour, &minute, &second, &verify, &inout) != 9)
        {
            return RUN_ERR_IO;
        }
        struct record *r = &c->records[c->count++];
        r->enroll = enroll;
        r->verify = verify;
        r->inout = inout;
        r->date = ole_date(year, month, day, hour, minute, second);
    }
    return RUN_SUCCESS;
}

int FK_GetGeneralLogData(int nHandleIndex, int *pnEnrollNumber, int *pnVerifyMode, int *pnInOutMode, double *pnDateTime)
{
    struct connection *c = find(nHandleIndex);
    if (c == NULL)
    {
        return RUN_ERR_HANDLE;
    }
    if (c->records == NULL || c->next >= c->count)
    {
        return RUN_NO_MORE_DATA;
    }
    struct record *r = &c->records[c->next++];
    *pnEnrollNumber = r->enroll;
    *pnVerifyMode = r->verify;
    *pnInOutMode = r->inout;
    *pnDateTime = r->date;
    return RUN_SUCCESS;
}

void FK_DisConnect(int64_t nHandleIndex)
{
    struct connection *c = find(nHandleIndex);
    if (c == NULL)
    {
        return;
    }
    send_line(c, "BYE\n");
    pthread_mutex_lock(&lock);
    release(c);
    pthread_mutex_unlock(&lock);
}
