using System;
using System.Runtime.InteropServices;

namespace DRAROVIO
{
    /// <summary>
    /// The IGeodesy interface provides access to geodesy routines.
    /// </summary>
    [
    ComImport,
        System.Runtime.InteropServices.Guid("72479219-97ED-43E7-9531-8D6DA400008F"),
        System.Runtime.InteropServices.InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface IGeodesy
    {
        /// <summary>
        /// Destroys the IGeodesy interface.
        /// Once this call is made, the IGeodesy interface must not be used further.
        /// </summary>
        [PreserveSig()]
        void Destroy();

        /// <summary>
        /// Sets a COM id for the IGeodesy interface.
        /// </summary>
        [PreserveSig()]
        void SetID(IntPtr id);
        /// <summary>
        /// Sets the project file used for the Geodesy Interface.
        /// File names must use the ANSI character set.  For UNICODE names, use the SetFileW method.
        /// </summary>
        /// <returns>false if the project could not be set.</returns>
        [PreserveSig()]
        bool SetFile([In, MarshalAs(UnmanagedType.LPStr)] string fileName);

        /// <summary>
        /// Converts a projection point (x,y) and returns a latitude and longitude.
        /// </summary>
        /// <returns>false if there is an error. If error, lat and lon should be ignored.</returns>
        [PreserveSig()]
        bool XYLL(double x, double y, out double lat, out double lon);

        /// <summary>
        /// Converts a latitude and longitude to a projection point (x,y)
        /// </summary>
        /// <returns>false if there is an error. If error, x and y should be ignored.</returns>
        [PreserveSig()]
        bool LLXY(double lat, double lon, out double x, out double y);

        /// <summary>
        /// Converts a projection point (x,y) and returns a latitude and longitude according to the WGS 84 ellipsoid.
        /// </summary>
        /// <returns>false if there is an error. If error, lat and lon should be ignored.</returns>
        [PreserveSig()]
        bool XYLLWGS84(double x, double y, out double lat, out double lon);

        /// <summary>
        /// Converts a latitude and longitude according to the WGS 84 ellipsoid to a projection point (x,y)
        /// </summary>
        /// <returns>false if there is an error. If error, x and y should be ignored.</returns>
        [PreserveSig()]
        bool LLXYWGS84(double lat, double lon, out double x, out double y);
        /// <summary>
        /// Converts a local latitude and longitude to WGS84.
        /// </summary>
        [PreserveSig()]
        bool LocalToWGS84(ref double lat, ref double lon);
        /// <summary>
        /// Converts a WGS84 latitude and longitude to the local ellipsoid.
        /// </summary>
        [PreserveSig()]
        bool WGS84ToLocal(ref double lat, ref double lon);
        /// <summary>
        /// Gets the working units of a project or geodesy file.
        /// </summary>
        [PreserveSig()]
        double GetUnits();
        /// <summary>
        /// The routine returns true if the working units are meters, or false otherwise.
        /// </summary>
        [PreserveSig()]
        bool WorkUnitsIsMeters();
        /// <summary>
        /// Returns a string describing the measurement between two points.
        /// </summary>
        [PreserveSig()]
        IntPtr GetMeasureString(
            [In, MarshalAs(UnmanagedType.LPStr)]
        string b,
            ref pt2D_t p1, ref pt2D_t p2,
            byte mu
        );
        /// <summary>
        /// A utility function to convert a value into or out of the units of the project.
        /// </summary>
        /// <param name="to_meters">When true, the routine converts the value from the project units into meters. When false, the routine converts the value from meters into the project units.</param>
        [PreserveSig()]
        bool HCvt(ref double value, bool to_meters);
        /// <summary>
        /// This method resets the Geodesy parameters to the default settings.
        /// </summary>
        [PreserveSig()]
        void DefaultGeodesy(IProFile ini);
        /// <summary>
        /// Computes the Rhumb line distance and azimuth between two points. Distances are in the working units of the project file.
        /// The Rhumb line distance (sometimes referred to as the loxodrome), is the path followed by a ship when it moves from one point to another along a course that is at a constant angle to the meridians. All meridians are crossed at the same angle.
        /// </summary>
        [PreserveSig()]
        double Rhumb(ref pt2D_t p1, ref pt2D_t p2, ref double az);
        /// <summary>
        /// Computes the Great Circle distance and azimuth between two points. Distances are in the working units of the project file.
        /// </summary>
        [PreserveSig()]
        double GCirc(ref pt2D_t p1, ref pt2D_t p2, ref double az);

        /// <summary>
        /// Computes the distance and azimuth between two points. Distances are in the working units of the project file.
        /// </summary>
        [PreserveSig()]
        double XYLin(ref pt2D_t p1, ref pt2D_t p2, ref double az);

        /// <summary>
        /// Loads project geodetic parameters into a GEOPARAMS_t structure.
        /// </summary>
        /// <param name="pgp">The geodetic parameter structure.</param>
        [PreserveSig()]
        bool GetGeoParams(
            ref GEOPARAMS_t pgp,
            [In, MarshalAs(UnmanagedType.LPStr)] string ellname,
            [In, MarshalAs(UnmanagedType.LPStr)] string projname);

        /// <summary>
        /// Returns the current lat-lon format in use.
        /// </summary>
        [PreserveSig()]
        int GetFormat();
        /// <summary>
        /// Sets the format for the input and output of latitude and longitude.
        /// </summary>
        [PreserveSig()]
        void SetFormat(int fmt);
        /// <summary>
        /// Converts a latitude floating point value to a string.
        /// </summary>
        [PreserveSig()]
        IntPtr LatStr([In, MarshalAs(UnmanagedType.LPStr)]
        string b, double lat);
        /// <summary>
        /// Converts a longitude floating point value to a string.
        /// </summary>
        [PreserveSig()]
        IntPtr LonStr([In, MarshalAs(UnmanagedType.LPStr)]
        string b, double lon);

        /// <summary>
        /// Parses a latitude input string into a double based on the current format state.
        /// </summary>
        [PreserveSig()]
        bool ParseLat(
            [In, MarshalAs(UnmanagedType.LPStr)]
        string sLat,
            ref double lat
        );
        /// <summary>
        /// Parses a longitude input string into a double based on the current format state.
        /// </summary>
        [PreserveSig()]
        bool ParseLon(
            [In, MarshalAs(UnmanagedType.LPStr)]
        string sLon,
            ref double lon
        );

        /// <summary>
        /// Enables the compass directions N, S, E, W to decorate latitude and longitude strings.
        /// </summary>
        [PreserveSig()]
        bool DecorateLatLonStr(bool v);
        /// <summary>
        /// Returns the Rhumb line distance and azimuth between two latitude longitude pairs.
        /// </summary>
        [PreserveSig()]
        double Rhumb_LL(double lat1, double lon1, double lat2, double lon2, ref double az);
        /// <summary>
        /// Returns the Great Circle distance and azimuth between two latitude longitude pairs.
        /// </summary>
        [PreserveSig()]
        double GCirc_LL(double lat1, double lon1, double lat2, double lon2, ref double az);

        //
        // Unicode
        //
        [PreserveSig()]
        bool SetFileW([In, MarshalAs(UnmanagedType.LPWStr)]
        string fileName);

        /// <summary>
        /// Wide-character counterpart of GetMeasureString, with the string argument marshaled as
        /// UTF-16 instead of ANSI. The returned IntPtr refers to native memory, so it has to be
        /// read with a Marshal string method; it is not a managed string.
        /// </summary>
        [PreserveSig()]
        IntPtr GetMeasureStringW(
            [In, MarshalAs(UnmanagedType.LPWStr)]
        string b,
            ref pt2D_t p1, ref pt2D_t p2,
            byte mu
        );

        /// <summary>
        /// The value is passed by reference, as in HCvt, so the converted result overwrites the
        /// caller's input.
        /// </summary>
        [PreserveSig()]
        bool VCvt(ref double value, bool to_meters);
        /// <summary>
        /// Wide-character counterpart of GetGeoParams, with both names marshaled as UTF-16. The
        /// structure is filled in place through the reference.
        /// </summary>
        [PreserveSig()]
        bool GetGeoParamsW(
                ref GEOPARAMS_t pgp,
                [In, MarshalAs(UnmanagedType.LPWStr)] string ellname,
                [In, MarshalAs(UnmanagedType.LPWStr)] string projname);

        /// <summary>
        /// The result is a native pointer, not a managed string, and has to be read with a Marshal
        /// string method.
        /// </summary>
        [PreserveSig()]
        IntPtr LatStrW([In, MarshalAs(UnmanagedType.LPWStr)]
        string b, double lat);
        [PreserveSig()]
        IntPtr LonStrW([In, MarshalAs(UnmanagedType.LPWStr)]
        string b, double lon);

        /// <summary>
        /// Parsing follows the format last chosen with SetFormat. The output is written back
        /// through the reference, and the bool result reports whether parsing succeeded.
        /// </summary>
        [PreserveSig()]

        bool ParseLatW(
            [In, MarshalAs(UnmanagedType.LPWStr)]
        string sLat,
            ref double lat
            );
        /// <summary>
        /// Same rules as ParseLatW: the input is marshaled as UTF-16 and the result is written back
        /// through the reference.
        /// </summary>
        [PreserveSig()]

        bool ParseLonW(
            [In, MarshalAs(UnmanagedType.LPWStr)]
        string sLon,
            ref double lon
        );
        /// <summary>
        /// Members are bound by their position in the native vtable, not by name, so new members
        /// may only be added at the end. Inserting or reordering a method shifts every later slot
        /// and calls the wrong native routine.
        /// </summary>
        [PreserveSig()]
        int GetEPSGCode();
    }
}
