/*
 * Stand-in for the ALL file reader coAll.dll / coAll64.dll that 008_DRAROVIO/src/DRAROVIO.cs
 * (class coAlldll) P/Invokes to read edited tracks (.edt).
 *
 * The format, as the program writes it (Line.write2edt, Seabed.write2edt): a text file whose first
 * line is "FTP ALL <version>", then header lines up to one starting "EOH", then one record a line,
 * comma separated: event, X (easting), Y (northing), time "h:m:s.ms" (ms a whole number of
 * milliseconds), depth, ... and a checksum last.
 *
 * Records are returned in the layout of the program's structs (packed): version 1 fills
 * coAllRecord.evtNum, pt and surTime; version 2 fills coAll.Event, X, Y and Timetag; time is in
 * seconds from midnight. The headers are not read into the structs (the program does not use
 * them). File names may carry backslashes; they are read as '/'.
 * Built with gcc into libcoAll.so (copied as libcoAll64.so) beside the program by coAll.targets.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

#pragma pack(push, 1)
typedef struct { int32_t evtNum; double x, y; double rawDep1, rawDep2, rawPos1, rawPos2, rawPos3, rawPos4; double drftCor, tideCor, surTime; } ALLRECORD1;
typedef struct { int32_t Event; double X, Y, Timetag; } ALLRECORD2;
#pragma pack(pop)

typedef struct { FILE *f; int version; } ALLFILE;

static void unix_path(char *p)
{
    for (; *p; p++)
        if (*p == '\\')
            *p = '/';
}

static int read_version(FILE *f)
{
    char line[256];
    int v = 0;
    if (!fgets(line, sizeof(line), f) || sscanf(line, "FTP ALL %d", &v) != 1)
        return 0;
    return v;
}

EXPORT int AllVersionCheck(const char *filename)
{
    char path[4096];
    strncpy(path, filename, sizeof(path) - 1);
    path[sizeof(path) - 1] = 0;
    unix_path(path);
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    int v = read_version(f);
    fclose(f);
    return v;
}

/* The name comes as UTF-16. */
EXPORT ALLFILE *AllReadOpenW(const uint16_t *filename, int *rec_count)
{
    char path[4096];
    size_t n = 0;
    for (; *filename && n < sizeof(path) - 4; filename++)
    {
        uint32_t c = *filename;
        if (c >= 0xD800 && c < 0xDC00 && filename[1] >= 0xDC00 && filename[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++filename - 0xDC00);
        if (c < 0x80) path[n++] = (char)c;
        else if (c < 0x800) { path[n++] = 0xC0 | (c >> 6); path[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { path[n++] = 0xE0 | (c >> 12); path[n++] = 0x80 | ((c >> 6) & 0x3F); path[n++] = 0x80 | (c & 0x3F); }
        else { path[n++] = 0xF0 | (c >> 18); path[n++] = 0x80 | ((c >> 12) & 0x3F); path[n++] = 0x80 | ((c >> 6) & 0x3F); path[n++] = 0x80 | (c & 0x3F); }
    }
    path[n] = 0;
    unix_path(path);
    *rec_count = 0;
    FILE *f = fopen(path, "r");
    if (!f)
        return NULL;
    int version = read_version(f);
    char line[4096];
    long data = -1;
    while (fgets(line, sizeof(line), f))
    {
        if (data < 0)
        {
            if (!strncmp(line, "EOH", 3))
                data = ftell(f);
        }
        else if (line[0] != '\n' && line[0] != '\r' && line[0] != 0)
            (*rec_count)++;
    }
    if (data < 0)
    {
        fclose(f);
        return NULL;
    }
    fseek(f, data, SEEK_SET);
    ALLFILE *h = calloc(1, sizeof(ALLFILE));
    h->f = f;
    h->version = version;
    return h;
}

EXPORT void AllReadClose(ALLFILE *h)
{
    if (!h)
        return;
    fclose(h->f);
    free(h);
}

EXPORT int AllReadHeader1(ALLFILE *h, void *rec) { (void)rec; return h != NULL; }
EXPORT int AllReadHeader2(ALLFILE *h, void *rec) { (void)rec; return h != NULL; }

/* Reads the next record: event, x, y and the time of day in seconds. */
static int next_record(ALLFILE *h, int32_t *event, double *x, double *y, double *t)
{
    char line[4096];
    if (!h)
        return 0;
    do
    {
        if (!fgets(line, sizeof(line), h->f))
            return 0;
    } while (line[0] == '\n' || line[0] == '\r');
    char *field[4];
    char *p = line;
    for (int i = 0; i < 4; i++)
    {
        field[i] = p;
        p = strchr(p, ',');
        if (!p)
            return 0;
        *p++ = 0;
    }
    int hh = 0, mm = 0, ss = 0, ms = 0;
    sscanf(field[3], "%d:%d:%d.%d", &hh, &mm, &ss, &ms);
    *event = atoi(field[0]);
    *x = atof(field[1]);
    *y = atof(field[2]);
    *t = hh * 3600.0 + mm * 60.0 + ss + ms / 1000.0;
    return 1;
}

EXPORT int AllReadRecord1(ALLFILE *h, ALLRECORD1 *rec)
{
    return next_record(h, &rec->evtNum, &rec->x, &rec->y, &rec->surTime);
}

EXPORT int AllReadRecord2(ALLFILE *h, ALLRECORD2 *rec)
{
    return next_record(h, &rec->Event, &rec->X, &rec->Y, &rec->Timetag);
}
