/*
 * Stand-in for kernel32.dll's GetPrivateProfileString / WritePrivateProfileString (the ANSI forms that
 * Curtain's Win32.cs imports from "kernel32") on Linux/Mono. Built into libCurtainKernel32.so by
 * Curtain/Curtain.csproj and mapped to "kernel32" by Curtain.dll.config (Mono dllmap).
 *
 * Windows behaviour kept: section and key names are matched without case; blanks around names and values
 * are ignored; a value in matching single or double quotes is returned without them; a missing key gives
 * lpDefault (trailing blanks removed, NULL = ""); a too small buffer gets a truncated, NUL-terminated copy;
 * a NULL section (key) lists all section (key) names as NUL-separated strings ending in a double NUL.
 * Writing replaces the key's line, adds the key at the end of its section, or adds the section (and the
 * file) when missing; a NULL value deletes the key, a NULL key deletes the whole section.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char *text; size_t len; const char *eol; } line_t;   /* text: line without its end */
typedef struct { line_t *lines; size_t count; char *data; } ini_t;

static void trim(const char **s, size_t *n)
{
    while (*n > 0 && isspace((unsigned char)**s)) { (*s)++; (*n)--; }
    while (*n > 0 && isspace((unsigned char)(*s)[*n - 1])) (*n)--;
}

static int same(const char *a, size_t n, const char *b)
{
    return strlen(b) == n && strncasecmp(a, b, n) == 0;
}

static int ini_load(ini_t *ini, const char *path)
{
    FILE *f = fopen(path, "rb");
    long size = 0;
    memset(ini, 0, sizeof *ini);
    if (f && (fseek(f, 0, SEEK_END) != 0 || (size = ftell(f)) < 0)) size = 0;
    ini->data = malloc(size + 1);
    ini->lines = malloc(sizeof(line_t) * (size + 2));
    if (f) { fseek(f, 0, SEEK_SET); size = (long)fread(ini->data, 1, size, f); fclose(f); }
    for (char *p = ini->data, *end = ini->data + size; p < end;) {
        char *nl = memchr(p, '\n', end - p);
        line_t *l = &ini->lines[ini->count++];
        l->text = p;
        l->len = nl ? (size_t)(nl - p) : (size_t)(end - p);
        l->eol = nl ? "\n" : "";
        if (nl && l->len > 0 && p[l->len - 1] == '\r') { l->len--; l->eol = "\r\n"; }
        p = nl ? nl + 1 : end;
    }
    return f != NULL;
}

static void ini_free(ini_t *ini) { free(ini->lines); free(ini->data); }

/* Kind of a line: 's' section header, 'k' key=value, 0 other; name and value point into the line. */
static int parse(const line_t *l, const char **name, size_t *nlen, const char **value, size_t *vlen)
{
    const char *s = l->text, *mark;
    size_t n = l->len;
    trim(&s, &n);
    if (n > 0 && s[0] == '[') {
        mark = memchr(s, ']', n);
        *name = s + 1;
        *nlen = mark ? (size_t)(mark - s - 1) : n - 1;
        trim(name, nlen);
        return 's';
    }
    if (n == 0 || s[0] == ';' || !(mark = memchr(s, '=', n))) return 0;
    *name = s; *nlen = mark - s; trim(name, nlen);
    *value = mark + 1; *vlen = n - (mark + 1 - s); trim(value, vlen);
    return 'k';
}

/* Finds the section's header line, its last non-blank line, the key's line (-1 when missing) and the line
 * after the section. */
static void locate(const ini_t *ini, const char *section, const char *key, long *head, long *last, long *at, long *stop)
{
    const char *name, *value;
    size_t nlen, vlen;
    int in = 0;
    *head = *last = *at = -1;
    *stop = (long)ini->count;
    for (size_t i = 0; i < ini->count; i++) {
        int kind = parse(&ini->lines[i], &name, &nlen, &value, &vlen);
        if (kind == 's') {
            if (in) *stop = (long)i;
            in = *head < 0 && same(name, nlen, section);
            if (in) *head = *last = (long)i;
            continue;
        }
        if (!in) continue;
        if (kind == 'k' && key && *at < 0 && same(name, nlen, key)) *at = (long)i;
        if (ini->lines[i].len > 0) *last = (long)i;
    }
}

/* Appends a name to a NUL-separated list; the list ends in a double NUL. Returns 0 once it is full. */
static int list_add(char *buf, int size, int *pos, const char *s, size_t n)
{
    if (size < 2) return 0;
    if (*pos + (long)n + 2 > size) {
        size_t fit = size - 2 > *pos ? (size_t)(size - 2 - *pos) : 0;
        memcpy(buf + *pos, s, fit);
        buf[size - 2] = buf[size - 1] = 0;
        *pos = size - 2;
        return 0;
    }
    memcpy(buf + *pos, s, n);
    *pos += (int)n;
    buf[(*pos)++] = 0;
    buf[*pos] = 0;
    return 1;
}

static int copy_value(char *buf, int size, const char *s, size_t n)
{
    if (n > (size_t)size - 1) n = size - 1;
    memcpy(buf, s, n);
    buf[n] = 0;
    return (int)n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *buf, int size, const char *path)
{
    ini_t ini;
    const char *name, *value;
    size_t nlen, vlen;
    int pos = 0, in = 0, result = -1;
    if (!buf || size <= 0) return 0;
    buf[0] = 0;
    if (size > 1) buf[1] = 0;
    ini_load(&ini, path ? path : "");
    for (size_t i = 0; i < ini.count && result < 0; i++) {
        int kind = parse(&ini.lines[i], &name, &nlen, &value, &vlen);
        if (kind == 's') {
            in = section && same(name, nlen, section);
            if (!section && !list_add(buf, size, &pos, name, nlen)) result = pos;
        } else if (kind == 'k' && in && !key) {
            if (!list_add(buf, size, &pos, name, nlen)) result = pos;
        } else if (kind == 'k' && in && same(name, nlen, key)) {
            if (vlen >= 2 && (value[0] == '\'' || value[0] == '"') && value[vlen - 1] == value[0]) {
                value++;
                vlen -= 2;
            }
            result = copy_value(buf, size, value, vlen);
        }
    }
    ini_free(&ini);
    if (result >= 0) return result;
    if (!section || !key) return size < 2 ? 0 : pos;
    def = def ? def : "";
    nlen = strlen(def);
    while (nlen > 0 && def[nlen - 1] == ' ') nlen--;
    return copy_value(buf, size, def, nlen);
}

int64_t WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    ini_t ini;
    long head, last, at, stop;
    FILE *f;
    if (!section || !path) return 0;
    ini_load(&ini, path);
    locate(&ini, section, key, &head, &last, &at, &stop);
    if ((!key && head < 0) || (key && !value && at < 0)) { ini_free(&ini); return 1; }   /* nothing to delete */
    if (!(f = fopen(path, "wb"))) { ini_free(&ini); return 0; }
    for (long i = 0; i < (long)ini.count; i++) {
        const line_t *l = &ini.lines[i];
        if (!key && i >= head && i < stop) continue;                                     /* delete section */
        if (i == at) {                                                                   /* replace or delete key */
            if (value) fprintf(f, "%s=%s%s", key, value, l->eol);
            continue;
        }
        fwrite(l->text, 1, l->len, f);
        fputs(l->eol, f);
        if (key && i == last && at < 0) fprintf(f, "%s%s=%s\r\n", *l->eol ? "" : "\r\n", key, value);  /* add key */
    }
    if (key && value && head < 0) {                                                      /* add section */
        if (ini.count > 0 && !*ini.lines[ini.count - 1].eol) fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
    }
    ini_free(&ini);
    return fclose(f) == 0;
}
