using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

namespace PingDSPConverter
{
    /// <summary>
    /// Holds one native geodesy handle; every conversion passes ptr, so a Load method must succeed
    /// before the conversions give results.
    /// </summary>
    public class Geodesy
    {

        private IntPtr ptr;
        /// <summary>
        /// Initialised to false here, but the Load methods only return success and never set this
        /// field.
        /// </summary>
        public bool isValid; // determines if geodesy DLL and INI information are loaded properly
        private string iniFilename;

        public Geodesy()
        {
            isValid = false;
        }

        /// <summary>
        /// Frees the native handle when the object is collected, so the handle is never released
        /// deterministically.
        /// </summary>
        ~Geodesy()
        {
            if (ptr != IntPtr.Zero)
            {
                geo32dll.DestroyGeodesy(ptr);
            }
        }

        /// <summary>
        /// Loading and immediately freeing the library checks that it can be found without keeping
        /// an extra reference.
        /// </summary>
        public bool CheckDLLExists()
        {
            IntPtr myPtr = IntPtr.Zero;

            // Returns Handle
            myPtr = TestDLL.LoadLibrary("geo32.dll");
            if (myPtr != IntPtr.Zero)
            {
                TestDLL.FreeLibrary(myPtr);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Load geodeys given the geo32 parameters passed from another program
        /// </summary>
        public bool LoadGeodesy(IntPtr geoParams)
        {
            if (!CheckDLLExists()) // check that privotix is installed and registered on computer
                return false;


            // Success is judged by the library's last error rather than by the returned handle, so
            // ptr is assigned even when loading fails.
            ptr = geo32dll.CreateGeodesy(geoParams);
            geo32dll.geoerr myErr = geo32dll.GetGeodesyError();
            if (myErr != geo32dll.geoerr.GEOERR_OK)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Load geodesy INI file from Project Path
        /// </summary>
        public bool LoadSurveyINIFile(string projectPath)
        {
            // The INI name comes from the last folder of the project path, e.g. C:\Jobs\Bay gives
            // C:\Jobs\Bay\Bay.ini; if that file is absent, survey32.ini in the same folder is
            // used.
            string privotixIniFile = Path.GetFileName(projectPath) + ".ini";

            iniFilename = projectPath + "\\" + privotixIniFile;
            if (!File.Exists(iniFilename))
            {
                iniFilename = projectPath + "\\" + "survey32.ini";
            }

            if (!CheckDLLExists()) // check that privotix is installed and registered on computer
                return false;

            // A null section is passed for the section name; the section the library reads is
            // decided by the library.
            ptr = geo32dll.CreateFileGeodesy(iniFilename, null);
            geo32dll.geoerr myErr = geo32dll.GetGeodesyError();
            if (myErr != geo32dll.geoerr.GEOERR_OK)
            {
                return false;
            }
            return true;
        }

        public bool LoadSurveyINIFromFilename(string privotixIniFile)
        {
            if (!File.Exists(privotixIniFile))
                return false;
            if (!CheckDLLExists()) // check that privotix is installed and registered on computer
                return false;
            // Like LoadSurveyINIFile, this path sets iniFilename, so getZoneNumber reads the file
            // loaded here.
            iniFilename = privotixIniFile;
            ptr = geo32dll.CreateFileGeodesy(privotixIniFile, null);
            geo32dll.geoerr myErr = geo32dll.GetGeodesyError();
            if (myErr != geo32dll.geoerr.GEOERR_OK)
            {
                return false;
            }
            return true;
        }

        public Int32 GetGeodesyVersion()
        {
            return geo32dll.GetGeodesyVersion();
        }

        public string GetWorkUnitsName()
        {
            // Capacity 100 matches the size passed to GetLocalName; keep both in step.
            StringBuilder name = new StringBuilder(100);
            bool result = geo32dll.GetLocalName(ptr,
                geo32dll.geonam.GEONAM_HUNIT_PLURAL, "enu", name, 100);
            if (result == false)
                return "Unknown";
            return name.ToString();
        }

        /// <summary>
        /// Reads the ZoneName value from the [Geodesy] section as text; it returns an empty string
        /// if the file or key is missing or reading fails.
        /// </summary>
        public string getZoneNumber()
        {
            if (!File.Exists(iniFilename))
                return "";
            string zoneNumber = "";
            FileStream file = new FileStream(iniFilename, FileMode.Open, FileAccess.Read);
            StreamReader sreader = new StreamReader(file);
            try
            {
                bool bGetGeodesyBlock = false;
                string sLine;
                while ((sLine = sreader.ReadLine()) != null)
		        {
                    // load in geodesy block
                    if (!bGetGeodesyBlock)
                    {
                        // The section header must fill the whole line; leading or trailing spaces
                        // prevent a match.
                        if (sLine.Equals("[Geodesy]", StringComparison.OrdinalIgnoreCase))
                            bGetGeodesyBlock = true;
                    }
                    else
                    {
                        // The search stops at the next section header, so a ZoneName in a later
                        // section is ignored.
                        if (sLine.StartsWith("[") && (sLine.EndsWith("]"))) // start of a new block
                        {
                            bGetGeodesyBlock = false;
                            break;
                        }
                        int pos = sLine.IndexOf('=');
                        if (pos != -1)
                        {
                            // The key must match exactly apart from case; spaces around the key or
                            // before '=' prevent a match, and the value is returned untrimmed.
                            if (sLine.Substring(0, pos).Equals("ZoneName", StringComparison.OrdinalIgnoreCase))
                            {
                                zoneNumber = sLine.Substring(pos + 1);
                                break;
                            }
                        }
                    }
		        }
            }
            catch {}
            sreader.Close();
            file.Close();
            return zoneNumber;
        }

        /// <summary>
        /// Converts plane coordinates to latitude/longitude. 
        /// Supply values in meters for x,y
        /// </summary>
        public bool XYtoLL(double x, double y, ref double lat, ref double lon, bool toWGS84 = false)
        {
            lat = 0.0; lon = 0.0;
            double dHeight = 0.0; 
            bool result = false;

            // Convert the position
            result = geo32dll.HConvert(ptr, ref x, false);
            if (!result)  
                return false;

            result = geo32dll.HConvert(ptr, ref y, false);
            if (!result)  
                return false;
        
            result = geo32dll.XYGeo(ptr, x, y, ref lat, ref lon);
            if (!result)  
                return false;

            // InvWGS84Conv runs on the result of XYGeo, which is still in radians; conversion to
            // degrees comes after it.
            if (toWGS84)
            {
                result = geo32dll.InvWGS84Conv(ptr, ref lat, ref lon, ref dHeight);
                if (!result)  
                    return false;
            }
            // XYGeo gives radians; e.g. 0.5 rad becomes about 28.6479 degrees.
            lat = lat * (180.0 / Math.PI); // convert back to degrees
            lon = lon * (180.0 / Math.PI); // convert back to degrees
            return true;
        }

        /// <summary>
        /// Converts latitude/longitude to plane coordinates
        /// </summary>
        public bool LLtoXY(ref double x, ref double y, double lat, double lon, bool fromWGS84 = false)
        {
            // Outputs are zeroed first, so on any failure the caller gets 0,0 together with false.
            x = 0.0; y = 0.0;
            double dHeight = 0.0;
            // convert to radians

            lat = lat * (Math.PI / 180.0);
            lon = lon * (Math.PI / 180.0);

            bool bResult = false;
		
            if (fromWGS84)
            {
                bResult = geo32dll.WGS84Conv(ptr, ref lat, ref lon, ref dHeight);
                if (!bResult)  
                    return false;
            }		

            bResult = geo32dll.GeoXY(ptr, ref x, ref y, lat, lon);
            if (!bResult)  
                return false;

            // GeoXY returns work units; HConvert with true turns them into metres, e.g. 1000 US
            // survey feet gives 304.8 m.
            bResult = geo32dll.HConvert(ptr, ref x, true);
            if (!bResult)  
                return false;

            bResult = geo32dll.HConvert(ptr, ref y, true);
            if (!bResult)  
                return false;

		    return true;
        }

        /// <summary>
        /// Convert a Depth (z) value to the working unit used in the geolib32 dll. In the US this is defined
        /// in Survey32 ini file as Foot (us. survey). In other countries the units would be meters.
        /// To set the scale factor in the Survey32 ini file, you would need to point to a DAT file in the ini file. Set the
        /// factor in the "Scale" configuration setting. Use letm32 to ensure correct scale setting.
        /// </summary>
        public bool Depth2WorkUnits(ref double v)
        {
            bool bResult = false;

            // convert the depth
            bResult = geo32dll.VConvert(ptr, ref v, false);
            if (!bResult)
                return false;
            return true;
        }
        /// <summary>
        /// Convert a Depth (z) value to standard units of meters
        /// </summary>
        public bool Depth2meters(ref double v)
        {
            bool bResult = false;

            // convert the depth
            bResult = geo32dll.VConvert(ptr, ref v, true);
            if (!bResult)
                return false;
            return true;
        }
        /// <summary>
        /// Convert a X or Y (position) value to the working unit used in the geolib32 dll. In the US this is defined
        /// in Survey32 ini file as Foot (us. survey). In other countries the units would be meters.
        /// To set the scale factor in the Survey32 ini file, you would need to point to a DAT file in the ini file. Set the
        /// factor in the "Scale" configuration setting. Use letm32 to ensure correct scale setting.
        /// </summary>
        public bool Pos2WorkUnits(ref double x)
        {
            bool bResult = false;

            bResult = geo32dll.HConvert(ptr, ref x, false);
            if (!bResult)
                return false;
            return true;

        }
        /// <summary>
        /// Convert a X,Y (position) value to standard units of meters
        /// </summary>
        public bool Pos2Meters(ref double x)
        {
            bool bResult = false;

            bResult = geo32dll.HConvert(ptr, ref x, true);
            if (!bResult)
                return false;
            return true;
        }
  
    }
}
