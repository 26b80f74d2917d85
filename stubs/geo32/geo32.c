/*
 * Stand-in for the native geodesy library geo32.dll / geo64.dll that the project P/Invokes
 * (012_PingDSPConverter/src/geo32dll.cs, 008_DRAROVIO/src/Privotix.cs). Built with gcc into
 * libgeo32.so (and copied as libgeo64.so) beside the program by geo32.targets; Mono finds it
 * for "geo32.dll" / "geo64.dll".
 *
 * What it does, as the callers use it:
 *  - a geodesy is an ellipsoid (a, 1/f; 1/f = 0 is a sphere), a projection and a work unit;
 *    projid 3 is transverse Mercator (UTM is TM with scale 0.9996, false easting 500000);
 *  - angles passed in and out are radians, plane X/Y are in work units (metres * 1/unit);
 *    feast/fnorth are in work units;
 *  - WGS84Conv turns WGS84 lat/lon/height into the geodesy's own datum and InvWGS84Conv turns
 *    them back (the callers use them so), through earth-centred coordinates, the ellipsoids and
 *    a geocentric shift DX/DY/DZ in metres (own datum -> WGS84), which only an .ini can give;
 *  - the last error is kept per thread and set by every call.
 *
 * .ini section read by CreateFileGeodesy (section "Geodesy" when none is named). Keys are the
 * tag_GEOPARAMS fields; angles in degrees; a missing key keeps the value shown:
 *   [Geodesy]
 *   A=6378137            F_1=298.257223563    ProjId=3         Unit=1   (metres per work unit)
 *   VUnit=<Unit>         Scale=1              RefLon=0         RefLat=0
 *   NorthPar=0           SouthPar=0           AzSkew=0         FEast=0  FNorth=0
 *   DX=0  DY=0  DZ=0     (metres)
 * (Other keys such as ZoneName are read by the program itself, not here.)
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define EXPORT __attribute__((visibility("default")))

enum geoerr { GEOERR_OK, GEOERR_UNKN, GEOERR_HGEO, GEOERR_FLAT, GEOERR_UNIT, GEOERR_PROJ,
              GEOERR_SNGL, GEOERR_PARM, GEOERR_UNDL, GEOERR_GEOM, GEOERR_DOMAIN, GEOERR_NCONV,
              GEOERR_NONAME, GEOERR_DEMO, GEOERR_VDAT, GEOERR_VLIM };

enum geonam { GEONAM_HUNIT_SINGULAR = 1, GEONAM_HUNIT_PLURAL, GEONAM_HUNIT_ABBREV,
              GEONAM_VUNIT_SINGULAR, GEONAM_VUNIT_PLURAL, GEONAM_VUNIT_ABBREV,
              GEONAM_XAXIS, GEONAM_XAXIS_ABBREV, GEONAM_YAXIS, GEONAM_YAXIS_ABBREV };

#define TRANS_MERCATOR 3
#define WGS84_A 6378137.0
#define WGS84_F_1 298.257223563

#pragma pack(push, 1)
typedef struct tag_GEOPARAMS {
    double a, f_1;
    int projid;
    double unit, scale, reflon, reflat, northpar, southpar, azskew, feast, fnorth;
} GEOPARAMS;
#pragma pack(pop)

typedef struct geodesy {
    GEOPARAMS p;
    double vunit, dx, dy, dz;
    double e2, e, n, A, alp[7], bet[7], y0;  /* transverse Mercator (Krueger series) */
} GEODESY;

static __thread int last_error = GEOERR_OK;

static int fail(int err) { last_error = err; return 0; }
static int ok(void) { last_error = GEOERR_OK; return 1; }

/* Ellipsoid constants and the 6th order Krueger series coefficients in n. */
static void tm_setup(GEODESY *g)
{
    double f = g->p.f_1 == 0 ? 0 : 1.0 / g->p.f_1;
    double n = f / (2 - f), n2 = n * n, n3 = n2 * n, n4 = n3 * n, n5 = n4 * n, n6 = n5 * n;
    g->e2 = f * (2 - f);
    g->e = sqrt(g->e2);
    g->n = n;
    g->A = g->p.a / (1 + n) * (1 + n2 / 4 + n4 / 64 + n6 / 256);
    g->alp[1] = n / 2 - 2 * n2 / 3 + 5 * n3 / 16 + 41 * n4 / 180 - 127 * n5 / 288 + 7891 * n6 / 37800;
    g->alp[2] = 13 * n2 / 48 - 3 * n3 / 5 + 557 * n4 / 1440 + 281 * n5 / 630 - 1983433 * n6 / 1935360;
    g->alp[3] = 61 * n3 / 240 - 103 * n4 / 140 + 15061 * n5 / 26880 + 167603 * n6 / 181440;
    g->alp[4] = 49561 * n4 / 161280 - 179 * n5 / 168 + 6601661 * n6 / 7257600;
    g->alp[5] = 34729 * n5 / 80640 - 3418889 * n6 / 1995840;
    g->alp[6] = 212378941 * n6 / 319334400;
    g->bet[1] = n / 2 - 2 * n2 / 3 + 37 * n3 / 96 - n4 / 360 - 81 * n5 / 512 + 96199 * n6 / 604800;
    g->bet[2] = n2 / 48 + n3 / 15 - 437 * n4 / 1440 + 46 * n5 / 105 - 1118711 * n6 / 3870720;
    g->bet[3] = 17 * n3 / 480 - 37 * n4 / 840 - 209 * n5 / 4480 + 5569 * n6 / 90720;
    g->bet[4] = 4397 * n4 / 161280 - 11 * n5 / 504 - 830251 * n6 / 7257600;
    g->bet[5] = 4583 * n5 / 161280 - 108847 * n6 / 3991680;
    g->bet[6] = 20648693 * n6 / 638668800;
}

/* Plane metres (easting from the central meridian, northing from the equator) on the ellipsoid. */
static void tm_forward(const GEODESY *g, double lat, double dlon, double *x, double *y)
{
    double s = sin(lat);
    double t = sinh(atanh(s) - g->e * atanh(g->e * s));
    double xi = atan2(t, cos(dlon)), eta = atanh(sin(dlon) / sqrt(1 + t * t));
    double X = eta, Y = xi;
    for (int j = 1; j <= 6; j++) {
        Y += g->alp[j] * sin(2 * j * xi) * cosh(2 * j * eta);
        X += g->alp[j] * cos(2 * j * xi) * sinh(2 * j * eta);
    }
    *x = g->p.scale * g->A * X;
    *y = g->p.scale * g->A * Y;
}

static int tm_inverse(const GEODESY *g, double x, double y, double *lat, double *dlon)
{
    double xi = y / (g->p.scale * g->A), eta = x / (g->p.scale * g->A);
    double xi1 = xi, eta1 = eta;
    for (int j = 1; j <= 6; j++) {
        xi1 -= g->bet[j] * sin(2 * j * xi) * cosh(2 * j * eta);
        eta1 -= g->bet[j] * cos(2 * j * xi) * sinh(2 * j * eta);
    }
    double tau1 = sin(xi1) / sqrt(sinh(eta1) * sinh(eta1) + cos(xi1) * cos(xi1));
    double tau = tau1;
    int it;
    /* Newton iteration for tan(lat) from the conformal tan(lat'). */
    for (it = 0; it < 30; it++) {
        double sig = sinh(g->e * atanh(g->e * tau / sqrt(1 + tau * tau)));
        double taui = tau * sqrt(1 + sig * sig) - sig * sqrt(1 + tau * tau);
        double d = (tau1 - taui) * (1 + (1 - g->e2) * tau * tau)
                   / ((1 - g->e2) * sqrt(1 + taui * taui) * sqrt(1 + tau * tau));
        tau += d;
        if (fabs(d) < 1e-14 * (1 + fabs(tau)))
            break;
    }
    if (it == 30)
        return fail(GEOERR_NCONV);
    *lat = atan(tau);
    *dlon = atan2(sinh(eta1), cos(xi1));
    return 1;
}

static int init(GEODESY *g)
{
    if (!(g->p.a > 0))
        return fail(GEOERR_PARM);
    if (g->p.f_1 != 0 && !(g->p.f_1 > 1))
        return fail(GEOERR_FLAT);
    if (!(g->p.unit > 0) || !(g->vunit > 0))
        return fail(GEOERR_UNIT);
    if (g->p.projid != TRANS_MERCATOR)
        return fail(GEOERR_PROJ);
    if (!(g->p.scale > 0))
        return fail(GEOERR_PARM);
    tm_setup(g);
    double x;
    tm_forward(g, g->p.reflat, 0, &x, &g->y0);
    return ok();
}

EXPORT int GetGeodesyVersion(void) { return 100; }

EXPORT int GetGeodesyError(void) { return last_error; }

EXPORT GEODESY *CreateGeodesy(const GEOPARAMS *params)
{
    if (!params)
        return fail(GEOERR_PARM), NULL;
    GEODESY *g = calloc(1, sizeof *g);
    g->p = *params;
    g->vunit = g->p.unit;
    if (!init(g)) {
        free(g);
        return NULL;
    }
    return g;
}

/* Reads key=value lines of one section, as GetPrivateProfileString would. The name is the
   program's Windows path: backslashes are folder separators. */
EXPORT GEODESY *CreateFileGeodesy(const char *filename, const char *section)
{
    char path[4096];
    FILE *f = NULL;
    if (filename) {
        strncpy(path, filename, sizeof path - 1);
        path[sizeof path - 1] = 0;
        for (char *c = path; *c; c++)
            if (*c == '\\')
                *c = '/';
        f = fopen(path, "r");
    }
    if (!f)
        return fail(GEOERR_PARM), NULL;
    if (!section)
        section = "Geodesy";
    GEODESY *g = calloc(1, sizeof *g);
    GEOPARAMS *p = &g->p;
    int vunit_given = 0, insec = 0, found = 0;
    p->a = WGS84_A; p->f_1 = WGS84_F_1; p->projid = TRANS_MERCATOR; p->unit = 1; p->scale = 1;
    char line[512];
    while (fgets(line, sizeof line, f)) {
        char *s = line, *eq, *end;
        while (isspace((unsigned char)*s)) s++;
        for (end = s + strlen(s); end > s && isspace((unsigned char)end[-1]); ) *--end = 0;
        if (*s == '[') {
            char *close = strchr(s, ']');
            insec = close && (size_t)(close - s - 1) == strlen(section) && !strncasecmp(s + 1, section, close - s - 1);
            found |= insec;
            continue;
        }
        if (!insec || *s == ';' || !(eq = strchr(s, '=')))
            continue;
        for (end = eq; end > s && isspace((unsigned char)end[-1]); ) end--;
        *end = 0;
        double v = strtod(eq + 1, NULL);
        double rad = v * M_PI / 180.0;
        if (!strcasecmp(s, "A")) p->a = v;
        else if (!strcasecmp(s, "F_1")) p->f_1 = v;
        else if (!strcasecmp(s, "ProjId")) p->projid = (int)v;
        else if (!strcasecmp(s, "Unit")) p->unit = v;
        else if (!strcasecmp(s, "VUnit")) { g->vunit = v; vunit_given = 1; }
        else if (!strcasecmp(s, "Scale")) p->scale = v;
        else if (!strcasecmp(s, "RefLon")) p->reflon = rad;
        else if (!strcasecmp(s, "RefLat")) p->reflat = rad;
        else if (!strcasecmp(s, "NorthPar")) p->northpar = rad;
        else if (!strcasecmp(s, "SouthPar")) p->southpar = rad;
        else if (!strcasecmp(s, "AzSkew")) p->azskew = rad;
        else if (!strcasecmp(s, "FEast")) p->feast = v;
        else if (!strcasecmp(s, "FNorth")) p->fnorth = v;
        else if (!strcasecmp(s, "DX")) g->dx = v;
        else if (!strcasecmp(s, "DY")) g->dy = v;
        else if (!strcasecmp(s, "DZ")) g->dz = v;
    }
    fclose(f);
    if (!vunit_given)
        g->vunit = p->unit;
    if (!found) {
        free(g);
        return fail(GEOERR_PARM), NULL;
    }
    if (!init(g)) {
        free(g);
        return NULL;
    }
    return g;
}

EXPORT int DestroyGeodesy(GEODESY *g)
{
    if (!g)
        return fail(GEOERR_HGEO);
    free(g);
    return ok();
}

EXPORT int GeoXY(GEODESY *g, double *X, double *Y, double lat, double lon)
{
    if (!g)
        return fail(GEOERR_HGEO);
    double dlon = remainder(lon - g->p.reflon, 2 * M_PI);
    if (fabs(lat) > M_PI / 2 || fabs(dlon) >= M_PI / 2)
        return fail(GEOERR_DOMAIN);
    double x, y;
    tm_forward(g, lat, dlon, &x, &y);
    *X = x / g->p.unit + g->p.feast;
    *Y = (y - g->y0) / g->p.unit + g->p.fnorth;
    return ok();
}

EXPORT int XYGeo(GEODESY *g, double X, double Y, double *lat, double *lon)
{
    if (!g)
        return fail(GEOERR_HGEO);
    double dlon;
    if (!tm_inverse(g, (X - g->p.feast) * g->p.unit, (Y - g->p.fnorth) * g->p.unit + g->y0, lat, &dlon))
        return 0;
    *lon = remainder(g->p.reflon + dlon, 2 * M_PI);
    return ok();
}

/* Geodetic <-> earth-centred on ellipsoid (a, e2). */
static void to_ecef(double a, double e2, double lat, double lon, double h, double *xyz)
{
    double N = a / sqrt(1 - e2 * sin(lat) * sin(lat));
    xyz[0] = (N + h) * cos(lat) * cos(lon);
    xyz[1] = (N + h) * cos(lat) * sin(lon);
    xyz[2] = (N * (1 - e2) + h) * sin(lat);
}

static void from_ecef(double a, double e2, const double *xyz, double *lat, double *lon, double *h)
{
    double p = hypot(xyz[0], xyz[1]);
    double phi = atan2(xyz[2], p * (1 - e2));
    for (int i = 0; i < 10; i++) {
        double N = a / sqrt(1 - e2 * sin(phi) * sin(phi));
        double hh = p * cos(phi) + xyz[2] * sin(phi) - a * a / N;
        phi = atan2(xyz[2], p * (1 - e2 * N / (N + hh)));
    }
    *lat = phi;
    *lon = atan2(xyz[1], xyz[0]);
    *h = p * cos(phi) + xyz[2] * sin(phi) - a * sqrt(1 - e2 * sin(phi) * sin(phi));
}

/* to_local != 0: WGS84 -> own datum; else own datum -> WGS84. */
static int datum_shift(GEODESY *g, double *lat, double *lon, double *h, int to_local)
{
    if (!g)
        return fail(GEOERR_HGEO);
    double wf = 1 / WGS84_F_1, we2 = wf * (2 - wf), xyz[3];
    if (g->p.a == WGS84_A && g->p.f_1 == WGS84_F_1 && g->dx == 0 && g->dy == 0 && g->dz == 0)
        return ok();
    double sign = to_local ? -1 : 1;
    to_ecef(to_local ? WGS84_A : g->p.a, to_local ? we2 : g->e2, *lat, *lon, *h, xyz);
    xyz[0] += sign * g->dx;
    xyz[1] += sign * g->dy;
    xyz[2] += sign * g->dz;
    from_ecef(to_local ? g->p.a : WGS84_A, to_local ? g->e2 : we2, xyz, lat, lon, h);
    return ok();
}

EXPORT int WGS84Conv(GEODESY *g, double *lat, double *lon, double *height)
{
    return datum_shift(g, lat, lon, height, 1);
}

EXPORT int InvWGS84Conv(GEODESY *g, double *lat, double *lon, double *height)
{
    return datum_shift(g, lat, lon, height, 0);
}

/* to_meters != 0: work units -> metres; else metres -> work units. */
static int convert(GEODESY *g, double *value, int to_meters, int vertical)
{
    if (!g)
        return fail(GEOERR_HGEO);
    double u = vertical ? g->vunit : g->p.unit;
    *value = to_meters ? *value * u : *value / u;
    return ok();
}

EXPORT int HConvert(GEODESY *g, double *value, int to_meters) { return convert(g, value, to_meters, 0); }

EXPORT int VConvert(GEODESY *g, double *value, int to_meters) { return convert(g, value, to_meters, 1); }

/* English names of the work units and plane axes ("enu" is the language the callers ask for). */
EXPORT int GetLocalName(GEODESY *g, int id, const char *lang, char *name, unsigned int sz)
{
    static const struct { double unit; const char *names[3]; } units[] = {
        { 1.0, { "meter", "meters", "m" } },
        { 0.3048, { "foot", "feet", "ft" } },
        { 1200.0 / 3937.0, { "US survey foot", "US survey feet", "ftUS" } },
    };
    static const char *axes[] = { "Easting", "E", "Northing", "N" };
    if (!g)
        return fail(GEOERR_HGEO);
    if (!name || sz == 0)
        return fail(GEOERR_PARM);
    const char *text = NULL;
    if (id >= GEONAM_HUNIT_SINGULAR && id <= GEONAM_VUNIT_ABBREV) {
        double u = id <= GEONAM_HUNIT_ABBREV ? g->p.unit : g->vunit;
        for (size_t i = 0; i < sizeof units / sizeof units[0]; i++)
            if (fabs(units[i].unit - u) < 1e-9)
                text = units[i].names[(id - 1) % 3];
    } else if (id >= GEONAM_XAXIS && id <= GEONAM_YAXIS_ABBREV)
        text = axes[id - GEONAM_XAXIS];
    if (!text)
        return fail(GEOERR_NONAME);
    snprintf(name, sz, "%s", text);
    return ok();
}
