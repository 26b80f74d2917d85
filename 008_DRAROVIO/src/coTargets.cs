/*
 * Wraps a native target database library that ships as separate 32-bit and 64-bit DLLs with the
 * same exported entry points. Each public static method checks Environment.Is64BitProcess and
 * forwards its arguments unchanged to the matching private import, returning whatever the native
 * call returns. Callers get an opaque database handle from TGTDB_Create, pass it as the first
 * argument to every other call, and release it with TGTDB_Destroy. Group queries add a second
 * handle: TGTDB_QueryOpenByGroup opens it, the QueryNext, QueryGetXY and QueryGetLegacy calls read
 * through it, and TGTDB_QueryClose releases it. Per-target reads and writes address a target by
 * its long id and a TargetField selector.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DRAROVIO
{
    /// <summary>
    /// Holds no instance state; every member is static, so all database state lives behind the
    /// native handles that callers keep.
    /// </summary>
    public class coTargets
    {
        /// <summary>
        /// Crosses to native code as its underlying int, numbered from 0 in declaration order, so
        /// inserting, removing or reordering a member shifts the number sent for every later field.
        /// </summary>
        public enum TargetField
        {
            /// <summary>
            /// Value 0, which is also what an uninitialized TargetField holds.
            /// </summary>
            TGTFLD_NULL,
            TGTFLD_ID,
            TGTFLD_NAME,
            TGTFLD_ACQUIRED,
            TGTFLD_MODIFIED,
            TGTFLD_LATITUDE,
            TGTFLD_LONGITUDE,
            TGTFLD_SRC_PROGRAM,
            TGTFLD_SRC_LINE,
            TGTFLD_DEPTH,
            TGTFLD_EVENT,
            TGTFLD_NOTES,
            TGTFLD_SYMBOL,
            TGTFLD_DISTANCE,
            TGTFLD_BEARING,
            TGTFLD_CODE,
            TGTFLD_QUALITY,
            TGTFLD_ANGLE,
            TGTFLD_SIGMA,
            TGTFLD_RADIUS,
            TGTFLD_CIRCLES,
            TGTFLD_HEIGHT,
            TGTFLD_LENGTH,
            TGTFLD_WIDTH,
            TGTFLD_RANGE,
            TGTFLD_FISH_ALTITUDE,
            TGTFLD_FISH_HEADING,
            TGTFLD_CAPTURE_FILE,
            TGTFLD_DISPLAY_MODE,
            TGTFLD_CLASS_ID,
            TGTFLD_DIST_GROUND,
            TGTFLD_TIME_ELAPSED,
            TGTFLD_PEAK_MIN,
            TGTFLD_PEAK_MAX,
            TGTFLD_PEAK_SPREAD,
            TGTFLD_DEPTH_BURIAL,
            TGTFLD_GROUP_ID,
            TGTFLD_GROUP_NAME,
            TGTFLD_SHELL_CHECK,
            TGTFLD_TRANSPARENCY,
            /// <summary>
            /// Counting from TGTFLD_NULL at 0, this member gets the value 40.
            /// </summary>
            TGTFLD_LASTFIELD
        };

        // group fields
        public enum GroupField
        {
            /// <summary>
            /// Numbered the same way as TargetField: GRPFLD_NULL is 0 and GRPFLD_LASTFIELD is 4; no
            /// method in this class takes a GroupField.
            /// </summary>
            GRPFLD_NULL,
            GRPFLD_GROUP_ID,
            GRPFLD_GROUP_NAME,
            GRPFLD_CREATED,
            GRPFLD_LASTFIELD
        };

        /// <summary>
        /// Sequential layout with Pack=1 puts no padding between fields, and ANSI marshals each
        /// character as one byte, so the struct takes 256 + 5*8 + 10 + 12 + 2*8 + 2*4 + 8 + 256 +
        /// 256 + 8 = 870 bytes, the same in 32-bit and 64-bit processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Ansi)]
        public struct SLegacyTarget
        {
            /// <summary>
            /// ByValTStr embeds a fixed 256-byte character array inline rather than a pointer; a
            /// longer string is cut to fit with room for the terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Name;
            public double X;
            public double Y;
            public double Latitude;
            public double Longitude;
            public double Depth;
            /// <summary>
            /// Time starts at byte offset 296 (256 for Name plus five 8-byte doubles); changing any
            /// size or the field order moves every later offset.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
            public string Time;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
            public string Date;
            public double Distance;
            public double Bearing;
            /// <summary>
            /// Int32 is 4 bytes in either process bitness, which keeps the 870-byte layout fixed
            /// across both DLLs.
            /// </summary>
            public Int32 Code;
            public Int32 Event;
            public double Quality;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Notes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Extra;
            /// <summary>
            /// Last field, at offset 862.
            /// </summary>
            public double Angle;
        }

        // x86
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_Create", CharSet = CharSet.Ansi)]
        private static extern IntPtr TGTDB_Create_32();
        /// <summary>
        /// A bool return from DllImport is marshaled by default as a 4-byte Win32 BOOL, so any
        /// nonzero native result reads as true.
        /// </summary>
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_Destroy", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_Destroy_32(IntPtr tgtdb);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_SetSource", CharSet = CharSet.Ansi)]
        private static extern void TGTDB_SetSource_32(IntPtr tgtdb, [MarshalAs(UnmanagedType.LPStr)] string filename);
        /// <summary>
        /// C# long is 64 bits in both process types; ref lets the native side write the new group
        /// id back into the caller's variable.
        /// </summary>
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_AddGroup", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_AddGroup_32(IntPtr tgtdb, [MarshalAs(UnmanagedType.LPStr)] string name, ref long gid);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_QueryOpenByGroup", CharSet = CharSet.Ansi)]
        private static extern IntPtr TGTDB_QueryOpenByGroup_32(IntPtr tgtdb, long gid);
        /// <summary>
        /// The query handle q comes from TGTDB_QueryOpenByGroup; id is written back through the ref
        /// argument.
        /// </summary>
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_QueryNext", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_QueryNext_32(IntPtr tgtdb, IntPtr q, ref long id);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_QueryClose", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_QueryClose_32(IntPtr tgtdb, IntPtr q);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_QueryGetXY", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_QueryGetXY_32(IntPtr tgtdb, IntPtr q, ref double x, ref double y);
        /// <summary>
        /// The struct is marshaled using the packed ANSI layout declared above, so SLegacyTarget
        /// must keep the layout the native side expects.
        /// </summary>
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_QueryGetLegacy", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_QueryGetLegacy_32(IntPtr tgtdb, IntPtr q, ref SLegacyTarget lt, ref long id);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_AddTargetLegacy", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_AddTargetLegacy_32(IntPtr tgtdb, ref SLegacyTarget lt, ref long id);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_AddToGroup", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_AddToGroup_32(IntPtr tgtdb, long gid, long tgtid);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_DeleteTarget", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_DeleteTarget_32(IntPtr tgtdb, long id);
        /// <summary>
        /// The count travels separately from the array, so n must not exceed ids.Length or the
        /// native side reads past the managed array.
        /// </summary>
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_DeleteTargetList", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_DeleteTargetList_32(IntPtr tgtdb, long n, long[] ids);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_FieldSetXY", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldSetXY_32(IntPtr tgtdb, long id, double x, double y);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_FieldSetInt", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldSetInt_32(IntPtr tgtdb, long id, TargetField field, int i);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_FieldSetDouble", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldSetDouble_32(IntPtr tgtdb, long id, TargetField field, double d);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_FieldSetText", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldSetText_32(IntPtr tgtdb, long id, TargetField field, [MarshalAs(UnmanagedType.LPStr)] string str);
        /// <summary>
        /// Unlike the ref ids elsewhere, out lets callers pass an uninitialized variable for the
        /// new target id.
        /// </summary>
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_AddTarget", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_AddTarget_32(IntPtr tgtdb, double lat, double lon, [MarshalAs(UnmanagedType.LPStr)] string str, out long id);
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_FieldGetDouble", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldGetDouble_32(IntPtr tgtdb, long id, TargetField field, ref double d);
        /// <summary>
        /// A StringBuilder is marshaled as a writable ANSI character buffer; sz tells the native
        /// side its size, so callers should create the StringBuilder with a capacity of at least
        /// sz.
        /// </summary>
        [DllImport("cotargets32.dll", EntryPoint = "TGTDB_FieldGetText", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldGetText_32(IntPtr tgtdb, long id, TargetField field, StringBuilder text, int sz);

        // x86_64
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_Create", CharSet = CharSet.Ansi)]
        private static extern IntPtr TGTDB_Create_64();
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_Destroy", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_Destroy_64(IntPtr tgtdb);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_SetSource", CharSet = CharSet.Ansi)]
        private static extern void TGTDB_SetSource_64(IntPtr tgtdb, [MarshalAs(UnmanagedType.LPStr)] string filename);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_AddGroup", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_AddGroup_64(IntPtr tgtdb, [MarshalAs(UnmanagedType.LPStr)] string name, ref long gid);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_QueryOpenByGroup", CharSet = CharSet.Ansi)]
        private static extern IntPtr TGTDB_QueryOpenByGroup_64(IntPtr tgtdb, long gid);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_QueryNext", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_QueryNext_64(IntPtr tgtdb, IntPtr q, ref long id);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_QueryClose", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_QueryClose_64(IntPtr tgtdb, IntPtr q);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_QueryGetXY", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_QueryGetXY_64(IntPtr tgtdb, IntPtr q, ref double x, ref double y);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_QueryGetLegacy", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_QueryGetLegacy_64(IntPtr tgtdb, IntPtr q, ref SLegacyTarget lt, ref long id);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_AddTargetLegacy", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_AddTargetLegacy_64(IntPtr tgtdb, ref SLegacyTarget lt, ref long id);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_AddToGroup", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_AddToGroup_64(IntPtr tgtdb, long gid, long tgtid);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_DeleteTarget", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_DeleteTarget_64(IntPtr tgtdb, long id);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_DeleteTargetList", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_DeleteTargetList_64(IntPtr tgtdb, long n, long[] ids);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_FieldSetXY", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldSetXY_64(IntPtr tgtdb, long id, double x, double y);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_FieldSetInt", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldSetInt_64(IntPtr tgtdb, long id, TargetField field, int i);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_FieldSetDouble", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldSetDouble_64(IntPtr tgtdb, long id, TargetField field, double d);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_FieldSetText", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldSetText_64(IntPtr tgtdb, long id, TargetField field, [MarshalAs(UnmanagedType.LPStr)] string str);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_AddTarget", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_AddTarget_64(IntPtr tgtdb, double lat, double lon, [MarshalAs(UnmanagedType.LPStr)] string str, out long id);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_FieldGetDouble", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldGetDouble_64(IntPtr tgtdb, long id, TargetField field, ref double d);
        [DllImport("coTargets64.dll", EntryPoint = "TGTDB_FieldGetText", CharSet = CharSet.Ansi)]
        private static extern bool TGTDB_FieldGetText_64(IntPtr tgtdb, long id, TargetField field, StringBuilder text, int sz);

        /// <summary>
        /// Returns the database handle that every other method here needs as its first argument.
        /// </summary>
        public static IntPtr TGTDB_Create()
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_Create_32();
            return TGTDB_Create_64();
        }

        /// <summary>
        /// After this returns, the handle and any query handles opened on it should not be passed
        /// to any other call.
        /// </summary>
        public static bool TGTDB_Destroy(IntPtr tgtdb)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_Destroy_32(tgtdb);
            return TGTDB_Destroy_64(tgtdb);
        }

        /// <summary>
        /// Tests the condition the other way round from its neighbours, but still sends 64-bit
        /// processes to the 64-bit import.
        /// </summary>
        public static void TGTDB_SetSource(IntPtr tgtdb, string src)
        {
            if (Environment.Is64BitProcess)
                TGTDB_SetSource_64(tgtdb, src);
            else
                TGTDB_SetSource_32(tgtdb, src);
        }

        /// <summary>
        /// On return gid holds the native group id, which TGTDB_QueryOpenByGroup and
        /// TGTDB_AddToGroup take.
        /// </summary>
        public static bool TGTDB_AddGroup(IntPtr tgtdb, string name, ref long gid)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_AddGroup_32(tgtdb, name, ref gid);
            return TGTDB_AddGroup_64(tgtdb, name, ref gid);
        }

        /// <summary>
        /// Returns a second handle that is only meaningful with the same tgtdb; it is passed to the
        /// Query calls and released with TGTDB_QueryClose.
        /// </summary>
        public static IntPtr TGTDB_QueryOpenByGroup(IntPtr tgtdb, long gid)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_QueryOpenByGroup_32(tgtdb, gid);
            return TGTDB_QueryOpenByGroup_64(tgtdb, gid);
        }

        /// <summary>
        /// Advances the query handle q; the bool result and the value left in id come straight from
        /// the native call.
        /// </summary>
        public static bool TGTDB_QueryNext(IntPtr tgtdb, IntPtr q, ref long id)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_QueryNext_32(tgtdb, q, ref id);
            return TGTDB_QueryNext_64(tgtdb, q, ref id);
        }

        /// <summary>
        /// Releases a query handle from TGTDB_QueryOpenByGroup; tgtdb must be the handle the query
        /// was opened on.
        /// </summary>
        public static bool TGTDB_QueryClose(IntPtr tgtdb, IntPtr q)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_QueryClose_32(tgtdb, q);
            return TGTDB_QueryClose_64(tgtdb, q);
        }

        /// <summary>
        /// Takes the query handle rather than a target id, so the coordinates come from the query's
        /// current position, not from a lookup by id.
        /// </summary>
        public static bool TGTDB_QueryGetXY(IntPtr tgtdb, IntPtr q, ref double x, ref double y)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_QueryGetXY_32(tgtdb, q, ref x, ref y);
            return TGTDB_QueryGetXY_64(tgtdb, q, ref x, ref y);
        }

        /// <summary>
        /// Fills both the legacy struct and the target id from the query in one native call.
        /// </summary>
        public static bool TGTDB_QueryGetLegacy(IntPtr tgtdb, IntPtr q, ref SLegacyTarget lt, ref long id)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_QueryGetLegacy_32(tgtdb, q, ref lt, ref id);
            return TGTDB_QueryGetLegacy_64(tgtdb, q, ref lt, ref id);
        }

        /// <summary>
        /// Sends the whole 870-byte struct and receives the new target's id through the ref
        /// argument.
        /// </summary>
        public static bool TGTDB_AddTargetLegacy(IntPtr tgtdb, ref SLegacyTarget lt, ref long id)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_AddTargetLegacy_32(tgtdb, ref lt, ref id);
            return TGTDB_AddTargetLegacy_64(tgtdb, ref lt, ref id);
        }

        /// <summary>
        /// gid comes from TGTDB_AddGroup and tgtid from TGTDB_AddTarget, TGTDB_AddTargetLegacy or a
        /// query.
        /// </summary>
        public static bool TGTDB_AddToGroup(IntPtr tgtdb, long gid, long tgtid)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_AddToGroup_32(tgtdb, gid, tgtid);
            return TGTDB_AddToGroup_64(tgtdb, gid, tgtid);
        }

        /// <summary>
        /// Removes a single target by id; for many ids at once TGTDB_DeleteTargetList takes them in
        /// one native call.
        /// </summary>
        public static bool TGTDB_DeleteTarget(IntPtr tgtdb, long id)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_DeleteTarget_32(tgtdb, id);
            return TGTDB_DeleteTarget_64(tgtdb, id);
        }

        /// <summary>
        /// Passes n and ids through unchanged; no check here ties n to the array length.
        /// </summary>
        public static bool TGTDB_DeleteTargetList(IntPtr tgtdb, long n, long[] ids)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_DeleteTargetList_32(tgtdb, n, ids);
            return TGTDB_DeleteTargetList_64(tgtdb, n, ids);
        }

        /// <summary>
        /// Sets X and Y together through their own entry point instead of a TargetField selector.
        /// </summary>
        public static bool TGTDB_FieldSetXY(IntPtr tgtdb, long id, double x, double y)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_FieldSetXY_32(tgtdb, id, x, y);
            return TGTDB_FieldSetXY_64(tgtdb, id, x, y);
        }

        /// <summary>
        /// Any TargetField value is passed through unchecked, so choosing the int, double or text
        /// setter that matches the field is left to the caller.
        /// </summary>
        public static bool TGTDB_FieldSetInt(IntPtr tgtdb, long id, TargetField field, int i)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_FieldSetInt_32(tgtdb, id, field, i);
            return TGTDB_FieldSetInt_64(tgtdb, id, field, i);
        }

        /// <summary>
        /// Like the int setter, but sends the value as a 64-bit double.
        /// </summary>
        public static bool TGTDB_FieldSetDouble(IntPtr tgtdb, long id, TargetField field, double d)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_FieldSetDouble_32(tgtdb, id, field, d);
            return TGTDB_FieldSetDouble_64(tgtdb, id, field, d);
        }

        /// <summary>
        /// The text is marshaled as a null-terminated ANSI string, so characters outside the system
        /// ANSI code page may not survive the trip.
        /// </summary>
        public static bool TGTDB_FieldSetText(IntPtr tgtdb, long id, TargetField field, string str)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_FieldSetText_32(tgtdb, id, field, str);
            return TGTDB_FieldSetText_64(tgtdb, id, field, str);
        }

        /// <summary>
        /// Creates a target from latitude, longitude and a text argument; both branches assign id,
        /// as C# requires for an out parameter.
        /// </summary>
        public static bool TGTDB_AddTarget(IntPtr tgtdb, double lat, double lon, string str, out long id)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_AddTarget_32(tgtdb, lat, lon, str, out id);
            return TGTDB_AddTarget_64(tgtdb, lat, lon, str, out id);
        }

        /// <summary>
        /// d is written back through ref; the bool result comes straight from the native call.
        /// </summary>
        public static bool TGTDB_FieldGetDouble(IntPtr tgtdb, long id, TargetField field, ref double d)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_FieldGetDouble_32(tgtdb, id, field, ref d);
            return TGTDB_FieldGetDouble_64(tgtdb, id, field, ref d);
        }

        /// <summary>
        /// The native side writes into text, limited by sz; read the string with text.ToString()
        /// after a true result.
        /// </summary>
        public static bool TGTDB_FieldGetText(IntPtr tgtdb, long id, TargetField field, StringBuilder text, int sz)
        {
            if (!Environment.Is64BitProcess)
                return TGTDB_FieldGetText_32(tgtdb, id, field, text, sz);
            return TGTDB_FieldGetText_64(tgtdb, id, field, text, sz);
        }
    }
}
