/* Stand-in for the DalmeTor server (GARRAVIAServer.exe), which can't be had here.
 * It serves the web console on 127.0.0.1 at HttpPort of Data/_ADMINISTRATOR/settings.xml beside
 * it (5466 without one): every path answers a small page that shows the path and query asked for.
 * It counts its own sessions (connections), bytes sent (down) and received (up), pages sent and
 * request bodies received, and every 500 ms publishes that status as <alldata><statistic> in the
 * shared memory, here the 4096-byte file /dev/shm/{DALMETORSERVER-MAPFILE-4FDE-0575-51D5AEB5BBBF}.
 * When the memory starts with the bytes that .NET's BinaryWriter writes for "shutdown", it closes
 * its port, removes the memory and exits. <OldAdminUI>1</OldAdminUI> in its settings publishes
 * old_admin_ui 1. */
#include <arpa/inet.h>
#include <fcntl.h>
#include <limits.h>
#include <netinet/in.h>
#include <poll.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

#define MAP_PATH "/dev/shm/{DALMETORSERVER-MAPFILE-4FDE-0575-51D5AEB5BBBF}"
#define MAP_SIZE 4096
#define MAX_CLIENTS 64
#define REQUEST_SIZE 8192

struct client
{
    int fd;
    size_t length;
    char request[REQUEST_SIZE];
};

static struct client clients[MAX_CLIENTS];
static long current_sessions, max_sessions, total_sessions, down_files, up_files;
static long long down_bytes, up_bytes, down_last_second, up_last_second;
static time_t *session_starts;
static long session_start_count;

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

/* The text of <name> in the settings file, or NULL. */
static char *setting(const char *settings, const char *name, char *value, size_t size)
{
    char open_tag[64];
    snprintf(open_tag, sizeof open_tag, "<%s>", name);
    const char *start = settings ? strstr(settings, open_tag) : NULL;
    if (!start)
    {
        return NULL;
    }
    start += strlen(open_tag);
    size_t length = strcspn(start, "<");
    if (length >= size)
    {
        return NULL;
    }
    memcpy(value, start, length);
    value[length] = 0;
    return value;
}

static char *read_settings(const char *dir)
{
    char path[PATH_MAX + 64];
    snprintf(path, sizeof path, "%s/Data/_ADMINISTRATOR/settings.xml", dir);
    FILE *file = fopen(path, "r");
    if (!file)
    {
        return NULL;
    }
    static char text[16384];
    size_t length = fread(text, 1, sizeof text - 1, file);
    text[length] = 0;
    fclose(file);
    return text;
}

static int open_listener(int port)
{
    int fd = socket(AF_INET, SOCK_STREAM, 0);
    int yes = 1;
    struct sockaddr_in address = { 0 };
    address.sin_family = AF_INET;
    address.sin_port = htons(port);
    address.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &yes, sizeof yes);
    if (bind(fd, (struct sockaddr *)&address, sizeof address) != 0 || listen(fd, 16) != 0)
    {
        close(fd);
        return -1;
    }
    return fd;
}

static void escape(const char *text, size_t length, char *out, size_t size)
{
    size_t used = 0;
    for (size_t i = 0; i < length && used + 6 < size; i++)
    {
        const char *entity = text[i] == '<' ? "&lt;" : text[i] == '>' ? "&gt;" : text[i] == '&' ? "&amp;" : NULL;
        if (entity)
        {
            used += sprintf(out + used, "%s", entity);
        }
        else
        {
            out[used++] = text[i];
        }
    }
    out[used] = 0;
}

static void end_session(struct client *client)
{
    close(client->fd);
    client->fd = -1;
    current_sessions--;
}

/* Answers a whole request: the page shows the path and the query asked for. */
static void answer(struct client *client, long body_length)
{
    char target[REQUEST_SIZE], path[REQUEST_SIZE], query[REQUEST_SIZE];
    if (sscanf(client->request, "%*s %8191s", target) != 1)
    {
        strcpy(target, "/");
    }
    char *mark = strchr(target, '?');
    escape(target, mark ? (size_t)(mark - target) : strlen(target), path, sizeof path);
    escape(mark ? mark + 1 : "", mark ? strlen(mark + 1) : 0, query, sizeof query);

    char body[3 * REQUEST_SIZE], response[4 * REQUEST_SIZE];
    int body_size = snprintf(body, sizeof body,
        "<html><head><title>DalmeTor Server</title></head><body>\n"
        "<h1>DalmeTor Server (stand-in)</h1>\n<p>Path: %s</p>\n<p>Query: %s</p>\n</body></html>\n", path, query);
    int size = snprintf(response, sizeof response,
        "HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: %d\r\nConnection: close\r\n\r\n%s",
        body_size, body);
    ssize_t sent = send(client->fd, response, size, MSG_NOSIGNAL);
    if (sent > 0)
    {
        down_bytes += sent;
        down_last_second += sent;
    }
    down_files++;
    if (body_length > 0)
    {
        up_files++;
    }
    end_session(client);
}

static void receive(struct client *client)
{
    ssize_t got = recv(client->fd, client->request + client->length, REQUEST_SIZE - 1 - client->length, 0);
    if (got <= 0)
    {
        end_session(client);
        return;
    }
    up_bytes += got;
    up_last_second += got;
    client->length += got;
    client->request[client->length] = 0;

    char *end = strstr(client->request, "\r\n\r\n");
    if (!end)
    {
        if (client->length == REQUEST_SIZE - 1)
        {
            client->length = 0;
        }
        return;
    }
    size_t header_length = end + 4 - client->request;
    char *length_header = strstr(client->request, "Content-Length:");
    long body_length = length_header && length_header < end ? atol(length_header + 15) : 0;
    if (client->length - header_length >= (size_t)body_length || client->length == REQUEST_SIZE - 1)
    {
        answer(client, body_length);
    }
}

static void accept_session(int listener)
{
    int fd = accept(listener, NULL, NULL);
    if (fd < 0)
    {
        return;
    }
    for (int i = 0; i < MAX_CLIENTS; i++)
    {
        if (clients[i].fd < 0)
        {
            clients[i].fd = fd;
            clients[i].length = 0;
            current_sessions++;
            total_sessions++;
            if (current_sessions > max_sessions)
            {
                max_sessions = current_sessions;
            }
            session_starts = realloc(session_starts, (session_start_count + 1) * sizeof *session_starts);
            session_starts[session_start_count++] = time(NULL);
            return;
        }
    }
    close(fd);
}

static long last24hour_sessions(void)
{
    time_t since = time(NULL) - 24 * 60 * 60;
    long kept = 0;
    for (long i = 0; i < session_start_count; i++)
    {
        if (session_starts[i] >= since)
        {
            session_starts[kept++] = session_starts[i];
        }
    }
    session_start_count = kept;
    return kept;
}

static void publish(char *map, double started, int port, int listener_error, int old_ui, long long down_speed, long long up_speed)
{
    long running = (long)(now() - started);
    char status[MAP_SIZE];
    int size = snprintf(status, sizeof status,
        "<alldata><statistic>"
        "<running_time>%ld:%02ld:%02ld</running_time>"
        "<current_session>%ld</current_session><max_session>%ld</max_session>"
        "<last24hour_session>%ld</last24hour_session><total_session>%ld</total_session>"
        "<down_speed>%lld Bytes/s</down_speed><down_bytes>%lld Bytes</down_bytes><down_files>%ld</down_files>"
        "<up_speed>%lld Bytes/s</up_speed><up_bytes>%lld Bytes</up_bytes><up_files>%ld</up_files>"
        "<listener_error>%d</listener_error><old_admin_ui>%d</old_admin_ui><admin_port>%d</admin_port>"
        "</statistic></alldata>",
        running / 3600, running / 60 % 60, running % 60,
        current_sessions, max_sessions, last24hour_sessions(), total_sessions,
        down_speed, down_bytes, down_files, up_speed, up_bytes, up_files,
        listener_error, old_ui, port);
    /* Zero bytes fill the rest of the 4096 bytes, as in a fresh mapping. */
    memset(status + size, 0, MAP_SIZE - size);
    /* Checked again just before the write, so that a shutdown written meanwhile is not lost. */
    if (memcmp(map, "\x08shutdown", 9) != 0)
    {
        memcpy(map, status, MAP_SIZE);
    }
}

int main(void)
{
    char dir[PATH_MAX], value[32];
    ssize_t length = readlink("/proc/self/exe", dir, sizeof dir - 1);
    dir[length > 0 ? length : 0] = 0;
    *(strrchr(dir, '/') ? strrchr(dir, '/') : dir) = 0;

    char *settings = read_settings(dir);
    int port = setting(settings, "HttpPort", value, sizeof value) && atoi(value) > 0 ? atoi(value) : 5466;
    int old_ui = setting(settings, "OldAdminUI", value, sizeof value) && strcmp(value, "1") == 0;

    int map_fd = open(MAP_PATH, O_RDWR | O_CREAT | O_TRUNC, 0666);
    if (map_fd < 0 || ftruncate(map_fd, MAP_SIZE) != 0)
    {
        perror(MAP_PATH);
        return 1;
    }
    char *map = mmap(NULL, MAP_SIZE, PROT_READ | PROT_WRITE, MAP_SHARED, map_fd, 0);
    signal(SIGPIPE, SIG_IGN);

    int listener = open_listener(port);
    for (int i = 0; i < MAX_CLIENTS; i++)
    {
        clients[i].fd = -1;
    }

    double started = now(), next_publish = started;
    long long down_speed = 0, up_speed = 0;
    while (memcmp(map, "\x08shutdown", 9) != 0)
    {
        if (now() >= next_publish)
        {
            /* Two 500 ms halves make the last second. */
            static long long down_half, up_half;
            down_speed = down_half + down_last_second;
            up_speed = up_half + up_last_second;
            down_half = down_last_second;
            up_half = up_last_second;
            down_last_second = up_last_second = 0;
            publish(map, started, port, listener < 0, old_ui, down_speed, up_speed);
            next_publish += 0.5;
        }

        struct pollfd fds[MAX_CLIENTS + 1];
        struct client *owners[MAX_CLIENTS + 1];
        int count = 0;
        if (listener >= 0)
        {
            fds[count].fd = listener;
            fds[count].events = POLLIN;
            owners[count++] = NULL;
        }
        for (int i = 0; i < MAX_CLIENTS; i++)
        {
            if (clients[i].fd >= 0)
            {
                fds[count].fd = clients[i].fd;
                fds[count].events = POLLIN;
                owners[count++] = &clients[i];
            }
        }
        if (poll(fds, count, 100) <= 0)
        {
            continue;
        }
        for (int i = 0; i < count; i++)
        {
            if (fds[i].revents & (POLLIN | POLLHUP | POLLERR))
            {
                if (owners[i])
                {
                    receive(owners[i]);
                }
                else
                {
                    accept_session(listener);
                }
            }
        }
    }

    if (listener >= 0)
    {
        close(listener);
    }
    munmap(map, MAP_SIZE);
    close(map_fd);
    unlink(MAP_PATH);
    return 0;
}
