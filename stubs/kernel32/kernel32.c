/*
 * Stand-in for the INI functions of the Windows kernel32.dll (GetPrivateProfileString,
 * GetPrivateProfileSection, WritePrivateProfileString, ANSI forms) and GetTempFileNameA, for the managed code that
 * calls them through DllImport("kernel32.dll") under Mono: the calling assembly's .dll.config maps
 * kernel32.dll to libkernel32.so. Paths written with backslashes are read with slashes; section
 * and key names compare without case, as on Windows.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <fcntl.h>
#include <unistd.h>

#define LINE_MAX_LEN 4096

static void unix_path(const char *src, char *dst, size_t n)
{
    size_t i;
    for (i = 0; src[i] && i + 1 < n; i++)
        dst[i] = src[i] == '\\' ? '/' : src[i];
    dst[i] = 0;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

static FILE *open_ini(const char *file, const char *mode)
{
    char path[LINE_MAX_LEN];
    if (!file) return NULL;
    unix_path(file, path, sizeof path);
    return fopen(path, mode);
}

/* copies src into dst (size n) with a terminating NUL; returns the characters copied */
static int copy_out(char *dst, int n, const char *src)
{
    int len = (int)strlen(src);
    if (n <= 0) return 0;
    if (len > n - 1) len = n - 1;
    memcpy(dst, src, len);
    dst[len] = 0;
    return len;
}

/* Walks the file; for each key=value line of section app calls fn. Returns 1 if the section exists. */
typedef int (*entry_fn)(const char *key, const char *value, const char *line, void *ctx);

static int walk_section(const char *file, const char *app, entry_fn fn, void *ctx)
{
    char line[LINE_MAX_LEN];
    int in = 0, found = 0;
    FILE *f = open_ini(file, "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        char *s = trim(line);
        if (*s == '[') {
            char *e = strchr(s, ']');
            if (e) *e = 0;
            in = strcasecmp(trim(s + 1), app) == 0;
            if (in) found = 1;
            continue;
        }
        if (!in || *s == 0 || *s == ';') continue;
        {
            char full[LINE_MAX_LEN];
            char *eq = strchr(s, '=');
            strcpy(full, s);
            if (eq) {
                *eq = 0;
                if (fn(trim(s), trim(eq + 1), full, ctx)) break;
            } else if (fn(s, NULL, full, ctx)) break;
        }
    }
    fclose(f);
    return found;
}

struct find_ctx { const char *key; char value[LINE_MAX_LEN]; int found; };

static int find_key(const char *key, const char *value, const char *line, void *p)
{
    struct find_ctx *c = p;
    if (value && strcasecmp(key, c->key) == 0) {
        size_t l = strlen(value);
        if (l >= 2 && ((value[0] == '"' && value[l - 1] == '"') || (value[0] == '\'' && value[l - 1] == '\''))) {
            memcpy(c->value, value + 1, l - 2);
            c->value[l - 2] = 0;
        } else strcpy(c->value, value);
        c->found = 1;
        return 1;
    }
    return 0;
}

struct list_ctx { char *buf; int size; int used; int keys; };

static int list_entry(const char *key, const char *value, const char *line, void *p)
{
    struct list_ctx *c = p;
    const char *item = c->keys ? key : line;
    int len = (int)strlen(item);
    if (c->used + len + 2 > c->size) return 1;
    memcpy(c->buf + c->used, item, len);
    c->used += len;
    c->buf[c->used++] = 0;
    return 0;
}

static int list_section(const char *app, char *ret, int size, const char *file, int keys)
{
    struct list_ctx c = { ret, size, 0, keys };
    if (size < 2) return 0;
    walk_section(file, app, list_entry, &c);
    ret[c.used] = 0;
    if (c.used == 0) ret[1] = 0;
    return c.used;
}

int GetPrivateProfileStringA(const char *app, const char *key, const char *def, char *ret, int size, const char *file)
{
    struct find_ctx c;
    if (app && !key) return list_section(app, ret, size, file, 1);
    c.key = key; c.found = 0; c.value[0] = 0;
    if (app && key) walk_section(file, app, find_key, &c);
    return copy_out(ret, size, c.found ? c.value : (def ? def : ""));
}

int GetPrivateProfileString(const char *app, const char *key, const char *def, char *ret, int size, const char *file)
{
    return GetPrivateProfileStringA(app, key, def, ret, size, file);
}

int GetPrivateProfileSectionA(const char *app, char *ret, int size, const char *file)
{
    return list_section(app, ret, size, file, 0);
}

int GetPrivateProfileSection(const char *app, char *ret, int size, const char *file)
{
    return GetPrivateProfileSectionA(app, ret, size, file);
}

/* Rewrites the file with key=value set in section app (value NULL removes the key). */
int WritePrivateProfileStringA(const char *app, const char *key, const char *value, const char *file)
{
    char path[LINE_MAX_LEN], tmp[LINE_MAX_LEN + 8], line[LINE_MAX_LEN];
    FILE *in, *out;
    int insec = 0, done = 0, seen = 0;
    if (!app || !file) return 0;
    unix_path(file, path, sizeof path);
    snprintf(tmp, sizeof tmp, "%s.tmp", path);
    out = fopen(tmp, "w");
    if (!out) return 0;
    in = fopen(path, "r");
    while (in && fgets(line, sizeof line, in)) {
        char copy[LINE_MAX_LEN], *s;
        strcpy(copy, line);
        s = trim(copy);
        if (*s == '[') {
            char *e = strchr(s, ']');
            if (insec && !done && key && value) { fprintf(out, "%s=%s\n", key, value); done = 1; }
            if (e) *e = 0;
            insec = strcasecmp(trim(s + 1), app) == 0;
            if (insec) seen = 1;
        } else if (insec && key) {
            char *eq = strchr(s, '=');
            if (eq) {
                *eq = 0;
                if (strcasecmp(trim(s), key) == 0) {
                    if (value && !done) fprintf(out, "%s=%s\n", key, value);
                    done = 1;
                    continue;
                }
            }
        }
        fputs(line, out);
        if (line[strlen(line) - 1] != '\n') fputc('\n', out);
    }
    if (!done && key && value) {
        if (!seen) fprintf(out, "[%s]\n", app);
        fprintf(out, "%s=%s\n", key, value);
    }
    if (in) fclose(in);
    fclose(out);
    return rename(tmp, path) == 0;
}

int WritePrivateProfileString(const char *app, const char *key, const char *value, const char *file)
{
    return WritePrivateProfileStringA(app, key, value, file);
}

/* GetTempFileNameA with unique 0: creates an empty file <path>\<3 prefix chars><hex>.TMP under
   a name not yet taken and returns its number (0 on failure); a nonzero unique only builds the name. */
unsigned int GetTempFileNameA(const char *path, const char *prefix, unsigned int unique, char *out)
{
    char dir[LINE_MAX_LEN];
    size_t n;
    unsigned int u = unique ? unique : ((unsigned int)getpid() << 8) & 0xFFFF;
    int i, fd;
    unix_path(path, dir, sizeof dir);
    n = strlen(dir);
    if (n > 0 && dir[n - 1] == '/') dir[n - 1] = 0;
    for (i = 0; i < 65535; i++, u = (u + 1) & 0xFFFF) {
        if (u == 0) continue;
        snprintf(out, 260, "%s/%.3s%X.TMP", dir, prefix ? prefix : "", u);
        if (unique) return u;
        fd = open(out, O_WRONLY | O_CREAT | O_EXCL, 0600);
        if (fd >= 0) { close(fd); return u; }
    }
    out[0] = 0;
    return 0;
}
