/*
 * Stand-in for coredll.dll, the handheld's system library, which a desktop lacks.
 * It holds only the five calls that TrafficApplication.Utility makes:
 * GetDeviceUniqueID, SystemParametersInfo, CreateProcess, CloseHandle and GetLastError.
 * The build compiles it with gcc and puts it beside the program as libcoredll.so and CoreDll.DLL.
 */
#include <stdio.h>
#include <string.h>
#include <stdint.h>
#include <unistd.h>

#define DEVICE_ID_LENGTH 20
#define SPI_GETPLATFORMTYPE 257
#define SPI_GETOEMINFO 258
#define ERROR_INSUFFICIENT_BUFFER 122

static int last_error = 0;

/* The id is a hash of this machine's name with the application data, so one application
 * always gets the same id here and two applications get different ones. */
int GetDeviceUniqueID(const uint8_t *app_data, uint32_t app_data_length, uint32_t version,
                      uint8_t *device_id, uint32_t *device_id_length)
{
    char host[256] = "";
    uint32_t state[5] = { 0x67452301u, 0xefcdab89u, 0x98badcfeu, 0x10325476u, 0xc3d2e1f0u };
    size_t i;

    if (device_id_length == NULL || *device_id_length < DEVICE_ID_LENGTH || app_data == NULL) {
        last_error = ERROR_INSUFFICIENT_BUFFER;
        return ERROR_INSUFFICIENT_BUFFER;
    }
    gethostname(host, sizeof host - 1);
    for (i = 0; i < strlen(host) + app_data_length; i++) {
        uint8_t b = i < strlen(host) ? (uint8_t)host[i] : app_data[i - strlen(host)];
        uint32_t *s = &state[i % 5];
        *s = (*s ^ b ^ version) * 16777619u;
        *s = (*s << 7) | (*s >> 25);
        state[(i + 1) % 5] += *s;
    }
    for (i = 0; i < DEVICE_ID_LENGTH; i++)
        device_id[i] = (uint8_t)(state[i / 4] >> (8 * (i % 4)));
    *device_id_length = DEVICE_ID_LENGTH;
    return 0;
}

/* Writes the text as NUL-terminated UTF-16 (little-endian) into a buffer of size bytes. */
static int write_utf16(const char *text, uint32_t size, uint8_t *buffer)
{
    size_t i, n = strlen(text);
    if (buffer == NULL || (n + 1) * 2 > size) {
        last_error = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    for (i = 0; i <= n; i++) {
        buffer[2 * i] = (uint8_t)text[i];
        buffer[2 * i + 1] = 0;
    }
    return 1;
}

int SystemParametersInfo(uint32_t action, uint32_t size, uint8_t *info, uint32_t flags)
{
    (void)flags;
    if (action == SPI_GETPLATFORMTYPE)
        return write_utf16("PocketPC", size, info);
    if (action == SPI_GETOEMINFO)
        return write_utf16("Desktop stand-in", size, info);
    return 0;
}

typedef struct {
    void *process;
    void *thread;
    int process_id;
    int thread_id;
} process_information;

/* Starts nothing: it prints what it was asked to start and reports success. */
int CreateProcess(const char *image_name, const char *command_line, void *process_attributes,
                  void *thread_attributes, int inherit_handles, int creation_flags,
                  void *environment, void *current_directory, uint8_t *startup_info,
                  process_information *process_info)
{
    printf("CreateProcess: %s %s\n", image_name ? image_name : "", command_line ? command_line : "");
    fflush(stdout);
    if (process_info != NULL) {
        process_info->process = NULL;
        process_info->thread = NULL;
        process_info->process_id = (int)getpid();
        process_info->thread_id = 0;
    }
    return 1;
}

/* CreateProcess hands out no handles, so there is nothing to close. */
int CloseHandle(void *handle)
{
    (void)handle;
    return 1;
}

int GetLastError(void)
{
    return last_error;
}
