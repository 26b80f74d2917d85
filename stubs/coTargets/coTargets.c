/*
 * Stand-in for the target database coTargets64.dll / cotargets32.dll that
 * 008_DRAROVIO/src/coTargets.cs P/Invokes (used by Target.cs).
 *
 * A database holds groups (id, name) and targets (id, group, position X/Y and the text of each
 * TargetField). Numbers are kept as text and read back with FieldGetDouble. It lives in the file
 * "targets.tgt" in the project folder, the setting CORTL_PROJECT_DIR (environment) as for the host
 * runtime, or the current folder; it is read by TGTDB_Create and written after every change.
 * File lines: "G gid name", "T id gid", "X id x y", "F id field text" (text with \n and \\
 * escaped).
 * Built with gcc into libcotargets64.so (copied as libcotargets32.so) beside
 * the program by coTargets.targets.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

enum { TGTFLD_NAME = 2, TGTFLD_ACQUIRED = 3, TGTFLD_LATITUDE = 5, TGTFLD_LONGITUDE = 6, TGTFLD_SRC_PROGRAM = 7,
       TGTFLD_DEPTH = 9, TGTFLD_EVENT = 10, TGTFLD_NOTES = 11, TGTFLD_SYMBOL = 12, TGTFLD_DISTANCE = 13,
       TGTFLD_BEARING = 14, TGTFLD_CODE = 15, TGTFLD_QUALITY = 16, TGTFLD_ANGLE = 17, TGTFLD_LASTFIELD = 40 };

typedef struct { int64_t id, gid; double x, y; char *field[TGTFLD_LASTFIELD]; } TARGET;
typedef struct { int64_t gid; char *name; } GROUP;
typedef struct
{
    char path[4096];
    char *source;
    TARGET *t; int nt;
    GROUP *g; int ng;
    int64_t next_id;
} DB;
typedef struct { int64_t gid; int pos; int64_t id; } QUERY;

#pragma pack(push, 1)
typedef struct
{
    char Name[256];
    double X, Y, Latitude, Longitude, Depth;
    char Time[10];
    char Date[12];
    double Distance, Bearing;
    int32_t Code, Event;
    double Quality;
    char Notes[256];
    char Extra[256];
    double Angle;
} SLegacyTarget;
#pragma pack(pop)

static TARGET *find(DB *db, int64_t id)
{
    for (int i = 0; i < db->nt; i++)
        if (db->t[i].id == id)
            return &db->t[i];
    return NULL;
}

static void set_text(TARGET *t, int field, const char *s)
{
    free(t->field[field]);
    t->field[field] = strdup(s ? s : "");
}

static void write_escaped(FILE *f, const char *s)
{
    for (; *s; s++)
        if (*s == '\n') fputs("\\n", f);
        else if (*s == '\\') fputs("\\\\", f);
        else fputc(*s, f);
}

static void save(DB *db)
{
    FILE *f = fopen(db->path, "w");
    if (!f)
        return;
    for (int i = 0; i < db->ng; i++)
        fprintf(f, "G %lld %s\n", (long long)db->g[i].gid, db->g[i].name);
    for (int i = 0; i < db->nt; i++)
    {
        TARGET *t = &db->t[i];
        fprintf(f, "T %lld %lld\nX %lld %.17g %.17g\n", (long long)t->id, (long long)t->gid, (long long)t->id, t->x, t->y);
        for (int k = 0; k < TGTFLD_LASTFIELD; k++)
            if (t->field[k])
            {
                fprintf(f, "F %lld %d ", (long long)t->id, k);
                write_escaped(f, t->field[k]);
                fputc('\n', f);
            }
    }
    fclose(f);
}

static TARGET *add(DB *db, int64_t id)
{
    db->t = realloc(db->t, (db->nt + 1) * sizeof(TARGET));
    TARGET *t = &db->t[db->nt++];
    memset(t, 0, sizeof(*t));
    t->id = id;
    if (id >= db->next_id)
        db->next_id = id + 1;
    return t;
}

static void load(DB *db)
{
    FILE *f = fopen(db->path, "r");
    if (!f)
        return;
    char line[8192];
    while (fgets(line, sizeof(line), f))
    {
        line[strcspn(line, "\n")] = 0;
        long long id, gid;
        int field, n = 0;
        double x, y;
        if (sscanf(line, "G %lld %n", &gid, &n) == 1 && n)
        {
            db->g = realloc(db->g, (db->ng + 1) * sizeof(GROUP));
            db->g[db->ng].gid = gid;
            db->g[db->ng++].name = strdup(line + n);
        }
        else if (sscanf(line, "T %lld %lld", &id, &gid) == 2)
            add(db, id)->gid = gid;
        else if (sscanf(line, "X %lld %lf %lf", &id, &x, &y) == 3 && find(db, id))
        {
            find(db, id)->x = x;
            find(db, id)->y = y;
        }
        else if (sscanf(line, "F %lld %d %n", &id, &field, &n) == 2 && n && find(db, id) && field >= 0 && field < TGTFLD_LASTFIELD)
        {
            char *s = line + n, *d = s;
            for (; *s; s++)
                if (*s == '\\' && s[1]) { s++; *d++ = (*s == 'n') ? '\n' : *s; }
                else *d++ = *s;
            *d = 0;
            set_text(find(db, id), field, line + n);
        }
    }
    fclose(f);
}

EXPORT DB *TGTDB_Create(void)
{
    DB *db = calloc(1, sizeof(DB));
    const char *dir = getenv("CORTL_PROJECT_DIR");
    snprintf(db->path, sizeof(db->path), "%s/targets.tgt", (dir && *dir) ? dir : ".");
    db->next_id = 1;
    load(db);
    return db;
}

EXPORT int TGTDB_Destroy(DB *db)
{
    if (!db)
        return 0;
    for (int i = 0; i < db->nt; i++)
        for (int k = 0; k < TGTFLD_LASTFIELD; k++)
            free(db->t[i].field[k]);
    for (int i = 0; i < db->ng; i++)
        free(db->g[i].name);
    free(db->t);
    free(db->g);
    free(db->source);
    free(db);
    return 1;
}

/* The program that adds the targets. */
EXPORT void TGTDB_SetSource(DB *db, const char *name)
{
    free(db->source);
    db->source = strdup(name ? name : "");
}

/* The group of that name, created when there is none. */
EXPORT int TGTDB_AddGroup(DB *db, const char *name, int64_t *gid)
{
    for (int i = 0; i < db->ng; i++)
        if (!strcmp(db->g[i].name, name))
        {
            *gid = db->g[i].gid;
            return 1;
        }
    int64_t next = 1;
    for (int i = 0; i < db->ng; i++)
        if (db->g[i].gid >= next)
            next = db->g[i].gid + 1;
    db->g = realloc(db->g, (db->ng + 1) * sizeof(GROUP));
    db->g[db->ng].gid = next;
    db->g[db->ng++].name = strdup(name);
    *gid = next;
    save(db);
    return 1;
}

EXPORT QUERY *TGTDB_QueryOpenByGroup(DB *db, int64_t gid)
{
    (void)db;
    QUERY *q = calloc(1, sizeof(QUERY));
    q->gid = gid;
    q->id = -1;
    return q;
}

EXPORT int TGTDB_QueryNext(DB *db, QUERY *q, int64_t *id)
{
    for (; q->pos < db->nt; q->pos++)
        if (db->t[q->pos].gid == q->gid)
        {
            q->id = *id = db->t[q->pos++].id;
            return 1;
        }
    return 0;
}

EXPORT int TGTDB_QueryClose(DB *db, QUERY *q)
{
    (void)db;
    free(q);
    return 1;
}

static double num(TARGET *t, int field) { return t->field[field] ? atof(t->field[field]) : 0.0; }

static void copy(char *dst, size_t size, const char *src, size_t len)
{
    if (!src)
        src = "";
    if (len > strlen(src))
        len = strlen(src);
    if (len > size - 1)
        len = size - 1;
    memcpy(dst, src, len);
    dst[len] = 0;
}

/* The current query target in the legacy layout; the acquired field "date time" gives Date and
   Time. */
EXPORT int TGTDB_QueryGetLegacy(DB *db, QUERY *q, SLegacyTarget *lt, int64_t *id)
{
    TARGET *t = find(db, q->id);
    if (!t)
        return 0;
    memset(lt, 0, sizeof(*lt));
    copy(lt->Name, sizeof(lt->Name), t->field[TGTFLD_NAME], (size_t)-1);
    lt->X = t->x;
    lt->Y = t->y;
    lt->Latitude = num(t, TGTFLD_LATITUDE);
    lt->Longitude = num(t, TGTFLD_LONGITUDE);
    lt->Depth = num(t, TGTFLD_DEPTH);
    const char *acq = t->field[TGTFLD_ACQUIRED] ? t->field[TGTFLD_ACQUIRED] : "";
    const char *sp = strchr(acq, ' ');
    copy(lt->Date, sizeof(lt->Date), acq, sp ? (size_t)(sp - acq) : strlen(acq));
    copy(lt->Time, sizeof(lt->Time), sp ? sp + 1 : "", (size_t)-1);
    lt->Distance = num(t, TGTFLD_DISTANCE);
    lt->Bearing = num(t, TGTFLD_BEARING);
    lt->Code = (int32_t)num(t, TGTFLD_CODE);
    lt->Event = (int32_t)num(t, TGTFLD_EVENT);
    lt->Quality = num(t, TGTFLD_QUALITY);
    copy(lt->Notes, sizeof(lt->Notes), t->field[TGTFLD_NOTES], (size_t)-1);
    copy(lt->Extra, sizeof(lt->Extra), t->field[TGTFLD_SYMBOL], (size_t)-1);
    lt->Angle = num(t, TGTFLD_ANGLE);
    *id = t->id;
    return 1;
}

EXPORT int TGTDB_AddTarget(DB *db, double lat, double lon, const char *name, int64_t *id)
{
    char s[64];
    TARGET *t = add(db, db->next_id);
    t->gid = 0;
    set_text(t, TGTFLD_NAME, name);
    snprintf(s, sizeof(s), "%.17g", lat);
    set_text(t, TGTFLD_LATITUDE, s);
    snprintf(s, sizeof(s), "%.17g", lon);
    set_text(t, TGTFLD_LONGITUDE, s);
    if (db->source)
        set_text(t, TGTFLD_SRC_PROGRAM, db->source);
    *id = t->id;
    save(db);
    return 1;
}

EXPORT int TGTDB_AddToGroup(DB *db, int64_t gid, int64_t tgtid)
{
    TARGET *t = find(db, tgtid);
    if (!t)
        return 0;
    t->gid = gid;
    save(db);
    return 1;
}

static int delete_one(DB *db, int64_t id)
{
    TARGET *t = find(db, id);
    if (!t)
        return 0;
    for (int k = 0; k < TGTFLD_LASTFIELD; k++)
        free(t->field[k]);
    *t = db->t[--db->nt];
    return 1;
}

EXPORT int TGTDB_DeleteTarget(DB *db, int64_t id)
{
    int r = delete_one(db, id);
    save(db);
    return r;
}

EXPORT int TGTDB_DeleteTargetList(DB *db, int64_t n, const int64_t *ids)
{
    int r = 1;
    for (int64_t i = 0; i < n; i++)
        r &= delete_one(db, ids[i]);
    save(db);
    return r;
}

EXPORT int TGTDB_FieldSetXY(DB *db, int64_t id, double x, double y)
{
    TARGET *t = find(db, id);
    if (!t)
        return 0;
    t->x = x;
    t->y = y;
    save(db);
    return 1;
}

EXPORT int TGTDB_FieldSetText(DB *db, int64_t id, int field, const char *str)
{
    TARGET *t = find(db, id);
    if (!t || field < 0 || field >= TGTFLD_LASTFIELD)
        return 0;
    set_text(t, field, str);
    save(db);
    return 1;
}

EXPORT int TGTDB_FieldSetDouble(DB *db, int64_t id, int field, double d)
{
    char s[64];
    snprintf(s, sizeof(s), "%.17g", d);
    return TGTDB_FieldSetText(db, id, field, s);
}

EXPORT int TGTDB_FieldSetInt(DB *db, int64_t id, int field, int i)
{
    char s[32];
    snprintf(s, sizeof(s), "%d", i);
    return TGTDB_FieldSetText(db, id, field, s);
}

EXPORT int TGTDB_FieldGetDouble(DB *db, int64_t id, int field, double *d)
{
    TARGET *t = find(db, id);
    if (!t || field < 0 || field >= TGTFLD_LASTFIELD || !t->field[field])
        return 0;
    *d = atof(t->field[field]);
    return 1;
}

EXPORT int TGTDB_FieldGetText(DB *db, int64_t id, int field, char *text, int sz)
{
    TARGET *t = find(db, id);
    if (!t || field < 0 || field >= TGTFLD_LASTFIELD || sz <= 0)
        return 0;
    copy(text, (size_t)sz, t->field[field], (size_t)-1);
    return 1;
}
