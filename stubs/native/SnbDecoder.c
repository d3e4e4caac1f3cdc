/*
 * SnbDecoder.c - a stand-in for the Windows DLL "SnbDecoder.dll", written for this project so
 * that it runs on Linux under Mono. It has only the functions that SnbEngine.cs calls, and it
 * reads only the chapter package format described here (its own, not any other product's).
 *
 * CHAPTER PACKAGE (".snb") FORMAT, version 1. All integers are unsigned little-endian.
 *
 *   size  field
 *   4     magic: the ASCII bytes "ZSNB"
 *   4     version: 1
 *   4     entry count N, at least 1
 *   then N entries, one after another, each:
 *   2     name length L, 1 to 1023
 *   L     name: UTF-8, no NUL; a relative path with '/', e.g. "text/chapter.xml"
 *   4     flags: bit 0 set = keyed entry; all other bits 0
 *   4     data length D: the length of the plain data, which is also the stored length
 *   8     check: 0 for an unkeyed entry; R(0) for a keyed one (see below)
 *   D     data: the plain bytes; for a keyed entry, plain[i] XOR K(i)
 *   Nothing follows the last entry. Names are unique. Entry 0 is the chapter itself: its name is
 *   what NSAPI_GetSnbInternalFilePath returns, and SnbEngine reads it as UTF-8 text holding two
 *   CDATA sections, a promotion text first and the chapter's text second, e.g.
 *   <chapter><promo><![CDATA[...]]></promo><text><![CDATA[...]]></text></chapter>
 *
 * KEYED ENTRIES. The key is a string (the chapter's DecryptKey, given to NSAPI_SetExternalKey);
 * its UTF-8 bytes make a 64-bit seed with FNV-1a, and SplitMix64 numbers from that seed give the
 * check and the key stream. All arithmetic is modulo 2^64 (C# ulong in unchecked code):
 *
 *   seed = 0xCBF29CE484222325; for each key byte b: seed = (seed ^ b) * 0x100000001B3
 *   R(n) = mix(seed + (n + 1) * 0x9E3779B97F4A7C15)
 *   mix(z): z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9;
 *           z = (z ^ (z >> 27)) * 0x94D049BB133111EB;
 *           return z ^ (z >> 31)
 *   check = R(0)
 *   K(i)  = byte (i % 8) of R(1 + i / 8), byte 0 being the lowest 8 bits
 *
 * A writer in C#:  ulong s = 0xCBF29CE484222325; foreach (byte b in Encoding.UTF8.GetBytes(key))
 *   s = (s ^ b) * 0x100000001B3;   check = R(s, 0);
 *   for (int i = 0; i < plain.Length; i++) data[i] = (byte)(plain[i] ^ (R(s, 1 + (ulong)i / 8) >> (8 * (i % 8))));
 * with R(s, n) as above. Unkeyed entries store the plain bytes and check 0. The stream only hides
 * the text from a casual reader; it is not meant as strong encryption.
 *
 * FUNCTIONS (cdecl). Strings marked UTF-16 are LPWStr (2 bytes a character under Mono on Linux);
 * the others are LPStr, 8-bit (UTF-8). In paths, '\' is taken as '/', as MONO_IOMAP=all does
 * for the program's own file calls. Error codes are negative:
 *   -1 bad argument (e.g. a NULL handle), -2 no such entry, -3 keyed entry and no key set,
 *   -4 wrong key, -5 buffer too small, -6 no random bytes / I/O error / NSAPI_Init not called.
 *
 *   int   NSAPI_Init(serial UTF-16, configDir UTF-16)  keeps configDir; 0
 *   int   NSAPI_Terminate(void)                        0
 *   void *NSAPI_OpenSnbFile(path UTF-16)               a handle, or NULL when the file is missing,
 *                                                      unreadable or not a valid package
 *   int   NSAPI_CloseSnbFile(handle)                   0; frees the handle
 *   int   NSAPI_GetSnbInternalFilePath(handle, char *buf, uint16 size)
 *                                                      entry 0's name, NUL-terminated, in at most
 *                                                      size bytes; 0
 *   int   NSAPI_UnpackSnbInternalFileSize(handle, name)
 *                                                      D, the plain length. It does not need the
 *                                                      key: SnbEngine treats a size <= 0 as an
 *                                                      empty chapter and success, so a wrong key
 *                                                      must be reported by the unpack call, which
 *                                                      SnbEngine turns into "wrong key" (-4)
 *   int   NSAPI_UnpackSnbInternalFileToMem(handle, name, unsigned char *mem, int pos, int size)
 *                                                      copies the plain data from offset pos, at
 *                                                      most size bytes, to mem; returns the count
 *                                                      copied, or -3 / -4 for a keyed entry
 *                                                      without the right key
 *   int   NSAPI_SetExternalKey(handle, name, key)      sets the entry's key on this open handle;
 *                                                      0, or -4 when it fails the check (it is
 *                                                      kept, and unpacking then returns -4)
 *   int   NSAPI_GenerateRSAKeyPair(char *pub, int pubLen, char *pair, int pairLen)
 *   int   NSAPI_StoreRSAKey(const char *pair)
 *
 * KEY PAIR. The program only sends the public key text to the server at device registration and
 * hands the pair buffer back to NSAPI_StoreRSAKey; nothing here decrypts with it. So the public
 * key is a PEM "PUBLIC KEY" (X.509 SubjectPublicKeyInfo, RSA, 1024 bits, exponent 65537) that
 * parses as an RSA key but whose modulus is 128 random bytes (top and lowest bits set), not a
 * product of two primes: there is no private key. The pair buffer gets the same PEM text, and
 * NSAPI_StoreRSAKey writes it to <configDir>/device_key.pem (creating configDir). Both buffers
 * are NUL-terminated text; the call fails with -5 if either is smaller than 300 bytes.
 */
#define _DEFAULT_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))

#define E_ARG (-1)
#define E_NOENTRY (-2)
#define E_NOKEY (-3)
#define E_BADKEY (-4)
#define E_SMALL (-5)
#define E_IO (-6)

#define NAME_MAX_LEN 1023
#define PEM_MAX 300

typedef struct {
    char *name;            /* NUL-terminated copy */
    uint32_t flags;
    uint32_t length;
    uint64_t check;
    const unsigned char *data; /* points into the package buffer */
    int has_key;
    uint64_t seed;         /* seed of the key set by NSAPI_SetExternalKey */
} Entry;

typedef struct {
    unsigned char *buf;
    uint32_t count;
    Entry *entries;
} Pack;

static char *g_config_dir;

/* ---- helpers ---------------------------------------------------------------------------- */

/* UTF-16 (LPWStr under Mono) to a new UTF-8 string with '\' turned into '/'. */
static char *utf16_to_path(const uint16_t *s)
{
    size_t n = 0, i, o = 0;
    char *out;
    if (s == NULL)
        return NULL;
    while (s[n] != 0)
        n++;
    out = malloc(n * 3 + 1);
    if (out == NULL)
        return NULL;
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        }
        if (c == '\\')
            c = '/';
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else { /* 4 UTF-8 bytes from 2 UTF-16 units: fits in n * 3 */
            out[o++] = (char)(0xF0 | (c >> 18));
            out[o++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = '\0';
    return out;
}

static uint32_t rd32(const unsigned char *p)
{
    return (uint32_t)p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24;
}

static uint64_t rd64(const unsigned char *p)
{
    return (uint64_t)rd32(p) | (uint64_t)rd32(p + 4) << 32;
}

static uint64_t key_seed(const char *key)
{
    uint64_t h = 0xCBF29CE484222325ULL;
    for (; *key != '\0'; key++)
        h = (h ^ (unsigned char)*key) * 0x100000001B3ULL;
    return h;
}

/* R(n): the (n+1)th SplitMix64 number from the seed. */
static uint64_t stream_word(uint64_t seed, uint64_t n)
{
    uint64_t z = seed + (n + 1) * 0x9E3779B97F4A7C15ULL;
    z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9ULL;
    z = (z ^ (z >> 27)) * 0x94D049BB133111EBULL;
    return z ^ (z >> 31);
}

static void free_pack(Pack *p)
{
    uint32_t i;
    if (p == NULL)
        return;
    if (p->entries != NULL)
        for (i = 0; i < p->count; i++)
            free(p->entries[i].name);
    free(p->entries);
    free(p->buf);
    free(p);
}

static unsigned char *read_file(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    unsigned char *buf = NULL;
    long size;
    if (f == NULL)
        return NULL;
    if (fseek(f, 0, SEEK_END) == 0 && (size = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0) {
        buf = malloc(size > 0 ? (size_t)size : 1);
        if (buf != NULL && fread(buf, 1, (size_t)size, f) != (size_t)size) {
            free(buf);
            buf = NULL;
        }
        *len = (size_t)size;
    }
    fclose(f);
    return buf;
}

/* Checks the whole layout; returns NULL for anything that is not a valid version 1 package. */
static Pack *parse_pack(unsigned char *buf, size_t len)
{
    Pack *p = calloc(1, sizeof *p);
    size_t off = 12;
    uint32_t i, j;
    if (p == NULL) {
        free(buf);
        return NULL;
    }
    p->buf = buf;
    if (len < 12 || memcmp(buf, "ZSNB", 4) != 0 || rd32(buf + 4) != 1)
        goto bad;
    p->count = rd32(buf + 8);
    /* each entry takes at least 19 bytes, which bounds the count before allocating */
    if (p->count == 0 || p->count > (len - 12) / 19)
        goto bad;
    p->entries = calloc(p->count, sizeof *p->entries);
    if (p->entries == NULL)
        goto bad;
    for (i = 0; i < p->count; i++) {
        Entry *e = &p->entries[i];
        size_t name_len;
        if (len - off < 2)
            goto bad;
        name_len = (size_t)buf[off] | (size_t)buf[off + 1] << 8;
        off += 2;
        if (name_len == 0 || name_len > NAME_MAX_LEN || len - off < name_len + 16)
            goto bad;
        if (memchr(buf + off, '\0', name_len) != NULL)
            goto bad;
        e->name = malloc(name_len + 1);
        if (e->name == NULL)
            goto bad;
        memcpy(e->name, buf + off, name_len);
        e->name[name_len] = '\0';
        off += name_len;
        e->flags = rd32(buf + off);
        e->length = rd32(buf + off + 4);
        e->check = rd64(buf + off + 8);
        off += 16;
        if ((e->flags & ~1u) != 0 || e->length > len - off)
            goto bad;
        e->data = buf + off;
        off += e->length;
        for (j = 0; j < i; j++)
            if (strcmp(p->entries[j].name, e->name) == 0)
                goto bad;
    }
    if (off != len)
        goto bad;
    return p;
bad:
    free_pack(p);
    return NULL;
}

static Entry *find_entry(Pack *p, const char *name)
{
    uint32_t i;
    for (i = 0; i < p->count; i++)
        if (strcmp(p->entries[i].name, name) == 0)
            return &p->entries[i];
    return NULL;
}

/* Creates a folder and its parents, like mkdir -p. */
static int make_dirs(const char *path)
{
    char *copy = strdup(path), *s;
    int rc = 0;
    if (copy == NULL)
        return -1;
    for (s = copy + 1; ; s++) {
        if (*s == '/' || *s == '\0') {
            char c = *s;
            *s = '\0';
            if (copy[0] != '\0' && mkdir(copy, 0755) != 0 && errno != EEXIST)
                rc = -1;
            *s = c;
            if (c == '\0')
                break;
        }
    }
    free(copy);
    return rc;
}

static int base64(const unsigned char *in, size_t n, char *out)
{
    static const char t[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    size_t i;
    int o = 0;
    for (i = 0; i < n; i += 3) {
        uint32_t v = (uint32_t)in[i] << 16 | (i + 1 < n ? (uint32_t)in[i + 1] << 8 : 0) |
                     (i + 2 < n ? in[i + 2] : 0);
        out[o++] = t[v >> 18];
        out[o++] = t[(v >> 12) & 63];
        out[o++] = i + 1 < n ? t[(v >> 6) & 63] : '=';
        out[o++] = i + 2 < n ? t[v & 63] : '=';
    }
    out[o] = '\0';
    return o;
}

/* ---- the exported functions ------------------------------------------------------------- */

EXPORT int NSAPI_Init(const uint16_t *serial, const uint16_t *configDir)
{
    char *dir = utf16_to_path(configDir);
    (void)serial;
    if (dir == NULL || dir[0] == '\0') {
        free(dir);
        return E_ARG;
    }
    free(g_config_dir);
    g_config_dir = dir;
    return 0;
}

EXPORT int NSAPI_Terminate(void)
{
    free(g_config_dir);
    g_config_dir = NULL;
    return 0;
}

EXPORT void *NSAPI_OpenSnbFile(const uint16_t *path)
{
    char *name = utf16_to_path(path);
    unsigned char *buf;
    size_t len = 0;
    if (name == NULL)
        return NULL;
    buf = read_file(name, &len);
    free(name);
    return buf != NULL ? parse_pack(buf, len) : NULL;
}

EXPORT int NSAPI_CloseSnbFile(void *pack)
{
    if (pack == NULL)
        return E_ARG;
    free_pack(pack);
    return 0;
}

EXPORT int NSAPI_GetSnbInternalFilePath(void *pack, char *buf, uint16_t size)
{
    Pack *p = pack;
    size_t n;
    if (p == NULL || buf == NULL || size == 0)
        return E_ARG;
    n = strlen(p->entries[0].name);
    if (n + 1 > size)
        return E_SMALL;
    memcpy(buf, p->entries[0].name, n + 1);
    return 0;
}

EXPORT int NSAPI_UnpackSnbInternalFileSize(void *pack, const char *relativePath)
{
    Entry *e;
    if (pack == NULL || relativePath == NULL)
        return E_ARG;
    e = find_entry(pack, relativePath);
    if (e == NULL)
        return E_NOENTRY;
    return e->length > INT32_MAX ? E_ARG : (int)e->length;
}

EXPORT int NSAPI_UnpackSnbInternalFileToMem(void *pack, const char *relativePath,
                                            unsigned char *mem, int pos, int size)
{
    Entry *e;
    uint32_t n, i;
    if (pack == NULL || relativePath == NULL || pos < 0 || size < 0 || (mem == NULL && size > 0))
        return E_ARG;
    e = find_entry(pack, relativePath);
    if (e == NULL)
        return E_NOENTRY;
    if ((uint32_t)pos > e->length)
        return E_ARG;
    if (e->flags & 1u) {
        if (!e->has_key)
            return E_NOKEY;
        if (stream_word(e->seed, 0) != e->check)
            return E_BADKEY;
    }
    n = e->length - (uint32_t)pos;
    if (n > (uint32_t)size)
        n = (uint32_t)size;
    if (n > INT32_MAX)
        n = INT32_MAX;
    for (i = 0; i < n; i++) {
        uint32_t at = (uint32_t)pos + i;
        unsigned char k = 0;
        if (e->flags & 1u)
            k = (unsigned char)(stream_word(e->seed, 1 + at / 8) >> (8 * (at % 8)));
        mem[i] = e->data[at] ^ k;
    }
    return (int)n;
}

EXPORT int NSAPI_SetExternalKey(void *pack, const char *relativePath, const char *key)
{
    Entry *e;
    if (pack == NULL || relativePath == NULL || key == NULL)
        return E_ARG;
    e = find_entry(pack, relativePath);
    if (e == NULL)
        return E_NOENTRY;
    e->seed = key_seed(key);
    e->has_key = 1;
    if ((e->flags & 1u) && stream_word(e->seed, 0) != e->check)
        return E_BADKEY;
    return 0;
}

EXPORT int NSAPI_GenerateRSAKeyPair(char *pubKeyBuf, int pubKeyBufLen, char *keyPairBuf,
                                    int keyPairLen)
{
    /* SubjectPublicKeyInfo of an RSA key with a 1024-bit modulus and exponent 65537 */
    static const unsigned char head[] = {
        0x30, 0x81, 0x9F, 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01,
        0x01, 0x01, 0x05, 0x00, 0x03, 0x81, 0x8D, 0x00, 0x30, 0x81, 0x89, 0x02, 0x81, 0x81, 0x00};
    static const unsigned char tail[] = {0x02, 0x03, 0x01, 0x00, 0x01};
    unsigned char der[sizeof head + 128 + sizeof tail];
    char b64[(sizeof der + 2) / 3 * 4 + 1];
    char pem[PEM_MAX];
    int len, i, o;
    FILE *f;
    if (pubKeyBuf == NULL || keyPairBuf == NULL)
        return E_ARG;
    if (pubKeyBufLen < PEM_MAX || keyPairLen < PEM_MAX)
        return E_SMALL;
    memcpy(der, head, sizeof head);
    f = fopen("/dev/urandom", "rb");
    if (f == NULL)
        return E_IO;
    if (fread(der + sizeof head, 1, 128, f) != 128) {
        fclose(f);
        return E_IO;
    }
    fclose(f);
    der[sizeof head] |= 0x80;
    der[sizeof head + 127] |= 0x01;
    memcpy(der + sizeof head + 128, tail, sizeof tail);
    len = base64(der, sizeof der, b64);
    o = snprintf(pem, sizeof pem, "-----BEGIN PUBLIC KEY-----\n");
    for (i = 0; i < len; i += 64)
        o += snprintf(pem + o, sizeof pem - (size_t)o, "%.64s\n", b64 + i);
    snprintf(pem + o, sizeof pem - (size_t)o, "-----END PUBLIC KEY-----\n");
    strcpy(pubKeyBuf, pem);
    strcpy(keyPairBuf, pem);
    return 0;
}

EXPORT int NSAPI_StoreRSAKey(const char *keyPairBuf)
{
    char *path;
    FILE *f;
    size_t n;
    int ok;
    if (keyPairBuf == NULL)
        return E_ARG;
    if (g_config_dir == NULL || make_dirs(g_config_dir) != 0)
        return E_IO;
    path = malloc(strlen(g_config_dir) + sizeof "/device_key.pem");
    if (path == NULL)
        return E_IO;
    sprintf(path, "%s/device_key.pem", g_config_dir);
    f = fopen(path, "wb");
    free(path);
    if (f == NULL)
        return E_IO;
    n = strlen(keyPairBuf);
    ok = fwrite(keyPairBuf, 1, n, f) == n;
    ok = (fclose(f) == 0) && ok;
    return ok ? 0 : E_IO;
}
