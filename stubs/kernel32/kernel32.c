/* Stand-in for the Windows API (kernel32 private-profile functions) so that CFileIni runs under Mono on Linux. */
/* Only GetPrivateProfileString, GetPrivateProfileInt and WritePrivateProfileString, as CFileIni calls them.  */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* the code passes Windows paths: turn '\' into '/' */
static char *unix_path(const char *file)
{
    char *p = strdup(file), *c;
    for (c = p; *c; c++)
        if (*c == '\\') *c = '/';
    return p;
}

static char *read_all(const char *file)
{
    char *path = unix_path(file), *buf = NULL;
    FILE *f = fopen(path, "rb");
    free(path);
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    buf = malloc(n + 1);
    n = (long)fread(buf, 1, n, f);
    buf[n] = 0;
    fclose(f);
    return buf;
}

/* [start, end) trimmed of blanks */
static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start)) (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1])) (*end)--;
}

static int same(const char *s, const char *e, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(e - s) == n && strncasecmp(s, name, n) == 0;
}

/* Finds the key in the section. On return *sec_end is the end of the section's last non-blank line
   (or NULL when the section is missing); *line..*line_end the key's line and *val..*val_end its value. */
static int find_key(const char *text, const char *section, const char *key,
                    const char **sec_end, const char **line, const char **line_end,
                    const char **val, const char **val_end)
{
    const char *p = text;
    int in_section = 0;
    *sec_end = NULL;
    while (*p) {
        const char *eol = strchr(p, '\n');
        if (!eol) eol = p + strlen(p);
        const char *s = p, *e = eol;
        trim(&s, &e);
        if (s < e && *s == '[') {
            const char *ns = s + 1, *ne = memchr(ns, ']', e - ns);
            if (!ne) ne = e;
            trim(&ns, &ne);
            in_section = same(ns, ne, section);
            if (in_section) *sec_end = eol;
        } else if (in_section && s < e) {
            *sec_end = eol;
            const char *eq = memchr(s, '=', e - s);
            if (eq && *s != ';') {
                const char *ks = s, *ke = eq, *vs = eq + 1, *ve = e;
                trim(&ks, &ke);
                trim(&vs, &ve);
                if (same(ks, ke, key)) {
                    if (ve - vs >= 2 && (*vs == '"' || *vs == '\'') && ve[-1] == *vs) { vs++; ve--; }
                    *line = p; *line_end = eol; *val = vs; *val_end = ve;
                    return 1;
                }
            }
        }
        p = *eol ? eol + 1 : eol;
    }
    return 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *file)
{
    const char *se, *l, *le, *vs = NULL, *ve = NULL;
    char *text = read_all(file);
    if (size <= 0) { free(text); return 0; }
    if (!text || !section || !key || !find_key(text, section, key, &se, &l, &le, &vs, &ve)) {
        vs = def ? def : "";
        ve = vs + strlen(vs);
    }
    int n = (int)(ve - vs);
    if (n > size - 1) n = size - 1;
    memcpy(ret, vs, n);
    ret[n] = 0;
    free(text);
    return n;
}

unsigned int GetPrivateProfileInt(const char *section, const char *key, int def, const char *file)
{
    char buf[256];
    if (GetPrivateProfileString(section, key, "", buf, sizeof buf, file) == 0) return (unsigned int)def;
    return (unsigned int)strtol(buf, NULL, 10);
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    if (!section || !key || !value) return 0;
    char *text = read_all(file);
    if (!text) text = strdup("");
    const char *nl = strstr(text, "\r\n") ? "\r\n" : "\n";
    const char *se, *l = NULL, *le, *vs, *ve, *tail;
    size_t head;
    char *entry = malloc(strlen(key) + strlen(value) + strlen(section) + 16);
    if (find_key(text, section, key, &se, &l, &le, &vs, &ve)) {
        /* replace the key's line */
        const char *ks = l, *ke = memchr(l, '=', le - l);
        trim(&ks, &ke);
        head = l - text;
        sprintf(entry, "%.*s=%s%s", (int)(ke - ks), ks, value, le[-1] == '\r' ? "\r" : "");
        tail = le;
    } else if (se) {
        /* add the key at the end of its section */
        head = (*se ? se + 1 : se) - text;
        sprintf(entry, "%s%s=%s%s", *se ? "" : nl, key, value, nl);
        tail = *se ? se + 1 : se;
    } else {
        /* add the section at the end of the file */
        head = strlen(text);
        sprintf(entry, "%s[%s]%s%s=%s%s", head && text[head - 1] != '\n' ? nl : "", section, nl, key, value, nl);
        tail = text + head;
    }
    char *path = unix_path(file);
    FILE *f = fopen(path, "wb");
    free(path);
    long ok = 0;
    if (f) {
        fwrite(text, 1, head, f);
        fputs(entry, f);
        fputs(tail, f);
        ok = fclose(f) == 0;
    }
    free(entry);
    free(text);
    return ok;
}
