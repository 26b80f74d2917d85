/*
 * Exposes a flat set of static entry points, taking ints, raw pointers and marshalled strings or
 * arrays, over a list of TaltevanConnectionHelper objects that callers address by integer handle.
 * CreateHelper appends a new helper and returns its 1-based position as the handle. Each
 * handle-taking method rejects a handle that is out of range, or that arrives before any
 * CreateHelper call, before it touches a helper. It then looks up m_helpers[handle - 1], forwards
 * to the matching helper method and, in most methods, stores the local back into the slot.
 * Exceptions raised inside the try blocks are printed to the console and turned into -1, 0, false
 * or a plain return. CalcXYZ2EnuMtx is the one method that uses no handle and no try block.
 */
using CALDAREX.Collections;
using CALDAREX.PRIVOTIX;
using CALDAREX.Processing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CALDAREX.PRIVOTIX {
    public static class HelperExports {
        /// <summary>
        /// Slot i holds the helper whose handle is i + 1. The list stays null until the first
        /// CreateHelper call, which is why every lookup checks for null. Entries are appended,
        /// overwritten in place or nulled, but never removed, so a handle keeps mapping to the same
        /// slot for the life of the process.
        /// </summary>
        private static List<TaltevanConnectionHelper> m_helpers;

        /*****************************************************************************/
        public static int CreateHelper() {
            // The debug strings numbered 0 to 3 mark progress through creation, so the last number
            // seen in the debug output shows which step was reached before a failure. The first
            // one runs outside the try block.
            TaltevanConnectionHelper.OutputDebugString("Exports.CreateHelper 0\n");

            try {
                // The list is created on first use, so no separate initialisation call is needed
                // before CreateHelper.
                if (m_helpers == null) {
                    m_helpers = new List<TaltevanConnectionHelper>();
                }

                TaltevanConnectionHelper.OutputDebugString("Exports.CreateHelper 1\n");
                TaltevanConnectionHelper helper = new TaltevanConnectionHelper(1);
                TaltevanConnectionHelper.OutputDebugString("Exports.CreateHelper 2\n");
                m_helpers.Add(helper);
                TaltevanConnectionHelper.OutputDebugString("Exports.CreateHelper 3\n");
                // Count after Add is the new helper's index plus one, so the first call returns 1,
                // the second 2, and so on. Valid handles therefore start at 1, and -1 from the
                // catch below can never collide with one.
                return m_helpers.Count();
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                TaltevanConnectionHelper.OutputDebugString($"C4Exception :{e}\n");
                return -1;
            }
        }

        /*************************************************************************/
        public static void DestroyHelper(int helper) {
            // Handles are 1-based and valid from 1 to Count. A list that was never created, a
            // handle of 0, a negative handle or one past the end returns at once with no effect.
            // Every method below repeats this same guard.
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                h.Disconnect();
                // The slot is emptied rather than removed so that helpers created later keep
                // matching their handles. Handle numbers are not reused, because CreateHelper
                // always appends.
                m_helpers[helper - 1] = default(TaltevanConnectionHelper);
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }

        /*************************************************************************/
        public static void SetDevice(int helper, int device, int serialNo) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                h.SetDevice(device, serialNo);
                // Storing the local back matters if TaltevanConnectionHelper is a value type,
                // because the list indexer then returns a copy and changes made through h would
                // otherwise be lost. For a reference type it stores the same object again. The
                // other forwarding methods follow this pattern.
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }

        /*************************************************************************/
        public static bool ConnectCom( int helper, int comIdx) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                bool r = h.ConnectCom(comIdx);
                m_helpers[helper - 1] = h;
                return r;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }
        }

        /*************************************************************************/
        public static bool ConnectBle(int helper) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                bool r = h.ConnectBle();
                m_helpers[helper - 1] = h;
                return r;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }
        }

        /*************************************************************************/
        public static void ScanForDevice(int helper, int time) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                h.Scan(time);
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }

        /*************************************************************************/
        public static bool ConnectToDevice(int helper) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                bool r = h.Connect();
                m_helpers[helper - 1] = h;
                return r;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }
        }

        /*************************************************************************/
        public static void DisconnectFromDevice(int helper) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }
            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                // Unlike DestroyHelper, this leaves the helper in its slot, so the same handle
                // still passes the guard for later calls.
                h.Disconnect();
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }

        /*************************************************************************/
        public static void StartSampling(int helper) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                h.StartSampling();
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }

        /*************************************************************************/
        public static void StopSampling(int helper) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                h.StopSampling();
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }

        /*************************************************************************/
        public static void SetRecordingFile(int helper, [MarshalAs(UnmanagedType.LPWStr)] string fname) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                // fname arrives as a UTF-16 string through the LPWStr marshalling and is handed to
                // the helper unchanged.
                h.SetRecordingFile(fname);
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }

        /*************************************************************************/
        public static bool OpenFile(int helper, [MarshalAs(UnmanagedType.LPWStr)] string fname) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                // A false return covers three cases that the caller cannot tell apart: a bad
                // handle, a false result from the helper, or an exception.
                bool r = h.OpenFile(fname);
                m_helpers[helper - 1] = h;
                return r;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }
        }

        /*************************************************************************/
        public unsafe static void CalcXYZ2EnuMtx(double heading, double pitch, double roll, double* mtx) {
            // Angles arrive in degrees and are converted to radians, then narrowed to float before
            // the matrix is built. For example, a heading of 90 becomes pi/2, about 1.5708, and
            // keeps only float precision.
            float th = (float)((heading * Math.PI) / 180.0);
            float tp = (float)((pitch * Math.PI) / 180.0);
            float tr = (float)((roll * Math.PI) / 180.0);
            // No handle is involved and there is no try block, so anything thrown here reaches the
            // caller.
            Matrix m = CoordinateSystems.SetupXyzToEnuMatrixFromHpr(th, tp, tr);
            for (int r = 0; r < m.Rows; r++) {
                for (int c = 0; c < m.Columns; c++) {
                    // Each row is written with a fixed stride of 4 doubles, whatever Columns is,
                    // so mtx must be laid out as rows of four. For a 3 by 3 result, the values
                    // land at indices 0-2, 4-6 and 8-10, and the fourth entry of each row is left
                    // as the caller set it. The buffer needs at least (Rows - 1) * 4 + Columns
                    // doubles.
                    mtx[r * 4 + c] = m[r, c];
                }
            }
        }

        /*************************************************************************/
        public unsafe static void GetBeamAngles(int helper, double* elevation, double* azimuth) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                // The caller's pointers are passed straight through, so they must stay valid for
                // the duration of the call.
                h.GetBeamAngles(elevation, azimuth);
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }

        /*************************************************************************/
        public unsafe static void SetBeamAngles(int helper, double* elevation, double* azimuth) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                h.SetBeamAngles(elevation, azimuth);
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }

        /*************************************************************************/
        public static bool StructureAsJSON(int helper, [MarshalAs(UnmanagedType.LPWStr)] string fname) {
            TaltevanConnectionHelper.OutputDebugString("Exports.StructureAsJSON 0");
            if(m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                TaltevanConnectionHelper.OutputDebugString("Exports.StructureAsJSON 1");
                string json = h.StructureAsJSON();
                TaltevanConnectionHelper.OutputDebugString("Exports.StructureAsJSON 2");
                // h is stored back before the JSON check, so this happens even when the JSON later
                // turns out to be empty.
                m_helpers[helper - 1] = h;
                // Null or empty JSON counts as failure and nothing is written, so any existing
                // file at fname stays as it was.
                if (json == null || json.Length == 0) {
                    return false;
                }

                TaltevanConnectionHelper.OutputDebugString("Exports.StructureAsJSON 3");
                // WriteAllText creates or overwrites fname. A bad path or an I/O error lands in
                // the catch below and returns false.
                System.IO.File.WriteAllText(fname, json);
            } catch(Exception e) {
                TaltevanConnectionHelper.OutputDebugString($"C4Exception :{e}");
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }

            TaltevanConnectionHelper.OutputDebugString("Exports.StructureAsJSON 4");
            return true;
        }

        /*************************************************************************/
        public unsafe static bool GetSample(int helper, M9Sample* m9Sample) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            // The lookup happens outside the try block, after the guard has already confirmed that
            // the handle is in range.
            TaltevanConnectionHelper h = m_helpers[helper - 1];

            try {
                // The helper fills the caller's M9Sample through the pointer. A false result is
                // passed on without h being stored back.
                if(!h.GetSample(m9Sample)) {
                    return false;
                }

                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                TaltevanConnectionHelper.OutputDebugString($"C4Exception :{e}");
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }

            return true;
        }

        /*************************************************************************/
        public static int GetRawSampleDataSize(int helper) {
            // A bad handle or an exception also yields 0, the same value as a genuine size of 0.
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return 0;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                // An exception from the helper is caught below and returns 0.
                int sz = h.GetRawSampleDataSize();
                m_helpers[helper - 1] = h;
                return sz;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return 0;
            }
        }

        /*************************************************************************/
        public static int GetSampleCount(int helper) {
            // As with the size query, 0 is returned both for a bad handle and for a real count of
            // zero.
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return 0;
            }

            int sc = 0;

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                sc = h.GetSampleCount();
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return 0;
            }

            return sc;
        }

        /*************************************************************************/
        public unsafe static bool GetRawSampleData(int helper, byte* rawData, int bufferSize) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            bool res = false;

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                // bufferSize is passed along with the pointer, and the helper's result decides the
                // return value.
                res = h.GetRawSampleData(rawData, bufferSize);
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }

            return res;
        }

        /*************************************************************************/
        public unsafe static bool ConvertRawToM9Sample(int helper, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] rawData, int rawSize, M9Sample* m9Sample) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            TaltevanConnectionHelper h = m_helpers[helper - 1];

            try {
                // rawData is marshalled as an array whose length comes from rawSize (parameter
                // index 2). The helper decodes it into the caller's M9Sample. This forwarding
                // method never stores h back.
                if (!h.ConvertRawToM9Sample(ref rawData, rawSize, m9Sample)) {
                    return false;
                }
            } catch(Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }

            return true;
        }
        /*************************************************************************/
        public unsafe static bool StructureToRaw(int helper, byte* rawData, ref int rawSize) {
            // rawSize works in both directions. On entry it is the capacity of rawData. On return
            // it is the byte count the structure needs or was written, or 0 after an early
            // failure.
            try {
                // The caller's buffer is zeroed up to its stated capacity before anything else,
                // even when the handle then proves invalid. A rawSize of 0 or less skips the loop.
                for (int i = 0; i < rawSize; ++i) {
                    rawData[i] = 0;
                }

                int expectedRawSize = rawSize;
                // rawSize is set to 0 here so that each early return below reports that no data
                // was written.
                rawSize = 0;

                if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                    return false;
                }

                TaltevanConnectionHelper h = m_helpers[helper - 1];
                BinaryStreamBuffer buffer = h.StructureToRaw();
                m_helpers[helper - 1] = h;

                if (buffer == null) {
                    return false;
                }

                rawSize = buffer.Size;
                // Example: a capacity of 100 and a 256-byte structure leave rawSize at 256 and
                // return false, with rawData all zero. Calling again with a 256-byte buffer then
                // succeeds.
                if (expectedRawSize < buffer.Size) {
                    // Set the needed raw size and exit.
                    return false;
                }

                // Reset runs before Read. The bytes go through a managed temporary array and are
                // then copied one at a time into the unmanaged pointer, up to rawSize.
                buffer.Reset();
                byte[] tempRaw = new byte[rawSize];
                buffer.Read(tempRaw, 0, rawSize);
                for (int i = 0; i < rawSize; ++i) {
                    rawData[i] = tempRaw[i];
                }
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }

            return true;
        }

        /*************************************************************************/
        public static bool InitalizeStruture(int helper, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] rawData, int rawSize) {

            // rawData is marshalled as an array whose length comes from rawSize (parameter index
            // 2).
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                // rawData arrives as a marshalled array of rawSize bytes.
                bool r = h.initalizeStruture(ref rawData, rawSize);
                m_helpers[helper - 1] = h;
                return r;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }
        }

        /*************************************************************************/
        public static bool WakeUp(int helper) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                bool r = h.WakeUp();
                m_helpers[helper - 1] = h;
                return r;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }
        }

        /*************************************************************************/
        public static bool SetTime(int helper, long unixMs) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return false;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                bool r = h.SetTime(unixMs);
                m_helpers[helper - 1] = h;
                return r;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return false;
            }
        }

        /*************************************************************************/
        public static int ListenForPackets(int helper, UInt16 responseTimeoutMs, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] char[] responseBuffer, int respBufferLen) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return 0;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                string result;
                // The helper's text comes back through result and is copied into the caller's char
                // array. The [In, Out] marshalling returns that array to the caller, sized by
                // respBufferLen.
                int r = h.ListenForPackets(responseTimeoutMs, out result);
                Int32 cpyLen = result.Length;
                // One character is kept back for the terminator. A 10-character result with a
                // buffer of 8 copies 7 characters and puts the '\0' at index 7. A 3-character
                // result copies 3 characters and puts the '\0' at index 3. A buffer length of 0
                // gives a count of -1, which CopyTo rejects, so the catch returns 0.
                if(cpyLen >= respBufferLen) {
                    cpyLen = respBufferLen - 1;
                }

                result.CopyTo(0, responseBuffer, 0, cpyLen);
                responseBuffer[cpyLen] = '\0';
                m_helpers[helper - 1] = h;
                // The return value is the helper's own result, not the number of characters
                // copied.
                return r;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
                return 0;
            }
        }

        /*************************************************************************/
        public static void SendGpsCommand(int helper, UInt16 gpsDestination, [MarshalAs(UnmanagedType.LPWStr)] string command, UInt16 responseTimeoutMs, [MarshalAs(UnmanagedType.LPStr)] string responsePrefix) {
            if (m_helpers == null || helper < 1 || helper > m_helpers.Count()) {
                return;
            }

            try {
                TaltevanConnectionHelper h = m_helpers[helper - 1];
                // command is marshalled as a UTF-16 string and responsePrefix as an ANSI string.
                // The method returns nothing, so a failure shows only as a console message.
                h.SendGpsCommand(gpsDestination, command, responseTimeoutMs, responsePrefix);
                m_helpers[helper - 1] = h;
            }
            catch (Exception e) {
                Console.WriteLine($"C4Exception :{e}");
            }
        }
    }
}
