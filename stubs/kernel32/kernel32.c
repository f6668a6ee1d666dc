/*
 * Stand-in for the two Windows API calls IniFileHelper makes through DllImport("kernel32"):
 * GetPrivateProfileString and WritePrivateProfileString, for Mono off Windows. Strings arrive
 * as UTF-8; sections and keys match without regard to ASCII case, as on Windows.
 * Built into libkernel32.so by CoreTool.csproj.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Reads the whole file; returns NULL when it can't be read. *len gets its size. */
static char *read_file(const char *path, size_t *len)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *buf = malloc(size > 0 ? size + 1 : 1);
    *len = size > 0 ? fread(buf, 1, size, f) : 0;
    buf[*len] = '\0';
    fclose(f);
    return buf;
}

/* Trims the span [*s, *e) of blanks and a trailing carriage return. */
static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s)) (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1])) (*e)--;
}

static int same(const char *s, const char *e, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(e - s) == n && strncasecmp(s, name, n) == 0;
}

/* Whether the line [s, e) is "[section]"; *name gets the trimmed name span. */
static int is_section(const char *s, const char *e, const char **ns, const char **ne)
{
    trim(&s, &e);
    if (e - s < 2 || *s != '[' || e[-1] != ']') return 0;
    *ns = s + 1;
    *ne = e - 1;
    trim(ns, ne);
    return 1;
}

/* Whether the line [s, e) is "key=value"; gives the trimmed key and value spans. */
static int is_pair(const char *s, const char *e, const char **ks, const char **ke, const char **vs, const char **ve)
{
    const char *eq = memchr(s, '=', e - s);
    if (!eq) return 0;
    *ks = s; *ke = eq; trim(ks, ke);
    *vs = eq + 1; *ve = e; trim(vs, ve);
    return 1;
}

int32_t GetPrivateProfileString(const char *section, const char *key, const char *def,
                                char *ret, int32_t size, const char *path)
{
    size_t len = 0;
    char *buf = (section && key && path) ? read_file(path, &len) : NULL;
    const char *val = def ? def : "";
    size_t vlen = strlen(val);
    int in_section = 0;
    for (char *line = buf; buf && line < buf + len;)
    {
        char *end = memchr(line, '\n', buf + len - line);
        if (!end) end = buf + len;
        const char *ns, *ne, *ks, *ke, *vs, *ve;
        if (is_section(line, end, &ns, &ne))
            in_section = same(ns, ne, section);
        else if (in_section && is_pair(line, end, &ks, &ke, &vs, &ve) && same(ks, ke, key))
        {
            val = vs;
            vlen = ve - vs;
            break;
        }
        line = end + 1;
    }
    int32_t copied = 0;
    if (ret && size > 0)
    {
        copied = vlen < (size_t)size ? (int32_t)vlen : size - 1;
        memcpy(ret, val, copied);
        ret[copied] = '\0';
    }
    free(buf);
    return copied;
}

int32_t WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    if (!section || !key || !path) return 0;
    if (!val) val = "";
    size_t len = 0;
    char *buf = read_file(path, &len);
    if (!buf) { buf = calloc(1, 1); len = 0; }

    /* Where the new line goes: over the key's line, or after the section's last line. */
    const char *cut_start = NULL, *cut_end = NULL;
    int in_section = 0;
    for (char *line = buf; line < buf + len;)
    {
        char *end = memchr(line, '\n', buf + len - line);
        char *next = end ? end + 1 : buf + len;
        if (!end) end = buf + len;
        const char *ns, *ne, *ks, *ke, *vs, *ve;
        if (is_section(line, end, &ns, &ne))
        {
            if (in_section) break;
            in_section = same(ns, ne, section);
            if (in_section) cut_start = cut_end = next;
        }
        else if (in_section && is_pair(line, end, &ks, &ke, &vs, &ve))
        {
            if (same(ks, ke, key)) { cut_start = line; cut_end = next; break; }
            cut_start = cut_end = next;
        }
        line = next;
    }

    FILE *f = fopen(path, "wb");
    if (!f) { free(buf); return 0; }
    int ok;
    if (cut_start)
    {
        fwrite(buf, 1, cut_start - buf, f);
        if (cut_start > buf && cut_start[-1] != '\n') fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", key, val);
        ok = fwrite(cut_end, 1, buf + len - cut_end, f) == (size_t)(buf + len - cut_end);
    }
    else
    {
        fwrite(buf, 1, len, f);
        if (len > 0 && buf[len - 1] != '\n') fputs("\r\n", f);
        ok = fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, val) > 0;
    }
    ok = (fclose(f) == 0) && ok;
    free(buf);
    return ok;
}
