/*
 * Stand-in for the kernel32.dll calls that SPECTRA Image Converter makes, for Linux under Mono
 * (Linux has no kernel32). Built by src/ImageConverter.csproj into libkernel32.so and mapped
 * to it by App.config. It works as Windows does on a real INI file: sections and keys are
 * found case-insensitively, the default is returned when either is missing, and a write
 * creates the file, the section or the key as needed, or replaces the value.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    long size;
    char *text;

    if (f == NULL)
        return NULL;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc(size + 1);
    size = (long)fread(text, 1, size, f);
    text[size] = '\0';
    fclose(f);
    return text;
}

/* Trims white space off both ends of [*start, *end). */
static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start))
        (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1]))
        (*end)--;
}

static int same(const char *start, const char *end, const char *name)
{
    size_t length = (size_t)(end - start);
    return strlen(name) == length && strncasecmp(start, name, length) == 0;
}

/*
 * Finds the key in the section. Returns 1 when found, with the value in [*value, *valueEnd)
 * and the key's line in [*line, *lineEnd). Otherwise *line is where a new key line goes:
 * after the section's last line, or NULL when the section itself is missing.
 */
static int find_key(const char *text, const char *section, const char *key,
                    const char **line, const char **lineEnd, const char **value, const char **valueEnd)
{
    const char *p = text;
    int inSection = 0;

    *line = NULL;
    while (*p != '\0')
    {
        const char *next = strchr(p, '\n');
        const char *end = next ? next : p + strlen(p);
        const char *s = p, *e = end;

        next = next ? next + 1 : end;
        trim(&s, &e);
        if (s < e && *s == '[')
        {
            const char *close = memchr(s, ']', (size_t)(e - s));
            if (close != NULL)
            {
                const char *ns = s + 1, *ne = close;
                trim(&ns, &ne);
                inSection = same(ns, ne, section);
                if (inSection)
                    *line = next;
            }
        }
        else if (inSection && s < e && *s != ';')
        {
            const char *equals = memchr(s, '=', (size_t)(e - s));
            if (equals != NULL)
            {
                const char *ks = s, *ke = equals;
                trim(&ks, &ke);
                if (same(ks, ke, key))
                {
                    *value = equals + 1;
                    *valueEnd = e;
                    trim(value, valueEnd);
                    *line = p;
                    *lineEnd = next;
                    return 1;
                }
            }
            *line = next;
        }
        p = next;
    }
    return 0;
}

int GetPrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpDefault,
                            char *lpReturnedString, int nSize, const char *lpFileName)
{
    char *text = read_file(lpFileName);
    const char *line, *lineEnd, *value = lpDefault ? lpDefault : "", *valueEnd;
    size_t length;

    valueEnd = value + strlen(value);
    if (text != NULL)
        find_key(text, lpAppName, lpKeyName, &line, &lineEnd, &value, &valueEnd);
    length = (size_t)(valueEnd - value);
    if (nSize <= 0)
        length = 0;
    else if (length > (size_t)nSize - 1)
        length = (size_t)nSize - 1;
    if (nSize > 0)
    {
        memcpy(lpReturnedString, value, length);
        lpReturnedString[length] = '\0';
    }
    free(text);
    return (int)length;
}

int WritePrivateProfileString(const char *lpAppName, const char *lpKeyName, const char *lpString,
                              const char *lpFileName)
{
    char *text = read_file(lpFileName);
    const char *line, *lineEnd, *value, *valueEnd;
    FILE *f;

    if (text == NULL)
    {
        text = malloc(1);
        text[0] = '\0';
    }
    f = fopen(lpFileName, "wb");
    if (f == NULL)
    {
        free(text);
        return 0;
    }
    if (find_key(text, lpAppName, lpKeyName, &line, &lineEnd, &value, &valueEnd))
    {
        fwrite(text, 1, (size_t)(line - text), f);
        fprintf(f, "%s=%s\r\n", lpKeyName, lpString);
        fputs(lineEnd, f);
    }
    else if (line != NULL)
    {
        fwrite(text, 1, (size_t)(line - text), f);
        if (line > text && line[-1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", lpKeyName, lpString);
        fputs(line, f);
    }
    else
    {
        fputs(text, f);
        if (text[0] != '\0' && text[strlen(text) - 1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", lpAppName, lpKeyName, lpString);
    }
    fclose(f);
    free(text);
    return 1;
}

int AttachConsole(int dwProcessId)
{
    (void)dwProcessId;
    return 1;
}
