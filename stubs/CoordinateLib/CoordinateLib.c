/*
 * Stand-in for the maker's native CoordinateLib, which can't be had here. It exports the three
 * functions that CoordinateLibNet calls through DllImport and hands the conversion from WGS84
 * latitude/longitude on to PROJ. Like the original it holds one global setting, loaded by
 * exp_coord_settings_load. Altitude and fix_valid change nothing in this stand-in.
 *
 * Built by CoordinateLibNet's project: gcc -shared -fPIC -o libCoordinateLib.so CoordinateLib.c -lproj
 */
#include <math.h>
#include <stdio.h>
#include <string.h>
#include <proj.h>

/* CoordSystem.GridSystem's numbers */
enum { LATLONG = 0, UTM = 1, SWISS = 2, USER_TM = 3, BNG = 4 };

/* Size of each line buffer that CoordinateLibNet allocates */
#define LINE_SIZE 30

static int grid_sys = -1;
static char datum_def[256];
static PJ *trans;
static int trans_zone; /* UTM zone of trans, negative in the south */

static PJ *create_transform(const char *projection)
{
    char target[512];
    PJ *p, *norm;

    snprintf(target, sizeof target, "%s %s +type=crs", projection, datum_def);
    p = proj_create_crs_to_crs(PJ_DEFAULT_CTX, "+proj=longlat +datum=WGS84 +type=crs", target, NULL);
    if (p == NULL)
        return NULL;
    /* longitude before latitude, in degrees */
    norm = proj_normalize_for_visualization(PJ_DEFAULT_CTX, p);
    proj_destroy(p);
    return norm;
}

static int set_utm_zone(int zone)
{
    char projection[64];

    if (trans != NULL && zone == trans_zone)
        return 1;
    proj_destroy(trans);
    snprintf(projection, sizeof projection, "+proj=utm +zone=%d%s", zone < 0 ? -zone : zone, zone < 0 ? " +south" : "");
    trans = create_transform(projection);
    trans_zone = zone;
    return trans != NULL;
}

/* mapdatum: "" for WGS84, otherwise "a,rf,dx,dy,dz,NAME" (shift to WGS84 in metres) */
static int parse_datum(const char *mapdatum)
{
    double a, rf, dx, dy, dz;
    int name = 0;

    if (mapdatum[0] == '\0')
    {
        strcpy(datum_def, "+datum=WGS84");
        return 1;
    }
    if (sscanf(mapdatum, "%lf,%lf,%lf,%lf,%lf,%n", &a, &rf, &dx, &dy, &dz, &name) != 5 || name == 0 || mapdatum[name] == '\0')
        return 0;
    snprintf(datum_def, sizeof datum_def, "+a=%.12g +rf=%.12g +towgs84=%.12g,%.12g,%.12g", a, rf, dx, dy, dz);
    return 1;
}

int exp_coord_settings_load(int sys, const char *mapdatum, const char *sysparam)
{
    char projection[256];
    double lat0, lon0, scale, x0, y0;

    proj_destroy(trans);
    trans = NULL;
    grid_sys = -1;

    if (!parse_datum(mapdatum))
        return 0;

    switch (sys)
    {
    case LATLONG:
        strcpy(projection, "+proj=longlat");
        break;
    case UTM:
        /* the zone follows each point; zone 31 checks the datum here */
        if (!set_utm_zone(31))
            return 0;
        grid_sys = sys;
        return 1;
    case SWISS:
        strcpy(projection, "+proj=somerc +lat_0=46.95240555555556 +lon_0=7.439583333333333 +k_0=1 +x_0=600000 +y_0=200000");
        break;
    case USER_TM:
        /* sysparam: "lat0,lon0,scale,false easting,false northing" */
        if (sscanf(sysparam, "%lf,%lf,%lf,%lf,%lf", &lat0, &lon0, &scale, &x0, &y0) != 5)
            return 0;
        snprintf(projection, sizeof projection, "+proj=tmerc +lat_0=%.12g +lon_0=%.12g +k=%.12g +x_0=%.12g +y_0=%.12g", lat0, lon0, scale, x0, y0);
        break;
    case BNG:
        strcpy(projection, "+proj=tmerc +lat_0=49 +lon_0=-2 +k=0.9996012717 +x_0=400000 +y_0=-100000");
        break;
    default:
        return 0;
    }

    trans = create_transform(projection);
    if (trans == NULL)
        return 0;
    grid_sys = sys;
    return 1;
}

/* Easting and northing in metres (longitude and latitude in LATLONG); zone holds at most 4 characters */
static int convert(double latitude, double longitude, char *zone, double *easting, double *northing)
{
    static const char bands[] = "CDEFGHJKLMNPQRSTUVWX";
    PJ_COORD c;

    zone[0] = '\0';
    *easting = 0;
    *northing = 0;

    if (grid_sys == UTM)
    {
        int z = (int)floor((longitude + 180) / 6) + 1;
        int band = (int)floor((latitude + 80) / 8);
        if (z < 1) z = 1;
        if (z > 60) z = 60;
        if (band < 0) band = 0;
        if (band > 19) band = 19;
        if (!set_utm_zone(latitude < 0 ? -z : z))
            return 0;
        snprintf(zone, 5, "%d%c", z, bands[band]);
    }
    if (trans == NULL)
        return 0;

    c = proj_trans(trans, PJ_FWD, proj_coord(longitude, latitude, 0, 0));
    *easting = c.xy.x;
    *northing = c.xy.y;
    return 1;
}

void exp_coord_convert_2line(double latitude, double longitude, int altitude, int fix_valid, char *line1, char *line2)
{
    char zone[5];
    double easting, northing;

    line1[0] = '\0';
    line2[0] = '\0';
    if (!convert(latitude, longitude, zone, &easting, &northing))
        return;

    switch (grid_sys)
    {
    case LATLONG:
        snprintf(line1, LINE_SIZE, "%c %.6f", northing < 0 ? 'S' : 'N', fabs(northing));
        snprintf(line2, LINE_SIZE, "%c %.6f", easting < 0 ? 'W' : 'E', fabs(easting));
        break;
    case UTM:
        snprintf(line1, LINE_SIZE, "%s %06.0f", zone, easting);
        snprintf(line2, LINE_SIZE, "%.0f", northing);
        break;
    default:
        snprintf(line1, LINE_SIZE, "%.0f", easting);
        snprintf(line2, LINE_SIZE, "%.0f", northing);
        break;
    }
}

void exp_coord_convert_numeric(double latitude, double longitude, int altitude, int fix_valid, char *zone, double *easting, double *northing)
{
    convert(latitude, longitude, zone, easting, northing);
}
