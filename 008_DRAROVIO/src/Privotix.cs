/*
 * Wraps several native libraries and uses them for survey work. geo32dll routes each geodesy call
 * to geo32.dll or geo64.dll by process bitness, and Geodesy uses it to convert between projected
 * X/Y and latitude/longitude and to turn SEG-Y trace headers or track arrays into positions in
 * meters. npsdll, teaencrypt and Hardlock work together on licensing: the TEA key must be fetched
 * before any request buffer is encoded, Hardlock logs in at construction, Check reads the licence,
 * and the finalizer logs out. HyHelp opens the compiled help file. coRTL loads a runtime library,
 * gets four COM interfaces from it by GUID, and then loads, draws and releases project charts
 * through them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace DRAROVIO
{
    /// <summary>
    /// Static P/Invoke facade: each public method checks Environment.Is64BitProcess on every call
    /// and forwards to the geo32.dll or geo64.dll import of the same entry point, so the process
    /// bitness alone decides which native library is loaded.
    /// </summary>
    public class geo32dll
    {
        /// <summary>
        /// Values are numbered from 0 in declaration order, so GEOERR_OK is 0. Callers read the
        /// last error with GetGeodesyError after a native call instead of relying on that call's
        /// return value.
        /// </summary>
        public enum geoerr
        {
            GEOERR_OK,
            GEOERR_UNKN,
            GEOERR_HGEO,
            GEOERR_FLAT,
            GEOERR_UNIT,		// unit error returned by GeoInit()
            GEOERR_PROJ,		// projection returned by GeoInit()
            GEOERR_SNGL,
            GEOERR_PARM,		// error returned by GeoInit() - parameter problem
            GEOERR_UNDL,		// error returned by ProjDef() - user datum defn problem
            GEOERR_GEOM,		// error returned by cgeo constructor - geometry problem
            GEOERR_DOMAIN,		// error returned by GeoInit() - problem in r_aa() region check
            GEOERR_NCONV,		// error returned by cgeo::m_cdetc() - no conversion
            GEOERR_NONAME,		// error returned by GetXXXInfoW()
            GEOERR_DEMO,		// error returned by GetXXXInfoW()
            GEOERR_VDAT,		// invalid vertical datum
            GEOERR_VLIM			// result below minimum height value
        };	// geodetic- and grid-related errors returned by "GetGeodesyError()"

        /// <summary>
        /// Selects which label GetLocalName writes into the caller's buffer.
        /// </summary>
        public enum geonam
        {
            GEONAM_HUNIT_SINGULAR = 1,
            GEONAM_HUNIT_PLURAL = 2,
            GEONAM_HUNIT_ABBREV = 3,
            GEONAM_VUNIT_SINGULAR = 4,
            GEONAM_VUNIT_PLURAL = 5,
            GEONAM_VUNIT_ABBREV = 6,
            GEONAM_XAXIS = 7,
            GEONAM_XAXIS_ABBREV = 8,
            GEONAM_YAXIS = 9,
            GEONAM_YAXIS_ABBREV = 10
        };

        [DllImport("geo32.dll", EntryPoint = "GetGeodesyVersion")]
        private static extern int GetGeodesyVersion_32();

        [DllImport("geo64.dll", EntryPoint = "GetGeodesyVersion")]
        private static extern int GetGeodesyVersion_64();

        public static int GetGeodesyVersion()
        {
            if (!Environment.Is64BitProcess)
                return (GetGeodesyVersion_32());
            else
                return (GetGeodesyVersion_64());
        }

        [DllImport("geo32.dll", EntryPoint = "GetGeodesyError")]
        private static extern geoerr GetGeodesyError_32();

        [DllImport("geo64.dll", EntryPoint = "GetGeodesyError")]
        private static extern geoerr GetGeodesyError_64();

        public static geoerr GetGeodesyError()
        {
            if (!Environment.Is64BitProcess)
                return (GetGeodesyError_32());
            else
                return (GetGeodesyError_64());
        }

        /// <summary>
        /// Both strings are marshalled as ANSI. The returned handle is the geo argument of every
        /// later call and is released with DestroyGeodesy.
        /// </summary>
        [DllImport("geo32.dll", EntryPoint = "CreateFileGeodesy")]
        private static extern IntPtr CreateFileGeodesy_32([MarshalAs(UnmanagedType.LPStr)] string filename,
            [MarshalAs(UnmanagedType.LPStr)] string section);

        [DllImport("geo64.dll", EntryPoint = "CreateFileGeodesy")]
        private static extern IntPtr CreateFileGeodesy_64([MarshalAs(UnmanagedType.LPStr)] string filename,
            [MarshalAs(UnmanagedType.LPStr)] string section);

        public static IntPtr CreateFileGeodesy(string filename, string section)
        {
            if (!Environment.Is64BitProcess)
                return (CreateFileGeodesy_32(filename, section));
            else
                return (CreateFileGeodesy_64(filename, section));
        }

        [DllImport("geo32.dll", EntryPoint = "DestroyGeodesy")]
        private static extern bool DestroyGeodesy_32(IntPtr geo);

        [DllImport("geo64.dll", EntryPoint = "DestroyGeodesy")]
        private static extern bool DestroyGeodesy_64(IntPtr geo);

        public static bool DestroyGeodesy(IntPtr geo)
        {
            if (!Environment.Is64BitProcess)
                return (DestroyGeodesy_32(geo));
            else
                return (DestroyGeodesy_64(geo));
        }

        /// <summary>
        /// Takes projected X/Y and writes lat/lon through the refs. Geodesy.XYtoLL treats these
        /// outputs as radians, because it multiplies them by 180/π afterwards.
        /// </summary>
        [DllImport("geo32.dll", EntryPoint = "XYGeo")]
        private static extern bool XYGeo_32(IntPtr geo, double X, double Y, ref double lat, ref double lon);

        [DllImport("geo64.dll", EntryPoint = "XYGeo")]
        private static extern bool XYGeo_64(IntPtr geo, double X, double Y, ref double lat, ref double lon);

        public static bool XYGeo(IntPtr geo, double X, double Y, ref double lat, ref double lon)
        {
            if (!Environment.Is64BitProcess)
                return (XYGeo_32(geo, X, Y, ref lat, ref lon));
            else
                return (XYGeo_64(geo, X, Y, ref lat, ref lon));
        }

        /// <summary>
        /// Inverse of XYGeo: lat/lon go in (in radians, as Geodesy.LLtoXY passes them) and X/Y are
        /// written through the refs.
        /// </summary>
        [DllImport("geo32.dll", EntryPoint = "GeoXY")]
        private static extern bool GeoXY_32(IntPtr geo, ref double X, ref double Y, double lat, double lon);

        [DllImport("geo64.dll", EntryPoint = "GeoXY")]
        private static extern bool GeoXY_64(IntPtr geo, ref double X, ref double Y, double lat, double lon);

        public static bool GeoXY(IntPtr geo, ref double X, ref double Y, double lat, double lon)
        {
            if (!Environment.Is64BitProcess)
                return (GeoXY_32(geo, ref X, ref Y, lat, lon));
            else
                return (GeoXY_64(geo, ref X, ref Y, lat, lon));
        }

        /// <summary>
        /// Converts lat, lon and height in place. WGS84Conv and InvWGS84Conv share the same
        /// signature and differ only in entry point.
        /// </summary>
        [DllImport("geo32.dll", EntryPoint = "WGS84Conv")]
        private static extern bool WGS84Conv_32(IntPtr geo, ref double lat, ref double lon, ref double height);

        [DllImport("geo64.dll", EntryPoint = "WGS84Conv")]
        private static extern bool WGS84Conv_64(IntPtr geo, ref double lat, ref double lon, ref double height);

        public static bool WGS84Conv(IntPtr geo, ref double lat, ref double lon, ref double height)
        {
            if (!Environment.Is64BitProcess)
                return (WGS84Conv_32(geo, ref lat, ref lon, ref height));
            else
                return (WGS84Conv_64(geo, ref lat, ref lon, ref height));
        }

        [DllImport("geo32.dll", EntryPoint = "InvWGS84Conv")]
        private static extern bool InvWGS84Conv_32(IntPtr geo, ref double lat, ref double lon, ref double height);

        [DllImport("geo64.dll", EntryPoint = "InvWGS84Conv")]
        private static extern bool InvWGS84Conv_64(IntPtr geo, ref double lat, ref double lon, ref double height);

        public static bool InvWGS84Conv(IntPtr geo, ref double lat, ref double lon, ref double height)
        {
            if (!Environment.Is64BitProcess)
                return (InvWGS84Conv_32(geo, ref lat, ref lon, ref height));
            else
                return (InvWGS84Conv_64(geo, ref lat, ref lon, ref height));
        }

        /// <summary>
        /// to_meters picks the direction: true converts value to meters, false converts meters to
        /// the handle's work units. HConvert below follows the same rule for horizontal values.
        /// </summary>
        [DllImport("geo32.dll", EntryPoint = "VConvert")]
        private static extern bool VConvert_32(IntPtr geo, ref double value, bool to_meters);

        [DllImport("geo64.dll", EntryPoint = "VConvert")]
        private static extern bool VConvert_64(IntPtr geo, ref double value, bool to_meters);

        public static bool VConvert(IntPtr geo, ref double value, bool to_meters)
        {
            if (!Environment.Is64BitProcess)
                return (VConvert_32(geo, ref value, to_meters));
            else
                return (VConvert_64(geo, ref value, to_meters));
        }

        [DllImport("geo32.dll", EntryPoint = "HConvert")]
        private static extern bool HConvert_32(IntPtr geo, ref double value, bool to_meters);

        [DllImport("geo64.dll", EntryPoint = "HConvert")]
        private static extern bool HConvert_64(IntPtr geo, ref double value, bool to_meters);

        public static bool HConvert(IntPtr geo, ref double value, bool to_meters)
        {
            if (!Environment.Is64BitProcess)
                return (HConvert_32(geo, ref value, to_meters));
            else
                return (HConvert_64(geo, ref value, to_meters));
        }

        [DllImport("geo32.dll", EntryPoint = "GetLocalName")]
        private static extern bool GetLocalName_32(IntPtr geo, geonam id, [MarshalAs(UnmanagedType.LPStr)] string lang,
            StringBuilder name, uint sz);

        [DllImport("geo64.dll", EntryPoint = "GetLocalName")]
        private static extern bool GetLocalName_64(IntPtr geo, geonam id, [MarshalAs(UnmanagedType.LPStr)] string lang,
            StringBuilder name, uint sz);

        /// <summary>
        /// The caller owns the StringBuilder, and sz must not exceed its capacity, since the
        /// library writes the name into it.
        /// </summary>
        public static bool GetLocalName(IntPtr geo, geonam id, string lang, StringBuilder name, uint sz)
        {
            if (!Environment.Is64BitProcess)
                return (GetLocalName_32(geo, id, lang, name, sz));
            else
                return (GetLocalName_64(geo, id, lang, name, sz));
        }
        }
        


/// <summary>
/// Holds a single native geodesy handle in ptr, which LoadSurveyINIFile creates. Every conversion
/// method passes ptr on, so LoadSurveyINIFile must succeed before they are used.
/// </summary>
class Geodesy
{
    IntPtr ptr;
    private string iniFilename;
    /// <summary>
    /// getLatLon scales length coordinates by 0.3048 only when this is 2.
    /// </summary>
    public int meas_system = 1;
    /// <summary>
    /// Index into tracks.positions that is kept between getLatLonInterp calls, so consecutive
    /// traces of the same file skip the search.
    /// </summary>
    private int currentTrackNumber;

    /// <summary>
    /// Releases the native handle when the object is collected, but only if LoadSurveyINIFile
    /// created one.
    /// </summary>
    ~Geodesy()
    {
        if (Environment.Is64BitProcess)
        {
            if (ptr != IntPtr.Zero)
                geo32dll.DestroyGeodesy(ptr);
        }
        else
        {
            if (ptr != IntPtr.Zero)
                geo32dll.DestroyGeodesy(ptr);
        }
    }

    public bool LoadSurveyINIFile(string projectPath)
    {
        // Trailing backslashes are stripped so that GetFileName returns the project
        // folder name. For example, C:\Proj\Area1\ looks for C:\Proj\Area1\Area1.ini, and
        // survey32.ini in the same folder is used if that file is absent.
        projectPath = projectPath.TrimEnd('\\');

        string iniFile = Path.GetFileName(projectPath) + ".ini";
        iniFilename = projectPath + @"\" + iniFile;

        if (!File.Exists(iniFilename))
            iniFilename = projectPath + @"\survey32.ini";

        // A null section is passed, so the library uses its own default section of the INI file.
        ptr = geo32dll.CreateFileGeodesy(iniFilename, null);

        // Success is judged from the library's last error, not from the returned pointer.
        return (geo32dll.GetGeodesyError() == geo32dll.geoerr.GEOERR_OK);
    }

    public int GetGeodesyVersion()
    {
        return (geo32dll.GetGeodesyVersion());
    }

    public string GetWorkUnitsName()
    {
        // Requests the plural horizontal-unit name with language "enu" into a 100-character
        // buffer, and returns "Unknown" if the lookup fails.
        StringBuilder wrkName = new StringBuilder(100);
        if (!geo32dll.GetLocalName(ptr, geo32dll.geonam.GEONAM_HUNIT_PLURAL, "enu", wrkName, 100))
            return ("Unknown");
        return wrkName.ToString();
    }

    /// <summary>
    /// Reads the INI text directly rather than through the native library. It returns the value of
    /// the ZoneName key in the [Geodesy] section, and "" when the file, the section or the key is
    /// absent. Keys are not trimmed, so "ZoneName=18" yields "18" but "ZoneName = 18" is not
    /// matched.
    /// </summary>
    public string getZoneNumber()
    {
        if (!File.Exists(iniFilename))
            return ("");

        string zone = "";

        FileStream file = new FileStream(iniFilename, FileMode.Open, FileAccess.Read);
        StreamReader sr = new StreamReader(file);
        try
        {
            bool geodesyFound = false;
            string line;
            // The section match is case-insensitive and compares the whole line, so "[Geodesy]"
            // with leading or trailing spaces is not recognised.
            while ((line = sr.ReadLine()) != null)
            {
                if (geodesyFound == false)
                {
                    if (line.Equals("[Geodesy]", StringComparison.OrdinalIgnoreCase))
                        geodesyFound = true;
                }
                else
                {
                    // The next section header ends the [Geodesy] section, so the search stops
                    // there.
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        geodesyFound = false;
                        break;
                    }
                    else
                    {
                        // Splits at the first '=' only, so the value may itself contain '='.
                        int offset = line.IndexOf('=');
                        if (offset != -1)
                        {
                            string key = line.Substring(0, offset);
                            string value = line.Substring(offset + 1);
                            if (key.Equals("ZoneName", StringComparison.OrdinalIgnoreCase))
                            {
                                zone = value;
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch
        {
        }
        sr.Close();
        file.Close();
        return (zone);
    }

    /// <summary>
    /// Returns lat/lon in degrees. Both outputs are zeroed first, so a failed call leaves 0, 0. The
    /// optional WGS84 step runs while the values are still in radians, with height starting at 0.
    /// </summary>
    public bool XYtoLL(double x, double y, ref double lat, ref double lon, bool toWGS84 = false)
    {
        lat = 0;
        lon = 0;
        double height = 0;

        if (!geo32dll.XYGeo(ptr, x, y, ref lat, ref lon))
            return (false);

        if (toWGS84 && !geo32dll.InvWGS84Conv(ptr, ref lat, ref lon, ref height))
            return (false);

        //is converted into degrees.
        lat = (180 / Math.PI) * lat;
        lon = (180 / Math.PI) * lon;

        return (true);
    }

    /// <summary>
    /// Takes degrees and converts them to radians before any native call; for example, 45° becomes
    /// about 0.785398. x and y are zeroed first, so they stay 0 if the WGS84 step fails.
    /// </summary>
    public bool LLtoXY(ref double x, ref double y, double lat, double lon, bool fromWGS84 = false)
    {
        x = 0;
        y = 0;
        double height = 0;

        lat *= Math.PI / 180;
        lon *= Math.PI / 180;

        if (fromWGS84 && !geo32dll.WGS84Conv(ptr, ref lat, ref lon, ref height))
            return (false);

        return (geo32dll.GeoXY(ptr, ref x, ref y, lat, lon));
    }

    /// <summary>
    /// Vertical value from meters to work units, in place.
    /// </summary>
    public bool Depth2WorkUnits(ref double v)
    {
        return (geo32dll.VConvert(ptr, ref v, false));
    }

    public bool Depth2meters(ref double v)
    {
        return (geo32dll.VConvert(ptr, ref v, true));
    }

    /// <summary>
    /// Horizontal value from meters to work units, in place.
    /// </summary>
    public bool Pos2WorkUnits(ref double x)
    {
        return (geo32dll.HConvert(ptr, ref x, false));
    }

    public bool Pos2Meters(ref double x)
    {
        return (geo32dll.HConvert(ptr, ref x, true));
    }

    /// <summary>
    /// First applies the SEG-Y coordinate scalar: a negative scalar divides and a positive one
    /// multiplies, so src_long 123456 with scalar -100 gives 1234.56, and a scalar of 0 gives 0.
    /// Then coord_units decides how the value becomes a projected position in meters. Outputs are
    /// named latitude/longitude but end up holding north and east for units 2–4.
    /// </summary>
    public void getLatLon(SEGY.SEGY_header trace, out double latitude, out double longitude)
    {
        if (trace.coord_scalar < 0)
        {
            longitude = -1.0 * trace.src_long / trace.coord_scalar;
            latitude = -1.0 * trace.src_lat / trace.coord_scalar;
        }
        else
        {
            longitude = 1.0 * trace.src_long * trace.coord_scalar;
            latitude = 1.0 * trace.src_lat * trace.coord_scalar;
        }

        if (trace.coord_units == 1) // Length (meters or feet)
        {
            if (meas_system == 2)  // Sub-bottom in US Survey Feet
            {
                longitude = longitude * 0.3048;
                latitude = latitude * 0.3048;
            }
        }
        else if (trace.coord_units == 2) // Seconds of arc
        {
			// Arc seconds divided by 3600 give degrees, which are then projected. The LLtoXY
			// result is not checked; on failure east and north stay 0, because LLtoXY zeroes them
			// first.
			double east  = 0;
			double north = 0;
			LLtoXY(ref east, ref north, latitude/3600, longitude/3600, false);
			longitude = east;
			latitude = north;
			// The projected values are in work units and are converted to meters.
			Pos2Meters(ref longitude);
			Pos2Meters(ref latitude);
        }
        else if (trace.coord_units == 3) // Decimal degrees
        {
            double east = 0;
            double north = 0;
            LLtoXY(ref east, ref north, latitude, longitude, false);
            longitude = east;
            latitude = north;
            Pos2Meters(ref longitude);
            Pos2Meters(ref latitude);
        }
        else if (trace.coord_units == 4) // Degrees/minutes/seconds
        {
            double east = 0;
            double north = 0;
            int sec, min, deg;

            // With scalar 1 the value is packed as DDDMMSS: 1233045 gives deg 123, min 30, sec 45,
            // which is 123 + 0.5 + 0.0125 = 123.5125. The sign is taken from the raw value and
            // applied afterwards.
            if (trace.coord_scalar == 1)
            {
                int abslong = Math.Abs(trace.src_long);
                deg = abslong / 10000;
                min = (abslong % 10000) / 100;
                sec = (abslong % 100);
                longitude = deg + min / 60.0 + sec / 3600.0;
                if (trace.src_long < 0)
                    longitude = -longitude;

                int abslat = Math.Abs(trace.src_lat);
                deg = abslat / 10000;
                min = (abslat % 10000) / 100;
                sec = (abslat % 100);
                latitude = deg + min / 60.0 + sec / 3600.0;
                if (trace.src_lat < 0)
                    latitude = -latitude;
            }
            else if (trace.coord_scalar < 0 && Math.Abs(Math.Log10((double)(-trace.coord_scalar)) - Math.Round(Math.Log10((double)(-trace.coord_scalar)))) < 0.000001)
            {
                // With scalar -100: exp is 2, sd = 10^6, ms = 10^4 and sx = 100. So 123304550
                // gives deg 123, min 30 and sec 4550/100 = 45.50, which is about 123.512639.
                int exp = (int)Math.Round(Math.Log10((double)(-trace.coord_scalar)));
                int sd = (int)Math.Pow(10.0, exp + 4);
                int ms = (int)Math.Pow(10.0, exp + 2);
                int sx = (int)Math.Pow(10.0, exp);

                int abslong = Math.Abs(trace.src_long);
                deg = abslong / sd;
                min = (abslong % sd) / ms;
                sec = (abslong % ms);
                longitude = deg + min / 60.0 + sec / 3600.0 / sx;
                if (trace.src_long < 0)
                    longitude = -longitude;

                int abslat = Math.Abs(trace.src_lat);
                deg = abslat / sd;
                min = (abslat % sd) / ms;
                sec = (abslat % ms);
                latitude = deg + min / 60.0 + sec / 3600.0 / sx;
                if (trace.src_lat < 0)
                    latitude = -latitude;
            }

            // Projection and conversion to meters are shared by both DMS branches.
            LLtoXY(ref east, ref north, latitude, longitude, false);
            longitude = east;
            latitude = north;
            Pos2Meters(ref longitude);
            Pos2Meters(ref latitude);
        }
    }

    /// <summary>
    /// Same as the overload below, and also returns copies of northing/easting converted from
    /// meters to work units.
    /// </summary>
    public void getLatLonInterp(Tracks tracks, int channel, int tracenum, string SEGY_filename, ref SEGY.SEGY_header trace, out double northing, out double easting, out double workN, out double workE)
    {
        getLatLonInterp(tracks, channel, tracenum, SEGY_filename, ref trace, out northing, out easting);
        workN = northing;
        workE = easting;
        Pos2WorkUnits(ref workN);
        Pos2WorkUnits(ref workE);
    }

    /// <summary>
    /// Prefers a stored track position over the header coordinates. A track matches when its file
    /// name without the last extension equals the SEG-Y file name with its extension; for example,
    /// "line1.sgy.pos" matches "line1.sgy". The comparison is ordinal and case-sensitive.
    /// </summary>
    public void getLatLonInterp(Tracks tracks, int channel, int tracenum, string SEGY_filename, ref SEGY.SEGY_header trace, out double northing, out double easting)
    {
        // With no track positions loaded, both outputs are 0 and the header is not consulted.
        if (tracks.positions == null)
        {
            northing = easting = 0;
            return;
        }

        // The cached index is reused while it still matches this file. Otherwise the track list is
        // searched linearly from the start.
        if (currentTrackNumber >= tracks.positions.Count || !Path.GetFileName(SEGY_filename).Equals(Path.GetFileNameWithoutExtension(Path.GetFileName(tracks.positions[currentTrackNumber].filename))))
        {
            currentTrackNumber = 0;
            while (currentTrackNumber < tracks.positions.Count)
            {
                if (Path.GetFileName(SEGY_filename).Equals(Path.GetFileNameWithoutExtension(Path.GetFileName(tracks.positions[currentTrackNumber].filename))))
                    break;
                currentTrackNumber++;
            }
        }

        // Falls back to the header coordinates when no track matches, or when the channel or trace
        // number is beyond the stored arrays.
        if (currentTrackNumber >= tracks.positions.Count || channel >= tracks.positions[currentTrackNumber].Y.Count || tracenum >= tracks.positions[currentTrackNumber].Y[channel].Length)
        {
            getLatLon(trace, out northing, out easting);
        }
        else
        {
            northing = tracks.positions[currentTrackNumber].Y[channel][tracenum];
            easting = tracks.positions[currentTrackNumber].X[channel][tracenum];
        }
    }
}

    /// <summary>
    /// Native licence-service bindings (nps.dll or nps64.dll). request values start at 11 and rise
    /// by one each: LOGIN 11, LOGOUT 12, GETLIC 13, and so on.
    /// </summary>
    public class npsdll
    {
        public enum request
        {
            LOGIN = 11,
            LOGOUT,
            GETLIC,
            GETARCS,
            GETS63,
            ENCRYPT,
            DECRYPT,
            FILEDATE,
            MONITOR
        }

        [DllImport("nps.dll", EntryPoint = "GetData")]
        private static extern unsafe int GetData_32(nps_buffer* inbfr, nps_buffer* outbfr);


        [DllImport("nps64.dll", EntryPoint = "GetData")]
        private static extern unsafe int GetData_64(nps_buffer* inbfr, nps_buffer* outbfr);

        /// <summary>
        /// Callers treat a nonzero return as failure. Request buffers are encoded before this call
        /// and replies are decoded after it.
        /// </summary>
        public static unsafe int GetData(nps_buffer* inbfr, nps_buffer* outbfr)
        {                
            if (!Environment.Is64BitProcess)
                return (GetData_32(inbfr, outbfr));                
            else 
                return (GetData_64(inbfr, outbfr));
        }
        
        [DllImport("nps.dll", EntryPoint = "GetXyProd")]
        private static extern unsafe bool GetXyProd_32(ushort product, uint* ftr);

        [DllImport("nps64.dll", EntryPoint = "GetXyProd")]
        private static extern unsafe bool GetXyProd_64(ushort product, uint* ftr);

        /// <summary>
        /// Any exception from the native call is caught and reported as a missing product, with the
        /// feature word set to 0.
        /// </summary>
        public static unsafe bool GetXyProd(ushort product, uint* ftr)
        {
            try
            {
                return (Environment.Is64BitProcess) ? GetXyProd_64(product, ftr) : GetXyProd_32(product, ftr);
            }
            catch
            {
                *ftr = 0;
                return (false);
            }
        }

        /// <summary>
        /// Encrypts in place 128 consecutive 8-byte blocks, 1024 bytes in all, so p must point to
        /// at least that much memory. decode walks the same span.
        /// </summary>
        public static unsafe void encode(byte *p)
        {
            for (int i = 0; i < 128; i++)
            {
                teaencrypt.encode((System.UInt32*)p);
                p += teaencrypt.TEA_CODE_SIZE;
            }
        }
        public static unsafe void decode(byte *p)
        {
            for (int i = 0; i < 128; i++)
            {
                teaencrypt.decode((System.UInt32*)p);
                p += teaencrypt.TEA_CODE_SIZE;
            }
        }
    }

    /// <summary>
    /// Tracks the login state and licence contents. The MOD_ constants are single bits of the
    /// licence modules word, the PRD_ constants are product indices 0–3 for has_key/ftr_key, and
    /// the FTR_ constants are bits of a product's feature word.
    /// </summary>
    public class Hardlock
    {
        public const UInt16 MOD_HY_FULL = 0x0001;
        public const UInt16 MOD_HY_LITE = 0x0002;
        public const UInt16 MOD_HY_OFFICE = 0x0004;
        public const UInt16 MOD_HY_SURVEY = 0x0008;
        public const UInt16 MOD_HS_SURVEY = 0x0010;
        public const UInt16 MOD_HS_OFFICE = 0x0020;
        public const UInt16 MOD_DPACK = 0x0040;
        public const UInt16 MOD_ACOUSTIC = 0x0080;
        public const UInt16 MOD_SEARCH = 0x0100;

        public const UInt32 LEASE_MASK = 0x80000000;

        public const UInt16 PRD_REDUCEDPKG = 0x0001;
        public const UInt16 FTR_MARINE_SEARCH = 0x0001;
        public const UInt16 FTR_SUBBOTTOM = 0x0002;
        public const UInt16 FTR_UAV = 0x0004;

        public const UInt16 PRD_OEM = 0x0002;

        bool isLoggedIn;
        /// <summary>
        /// Per-product feature words and presence flags for products 0–3, filled once by the
        /// constructor.
        /// </summary>
        UInt32[] ftr_key = new UInt32[4];
        bool[] has_key = new bool[4];
        UInt32 foundKeys;
        UInt32 leaseDate;

        /// <summary>
        /// The TEA key must be fetched first, because encode/decode use it. After sending LOGIN it
        /// caches the feature words of products 0–3, and it counts as logged in only when the
        /// decoded reply's ra is 0.
        /// </summary>
        public unsafe Hardlock()
        {
            if (!teaencrypt.GetKey())
            {
                isLoggedIn = false;
                return;
            }

            nps_buffer inbfr;

            inbfr.ra = (UInt16)npsdll.request.LOGIN;
            npsdll.encode((byte*)&inbfr);
            nps_buffer outbfr;
            int r = npsdll.GetData(&inbfr, &outbfr);
            npsdll.decode((byte*)&outbfr);
            if (r != 0)
                isLoggedIn = false;
                        
            UInt32 ftr;
            for (UInt16 c = 0; c < 4; ++c)
            {
                ftr = 0;
                has_key[c] = npsdll.GetXyProd(c, &ftr);
                ftr_key[c] = ftr;
            }

            isLoggedIn = (outbfr.ra == 0);
        }

        /// <summary>
        /// Sends LOGOUT only when the constructor's login succeeded, and clears the flag
        /// afterwards.
        /// </summary>
        unsafe ~Hardlock()
        {
            if (!isLoggedIn)
                return;

            nps_buffer inbfr;
            inbfr.ra = (UInt16)npsdll.request.LOGOUT;
            npsdll.encode((byte*)&inbfr);
            nps_buffer outbfr;
            npsdll.GetData(&inbfr, &outbfr);
            npsdll.decode((byte*)&outbfr);
            isLoggedIn = false;
        }

        /// <summary>
        /// Reads the cached values from the constructor; prd must be 0–3 or the array access
        /// throws.
        /// </summary>
        unsafe private bool PrdFtr(UInt16 prd, UInt32* ftr)
        {
            bool b = has_key[prd];
            if (b)
                *ftr = ftr_key[prd];
            else
                *ftr = 0U;
            return (b);
        }

        /// <summary>
        /// Requests the licence and stores its modules and expiry words. It passes when a full,
        /// office or acoustic module bit is set, or when the reduced package has the sub-bottom
        /// feature, and no OEM product key is present. For example, modules 0x0010 with no
        /// sub-bottom feature fails.
        /// </summary>
        public unsafe bool Check()
        {
            if (!isLoggedIn)
                return (false);

            UInt32 ftr;
            nps_buffer bfr;
            
            
            bfr.ra = (UInt16)npsdll.request.GETLIC;
            npsdll.encode((byte*)&bfr);

            nps_buffer outbfr;
            int r = npsdll.GetData(&bfr, &outbfr);
            npsdll.decode((byte*)&outbfr);
            if (r != 0 || outbfr.ra != 0)
                return (false);

            licdata* dat = (licdata*)outbfr.data;
            foundKeys = dat->modules;
            leaseDate = dat->expdate;


            ftr = 0;
            // The return value is ignored here, because ftr is already 0 when the product is
            // absent.
            PrdFtr(PRD_REDUCEDPKG, &ftr);

            if ((foundKeys & (MOD_HY_FULL | MOD_HY_OFFICE | MOD_ACOUSTIC)) == 0 && (ftr & (FTR_SUBBOTTOM)) == 0)
                return (false);

            // The mere presence of the OEM product key rejects the licence, whatever its features.
            if (PrdFtr(PRD_OEM, &ftr))
                return (false);

            return (true);
        }
    }

    /// <summary>
    /// TEA cipher on 64-bit blocks held as two uint halves, with 32 rounds and a 128-bit key k
    /// shared by all callers. k is empty until GetKey succeeds.
    /// </summary>
    public class teaencrypt
    {
        internal struct tea_key_t
        {
            internal uint b0, b1, b2, b3;
        }

        private static tea_key_t k;

        public const ushort TEA_CODE_SIZE = 8;
        private const UInt32 delta = 0x9E3779B9U;

        public static unsafe void encode(System.UInt32* v)
        {
            UInt32 v0 = *v, v1 = v[1], sum=0; 
            for (byte i = 0; i < 32; i++) 
            {                       
                sum += delta;
                v0 += ((v1<<4) + k.b0) ^ (v1+sum) ^ ((v1>>5) + k.b1); 
                v1 += ((v0<<4) + k.b2) ^ (v0+sum) ^ ((v0>>5) + k.b3);  
             } 
            *v = v0; v[1] = v1; 
        }

        /// <summary>
        /// Runs the encode rounds in reverse order: the halves are updated in the opposite sequence
        /// and sum steps down by delta, which restores the block encode produced.
        /// </summary>
        public static unsafe void decode(System.UInt32* v)
        {
            UInt32 v0 = *v, v1 = v[1], sum = 0xC6EF3720U; 
            for (byte i = 0; i < 32; i++) 
            {                       
                v1 -= ((v0<<4) + k.b2) ^ (v0+sum) ^ ((v0>>5) + k.b3);
                v0 -= ((v1<<4) + k.b0) ^ (v1+sum) ^ ((v1>>5) + k.b1); 
                sum -= delta;
            } 
            *v = v0; v[1] = v1; 
        }

        /// <summary>
        /// Calls GetData with a null input buffer and the key struct as the output buffer, so the
        /// library writes the key straight into k. fixed pins the static field during the call.
        /// </summary>
        public static unsafe bool GetKey()
        {
            nps_buffer* i = null;
            fixed (tea_key_t* o = &k)
            {
                if (npsdll.GetData(i, (nps_buffer*)o) != 0)
                    return (false);
            }
            return (true);
        }
    }
    public class HyHelp
    {
        [DllImport("hhctrl.ocx", SetLastError = true, CharSet = CharSet.Auto)]

        private static extern IntPtr HtmlHelpW(
        IntPtr hwnd,
        //Handle to caller window 
        string HelpFile,
        //Help File path as string
        int Command,
        //Command option such as HH_DISPLAY_TOPIC
        int TopicID
        //Help topic number
        );

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]

        private static extern IntPtr GetDesktopWindow();

        private const int HH_DISPLAY_TOC = 0x1;
        private const int HH_DISPLAY_INDEX = 0x2;
        private const int HH_DISPLAY_SEARCH = 0x3;
        private const int HH_DISPLAY_TOPIC = 0x0;
        private const int HH_HELP_CONTEXT = 0xF;

        /// <summary>
        /// Builds the path from the application base directory and steps up one level when it
        /// contains "\x64". For example, C:\App\x64\ becomes C:\App\x64\\..\Help\PrivotixHelp.chm.
        /// Topic 13 is then opened by context ID, with the desktop window as owner.
        /// </summary>
        public static void ShowHelp()
        {
            string hyhelpfile = System.AppDomain.CurrentDomain.BaseDirectory;
            if (hyhelpfile.Contains("\\x64"))
                hyhelpfile += "\\..";
            hyhelpfile += ("\\Help\\PrivotixHelp.chm");
            HtmlHelpW(GetDesktopWindow(), hyhelpfile, HH_HELP_CONTEXT, 13);
        }
    }

/// <summary>
/// Single shared instance (dll). intfDefs_Init must succeed before the interface fields or chart
/// methods are used, and intfDefs_Dnit tears everything down in reverse order.
/// </summary>
public class coRTL
{
    private IntPtr libId = System.IntPtr.Zero;
    private cortl_getintf_t cortl_getintf = null;

    public static readonly coRTL dll = new coRTL();

    // default delegate to determine DLL entry point.
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int cortl_getintf_t(ref Guid guid, out IntPtr intf);

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

    public bool intfDefs_Init()
    {
        // The library name follows process bitness; a zero handle means loading failed and Init
        // returns false.
        if (Environment.Is64BitProcess)
            libId = TestDLL.LoadLibrary("coRTL64.dll");
        else
            libId = TestDLL.LoadLibrary("coRTL.dll");
        if ((libId == System.IntPtr.Zero))
            return false;

        // On Unix the export is resolved with dlsym; elsewhere GetProcAddress is used.
        IntPtr cortl_getintf_ptr = (Environment.OSVersion.Platform == PlatformID.Unix) ? TestDLL.dlsym(libId, "cortl_getintf") : GetProcAddress(libId, "cortl_getintf");
        if (cortl_getintf_ptr == System.IntPtr.Zero)
            return false;

        cortl_getintf = (cortl_getintf_t)Marshal.GetDelegateForFunctionPointer(cortl_getintf_ptr, typeof(cortl_getintf_t));

        Guid cortl_ILangIntf_guid = typeof(ILangIntf).GUID;
        IntPtr unknown;

        // Each interface is requested by the GUID of its managed type. The raw pointer is released
        // after wrapping, because GetObjectForIUnknown makes the runtime wrapper hold its own
        // reference.
        cortl_getintf(ref cortl_ILangIntf_guid, out unknown);
        pILangIntf = (ILangIntf)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(unknown);
        Marshal.Release(unknown);

        System.Guid cortl_IProject_guid = typeof(IProject).GUID;
        cortl_getintf(ref cortl_IProject_guid, out unknown);
        pIProject = (IProject)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(unknown);
        Marshal.Release(unknown);

        System.Guid cortl_ID32_guid = typeof(ID32).GUID;
        cortl_getintf(ref cortl_ID32_guid, out unknown); // Get CORTL ID32 interface
        pID32 = (ID32)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(unknown);
        Marshal.Release(unknown);

        System.Guid cortl_IDC2_guid = typeof(IDC2).GUID;
        cortl_getintf(ref cortl_IDC2_guid, out unknown); // Get CORTL IDC2 interface
        pIDC2 = (IDC2)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(unknown);
        Marshal.Release(unknown);

        // Runs last, because LoadCharts needs pIProject and pID32.
        LoadCharts();

        return true;
    }

    /// <summary>
    /// Charts are destroyed before the interfaces they were created through, and the library is
    /// freed last.
    /// </summary>
    public bool intfDefs_Dnit()
    {
        UnloadCharts();

        if (pIDC2 != null) pIDC2.Destroy();
        if (pID32 != null) pID32.Destroy();

        TestDLL.FreeLibrary(libId);

        return true;
    }

    /// <summary>
    /// Reads a null-terminated ANSI string; MarshalW reads UTF-16.
    /// </summary>
    public string MarshalA(System.IntPtr p)
    {
        return Marshal.PtrToStringAnsi(p);
    }

    public string MarshalW(System.IntPtr p)
    {
        return Marshal.PtrToStringUni(p);
    }

    private int NDrawObjects = 0;
    /// <summary>
    /// Holds the loaded charts. Only the first NDrawObjects entries are valid, and the array
    /// doubles when it fills.
    /// </summary>
    private IChart[] hMaps = new IChart[128];

    public ILangIntf pILangIntf = null;
    public IProject pIProject = null;
    public ID32 pID32 = null;
    public IDC2 pIDC2 = null;

    public void LoadCharts()
    {
        gnpf_flags flags = (gnpf_flags)31;
        int iterator = -1;
        System.Text.StringBuilder name = new System.Text.StringBuilder(256);

        NDrawObjects = 0;
        // The iterator starts at -1 and is advanced by the library. Loading stops when the call
        // returns false or yields an empty name.
        while (pIProject.GetNextProjFileW(ref iterator, flags, name, name.Capacity + 1) &&
            name.Length != 0)
        {
            name.Remove(0, 1); // Remove attached notifier character <
            IntPtr unknown;
            if (pID32.LoadChartW(name, out unknown))
            {
                IChart chart = (IChart)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(unknown);
                Marshal.Release(unknown);

                pIProject.InitChart(chart); //Must do this to get DProg indexes into recnbr field of gsf_chart_struct
                // Growth example: the 129th chart resizes the array from 128 to 256.
                if (NDrawObjects == hMaps.Length)
                    Array.Resize(ref hMaps, hMaps.Length * 2);
                hMaps[NDrawObjects] = chart;
                NDrawObjects++;
            }
        }
    }

    public void DrawCharts()
    {
        for (int i = 0; i < NDrawObjects; i++)
        {
            // Draws every loaded chart, in load order, through the shared IDC2 interface.
            hMaps[i].MapDraw(pIDC2);
        }
    }

    public void UnloadCharts()
    {
        for (int i = 0; i < NDrawObjects; i++)
        {
            hMaps[i].Destroy();
        }
        // Resetting the count lets LoadCharts reuse the array from index 0.
        NDrawObjects = 0;
    }
}
}
