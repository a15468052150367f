/*
 * Stand-in for the PC/SC service (winscard), one card reader and a tachograph driver card in it.
 *
 * It exports the entry points that TorteVo's WinSCardDllImport declares, with the Windows ABI
 * those declarations use (32-bit DWORDs, pointer-sized handles) and the Windows return codes.
 * The card is the card file named by WINSCARD_STANDIN_CARD ("FID hex-bytes" lines, "#" comments,
 * "PIN digits", as tests/data/driver-card.txt); without it the reader is empty. The card answers
 * SELECT (application by AID, file by id), READ BINARY, UPDATE BINARY (written back to the card
 * file), VERIFY and the signature of the selected file (PERFORM HASH OF FILE, then PSO: COMPUTE
 * DIGITAL SIGNATURE), computed from the file's bytes.
 *
 * Build: cc -shared -fPIC -pthread -o libwinscard.so winscard.c
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>

#define SCARD_S_SUCCESS             0x00000000
#define SCARD_E_CANCELLED           0x80100002
#define SCARD_E_INVALID_HANDLE      0x80100003
#define SCARD_E_INSUFFICIENT_BUFFER 0x80100008
#define SCARD_E_UNKNOWN_READER      0x80100009
#define SCARD_E_TIMEOUT             0x8010000A
#define SCARD_E_NO_SMARTCARD        0x8010000C

#define SCARD_STATE_CHANGED 0x0002
#define SCARD_STATE_EMPTY   0x0010
#define SCARD_STATE_PRESENT 0x0020

#define READER_NAME "PelnoDor Stand-in Reader 0"
#define PNP_NAME "\\\\?PnP?\\Notification"
#define MAX_FILES 64
#define MAX_LINES 256
#define INFINITE 0xFFFFFFFFu

typedef struct {
    const char *szReader;
    void *pvUserData;
    uint32_t dwCurrentState;
    uint32_t dwEventState;
    uint32_t cbAtr;
    unsigned char rgbAtr[36];
} SCARD_READERSTATE;

typedef struct {
    uint32_t dwProtocol;
    uint32_t cbPciLength;
} SCARD_IO_REQUEST;

typedef struct {
    unsigned fid;
    unsigned char *data;
    size_t size;
} card_file;

/* The card in the reader while connected. */
static struct {
    char path[4096];
    char *lines[MAX_LINES];      /* the card file's lines, kept to write it back */
    int line_count;
    int file_line[MAX_FILES];    /* the line of each file */
    card_file files[MAX_FILES];
    int file_count;
    char pin[16];
    int pin_tries;
    int verified;
    int selected;                /* index of the selected file, or -1 */
    uint64_t hash;
    int hashed;
} card;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static unsigned cancel_generation;
static __thread unsigned seen_generation;
static intptr_t next_handle = 1;

static const char *card_path(void)
{
    const char *path = getenv("WINSCARD_STANDIN_CARD");
    return path != NULL && access(path, R_OK) == 0 ? path : NULL;
}

static int hex_value(char c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return -1;
}

static void unload_card(void)
{
    for (int i = 0; i < card.line_count; i++) free(card.lines[i]);
    for (int i = 0; i < card.file_count; i++) free(card.files[i].data);
    memset(&card, 0, sizeof card);
}

static int load_card(const char *path)
{
    FILE *f = fopen(path, "r");
    if (f == NULL) return 0;
    unload_card();
    strncpy(card.path, path, sizeof card.path - 1);
    card.pin_tries = 3;
    card.selected = -1;
    char *line = NULL;
    size_t capacity = 0;
    ssize_t length;
    while ((length = getline(&line, &capacity, f)) > 0 && card.line_count < MAX_LINES) {
        while (length > 0 && (line[length - 1] == '\n' || line[length - 1] == '\r')) line[--length] = 0;
        card.lines[card.line_count] = strdup(line);
        char *space = strchr(line, ' ');
        if (line[0] != '#' && space != NULL) {
            if (strncmp(line, "PIN ", 4) == 0) {
                strncpy(card.pin, space + 1, sizeof card.pin - 1);
            } else if (card.file_count < MAX_FILES) {
                card_file *file = &card.files[card.file_count];
                file->fid = (unsigned)strtoul(line, NULL, 16);
                file->data = malloc(strlen(space) / 2 + 1);
                for (const char *p = space + 1; hex_value(p[0]) >= 0 && hex_value(p[1]) >= 0; p += 2)
                    file->data[file->size++] = (unsigned char)(hex_value(p[0]) * 16 + hex_value(p[1]));
                card.file_line[card.file_count++] = card.line_count;
            }
        }
        card.line_count++;
    }
    free(line);
    fclose(f);
    return 1;
}

static void save_card(void)
{
    FILE *f = fopen(card.path, "w");
    if (f == NULL) return;
    for (int i = 0, next = 0; i < card.line_count; i++) {
        if (next < card.file_count && card.file_line[next] == i) {
            fprintf(f, "%04X ", card.files[next].fid);
            for (size_t j = 0; j < card.files[next].size; j++) fprintf(f, "%02X", card.files[next].data[j]);
            fputc('\n', f);
            next++;
        } else {
            fprintf(f, "%s\n", card.lines[i]);
        }
    }
    fclose(f);
}

int32_t SCardEstablishContext(uint32_t scope, void *reserved1, void *reserved2, intptr_t *context)
{
    pthread_mutex_lock(&lock);
    *context = next_handle++;
    pthread_mutex_unlock(&lock);
    return SCARD_S_SUCCESS;
}

int32_t SCardReleaseContext(intptr_t context)
{
    return context != 0 ? SCARD_S_SUCCESS : (int32_t)SCARD_E_INVALID_HANDLE;
}

int32_t SCardListReadersA(intptr_t context, const char *groups, char *readers, int32_t *length)
{
    const int32_t needed = (int32_t)sizeof READER_NAME + 1;   /* the name, its NUL and the final NUL */
    if (readers != NULL) {
        if (*length < needed) return (int32_t)SCARD_E_INSUFFICIENT_BUFFER;
        memcpy(readers, READER_NAME "\0", needed);
    }
    *length = needed;
    return SCARD_S_SUCCESS;
}

/*
 * Reports the reader's state and returns at once when it differs from the caller's; otherwise it
 * waits for a change, the timeout or SCardCancel. A cancel made since this thread's last call
 * also ends the wait, so a cancel that comes just before a watcher starts waiting is not lost.
 */
int32_t SCardGetStatusChangeA(intptr_t context, uint32_t timeout, SCARD_READERSTATE *states, uint32_t count)
{
    struct timespec end;
    clock_gettime(CLOCK_REALTIME, &end);
    end.tv_sec += timeout / 1000;
    end.tv_nsec += (long)(timeout % 1000) * 1000000L;
    if (end.tv_nsec >= 1000000000L) { end.tv_sec++; end.tv_nsec -= 1000000000L; }

    pthread_mutex_lock(&lock);
    int32_t result = (int32_t)SCARD_E_TIMEOUT;
    for (;;) {
        int any_changed = 0;
        uint32_t present = card_path() != NULL ? SCARD_STATE_PRESENT : SCARD_STATE_EMPTY;
        for (uint32_t i = 0; i < count; i++) {
            if (strcmp(states[i].szReader, PNP_NAME) == 0) {
                states[i].dwEventState = states[i].dwCurrentState;
                continue;
            }
            if (strcmp(states[i].szReader, READER_NAME) != 0) {
                result = (int32_t)SCARD_E_UNKNOWN_READER;
                goto done;
            }
            if ((states[i].dwCurrentState & ~SCARD_STATE_CHANGED) != present) {
                states[i].dwEventState = present | SCARD_STATE_CHANGED;
                any_changed = 1;
            } else {
                states[i].dwEventState = present;
            }
        }
        if (any_changed) { result = SCARD_S_SUCCESS; break; }
        if (seen_generation != cancel_generation && timeout != 0) { result = (int32_t)SCARD_E_CANCELLED; break; }
        if (timeout == 0) break;
        /* Wake at least every 50 ms to see a card put in or taken out. */
        struct timespec slice;
        clock_gettime(CLOCK_REALTIME, &slice);
        slice.tv_nsec += 50000000L;
        if (slice.tv_nsec >= 1000000000L) { slice.tv_sec++; slice.tv_nsec -= 1000000000L; }
        if (timeout != INFINITE && (slice.tv_sec > end.tv_sec || (slice.tv_sec == end.tv_sec && slice.tv_nsec > end.tv_nsec)))
            slice = end;
        pthread_cond_timedwait(&changed, &lock, &slice);
        if (timeout != INFINITE && slice.tv_sec == end.tv_sec && slice.tv_nsec == end.tv_nsec) {
            struct timespec now;
            clock_gettime(CLOCK_REALTIME, &now);
            if (now.tv_sec > end.tv_sec || (now.tv_sec == end.tv_sec && now.tv_nsec >= end.tv_nsec)) break;
        }
    }
done:
    seen_generation = cancel_generation;
    pthread_mutex_unlock(&lock);
    return result;
}

int32_t SCardCancel(intptr_t context)
{
    pthread_mutex_lock(&lock);
    cancel_generation++;
    pthread_cond_broadcast(&changed);
    pthread_mutex_unlock(&lock);
    return SCARD_S_SUCCESS;
}

int32_t SCardConnectA(intptr_t context, const char *reader, uint32_t share_mode, uint32_t protocols, intptr_t *handle, uint32_t *active_protocol)
{
    if (strcmp(reader, READER_NAME) != 0) return (int32_t)SCARD_E_UNKNOWN_READER;
    const char *path = card_path();
    pthread_mutex_lock(&lock);
    int loaded = path != NULL && load_card(path);
    *handle = loaded ? next_handle++ : 0;
    pthread_mutex_unlock(&lock);
    if (!loaded) return (int32_t)SCARD_E_NO_SMARTCARD;
    *active_protocol = 2;   /* T=1 */
    return SCARD_S_SUCCESS;
}

int32_t SCardDisconnect(intptr_t handle, uint32_t disposition)
{
    pthread_mutex_lock(&lock);
    unload_card();
    pthread_mutex_unlock(&lock);
    return SCARD_S_SUCCESS;
}

static uint64_t fnv1a(const unsigned char *data, size_t size, uint64_t hash)
{
    for (size_t i = 0; i < size; i++) { hash ^= data[i]; hash *= 0x100000001B3ull; }
    return hash;
}

static int find_file(unsigned fid)
{
    for (int i = 0; i < card.file_count; i++)
        if (card.files[i].fid == fid) return i;
    return -1;
}

/* Answers one command APDU; returns the response length with its status word. */
static size_t answer(const unsigned char *apdu, size_t length, unsigned char *out)
{
    static const unsigned char tachograph_aid[] = { 0xFF, 0x54, 0x41, 0x43, 0x48, 0x4F };
    size_t n = 0;
    unsigned sw = 0x9000;
    if (length < 4) { sw = 0x6700; goto status; }
    unsigned char cla = apdu[0], ins = apdu[1], p1 = apdu[2], p2 = apdu[3];
    size_t lc = length > 5 ? apdu[4] : 0;
    const unsigned char *data = apdu + 5;
    size_t le = length == 5 ? (apdu[4] ? apdu[4] : 256) : (length > 5 + lc ? (apdu[5 + lc] ? apdu[5 + lc] : 256) : 0);
    if (length > 5 && length < 5 + lc) { sw = 0x6700; goto status; }
    card_file *file = card.selected >= 0 ? &card.files[card.selected] : NULL;
    size_t offset = (size_t)((p1 & 0x7F) << 8 | p2);

    if (cla == 0x00 && ins == 0xA4) {                            /* SELECT */
        if (p1 == 0x04)
            sw = lc == sizeof tachograph_aid && memcmp(data, tachograph_aid, lc) == 0 ? 0x9000 : 0x6A82;
        else if (lc == 2) {
            int index = find_file((unsigned)(data[0] << 8 | data[1]));
            if (index < 0) sw = 0x6A82;
            else { card.selected = index; card.hashed = 0; }
        } else sw = 0x6A86;
    } else if (cla == 0x00 && ins == 0xB0) {                     /* READ BINARY */
        if (file == NULL) sw = 0x6986;
        else if (offset > file->size) sw = 0x6B00;
        else {
            n = le < file->size - offset ? le : file->size - offset;
            memcpy(out, file->data + offset, n);
        }
    } else if (cla == 0x00 && ins == 0xD6) {                     /* UPDATE BINARY */
        if (file == NULL) sw = 0x6986;
        else if (!card.verified) sw = 0x6982;
        else if (offset + lc > file->size) sw = 0x6B00;
        else { memcpy(file->data + offset, data, lc); save_card(); }
    } else if (cla == 0x00 && ins == 0x20) {                     /* VERIFY */
        if (card.pin_tries == 0) sw = 0x6983;
        else if (lc == strlen(card.pin) && memcmp(data, card.pin, lc) == 0) { card.pin_tries = 3; card.verified = 1; }
        else { card.pin_tries--; sw = card.pin_tries == 0 ? 0x6983 : 0x63C0 | (unsigned)card.pin_tries; }
    } else if (cla == 0x80 && ins == 0x2A && p1 == 0x90) {       /* PERFORM HASH OF FILE */
        if (file == NULL) sw = 0x6986;
        else { card.hash = fnv1a(file->data, file->size, 0xCBF29CE484222325ull); card.hashed = 1; }
    } else if (cla == 0x00 && ins == 0x2A && p1 == 0x9E && p2 == 0x9A) { /* PSO: COMPUTE DIGITAL SIGNATURE */
        if (!card.hashed) sw = 0x6985;
        else {
            uint64_t state = card.hash;
            for (n = 0; n < 128; n++) {
                state = fnv1a((const unsigned char *)&n, sizeof n, state);
                out[n] = (unsigned char)(state >> 56);
            }
        }
    } else if (cla != 0x00 && cla != 0x80) {
        sw = 0x6E00;
    } else {
        sw = 0x6D00;
    }
status:
    out[n++] = (unsigned char)(sw >> 8);
    out[n++] = (unsigned char)sw;
    return n;
}

int32_t SCardTransmit(intptr_t handle, const SCARD_IO_REQUEST *send_pci, const unsigned char *send, int32_t send_length,
                      SCARD_IO_REQUEST *recv_pci, unsigned char *recv, int32_t *recv_length)
{
    unsigned char response[258];
    pthread_mutex_lock(&lock);
    if (handle == 0 || card.path[0] == 0) {
        pthread_mutex_unlock(&lock);
        return (int32_t)SCARD_E_INVALID_HANDLE;
    }
    size_t n = answer(send, (size_t)send_length, response);
    pthread_mutex_unlock(&lock);
    if ((size_t)*recv_length < n) return (int32_t)SCARD_E_INSUFFICIENT_BUFFER;
    memcpy(recv, response, n);
    *recv_length = (int32_t)n;
    return SCARD_S_SUCCESS;
}
