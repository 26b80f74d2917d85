/*
 * Adapts a .NET Stream to the library's IFileStream interface and supplies static helpers for
 * string, number, enum, path and file work. StreamWrapper passes every position, size,
 * end-of-file, read, write, flush and close call straight to the wrapped stream. Its two factories
 * open files with sharing modes that let one process read a file while another writes it. In
 * NetCfMissing, the TryParse variants call Parse and turn FormatException or OverflowException
 * into a false result with a zero, false or default output. The split, combine and whitespace
 * helpers are built on Split, Path.Combine and Trim.
 */
using System;
using System.IO;
using CALDAREX.IO;
using CALDAREX.Collections;
using System.Linq;

namespace CALDAREX
{
    public sealed class StreamWrapper : IFileStream
    {
        private Stream stream;

        /// <summary>
        /// Close and Dispose close this stream, so the wrapper owns it once constructed. A null
        /// stream throws ArgumentNullException with no parameter name.
        /// </summary>
        public StreamWrapper(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException();

            this.stream = stream;
        }

        /// <summary>
        /// Others may keep writing the file while it is read, as a recording in progress is.
        /// </summary>
        public static StreamWrapper OpenFileForRead(string path)
        {
            // FileMode.Open throws if the file does not exist. FileShare.ReadWrite lets other
            // handles keep writing, so Size and IsEndOfFile can change between calls.
            return new StreamWrapper(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        /// <summary>
        /// Creates the file, replacing one that exists; others may read it while it is written.
        /// </summary>
        public static StreamWrapper OpenFileForWrite(string path)
        {
            // FileAccess.ReadWrite lets the same wrapper seek back through Position and reread
            // what it has written.
            return new StreamWrapper(new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
        }

        #region IFileStream Members

        public long Position
        {
            get
            {
                return stream.Position;
            }
            set
            {
                stream.Position = value;
            }
        }

        /// <summary>
        /// Returns the stream's current Length, which can grow while another writer appends to a
        /// shared file.
        /// </summary>
        public long Size
        {
            get
            {
                return stream.Length;
            }
        }

        public bool IsEndOfFile
        {
            get
            {
                // Compares the position with the current length. On a file that is still being
                // written, this can be true and later turn false again.
                return stream.Position == stream.Length;
            }
        }

        #endregion

        #region IBaseStream Members

        public void Close()
        {
            stream.Close();
        }

        public void Flush()
        {
            stream.Flush();
        }

        public void WriteBuffer(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
        }

        public int ReadBuffer(byte[] buffer, int offset, int count)
        {
            // May return fewer bytes than count. A return of 0 with count above 0 means the stream
            // had nothing left to read.
            return stream.Read(buffer, offset, count);
        }

        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            // Dispose and Close do the same thing, so a using block closes the underlying stream.
            this.Close();
        }

        #endregion
    }


    public static class NetCfMissing
    {
        public enum StringSplitOptions
        {
            None = 0,
            RemoveEmptyEntries = 0x00000001,
        }

        /// <summary>
        /// Empty entries come from adjacent separators or from separators at the ends. Splitting
        /// "a,,b" on ',' gives {"a","","b"}, and RemoveEmptyEntries reduces that to {"a","b"}.
        /// </summary>
        public static string[] String_Split(string thisString, char[] separator, StringSplitOptions options)
        {
            var result = thisString.Split(separator);

            if ((options & StringSplitOptions.RemoveEmptyEntries) == StringSplitOptions.RemoveEmptyEntries)
            {
                result = result.Where(e => !string.IsNullOrEmpty(e)).ToArray();
            }
            return result;
        }

        public static bool Double_TryParse(string value, System.IFormatProvider formatProvider, out double result)
        {
            try
            {
                // Float already allows a leading sign, exponent, decimal point and surrounding
                // white space. formatProvider decides which decimal separator is accepted.
                result = double.Parse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.Integer, formatProvider);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            result = 0;
            return false;
        }

        public static bool Byte_TryParse(string value, System.Globalization.NumberStyles numberStyles, System.IFormatProvider formatProvider, out byte result)
        {
            try
            {
                // Values outside 0 to 255 raise OverflowException and give false with result 0.
                result = byte.Parse(value, numberStyles, formatProvider);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            result = 0;
            return false;
        }

        public static bool Int32_TryParse(string value, System.Globalization.NumberStyles numberStyles, System.IFormatProvider formatProvider, out int result)
        {
            try
            {
                // The caller's numberStyles decides which forms are accepted, for example hex
                // digits with NumberStyles.AllowHexSpecifier.
                result = int.Parse(value, numberStyles, formatProvider);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            result = 0;
            return false;
        }

        public static bool Int32_TryParse(string value, System.IFormatProvider formatProvider, out int result)
        {
            try
            {
                result = int.Parse(value, System.Globalization.NumberStyles.Integer, formatProvider);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            result = 0;
            return false;
        }

        public static bool Int32_TryParse(string value, out int result)
        {
            try
            {
                // Int32.Parse without a provider uses the current culture and
                // NumberStyles.Integer.
                result = Int32.Parse(value);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            result = 0;
            return false;
        }

        public static bool Long_TryParse(string value, System.IFormatProvider formatProvider, out long result)
        {
            try
            {
                // Integer style accepts white space and a leading sign but no thousands separators
                // or decimal point.
                result = long.Parse(value, System.Globalization.NumberStyles.Integer, formatProvider);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            result = 0;
            return false;
        }

        public static bool Bool_TryParse(string value, out bool result)
        {
            try
            {
                // bool.Parse accepts "True" or "False" in any casing, with surrounding white
                // space.
                result = bool.Parse(value);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            result = false;
            return false;
        }

        public static bool Enum_TryParse<T>(string value, out T result)
        {
            try
            {
                // The name is matched ignoring case. ArgumentException covers an unknown name, an
                // empty string and a T that is not an enum, and each gives false with default(T).
                result = (T)Enum.Parse(typeof(T), value, true);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            catch (ArgumentException)
            {
            }
            result = default(T);
            return false;
        }

        public static string ToUpperInvariant(this string value)
        {
            // The invariant culture makes the result independent of the thread's culture; for
            // example, Turkish rules would map 'i' to a dotted capital.
            return value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static char ToUpperInvariant(this char value)
        {
            return Char.ToUpper(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Folds the components left to right. A rooted later component replaces everything
        /// combined before it, as Path.Combine does.
        /// </summary>
        public static string Path_Combine(string firstComponent, string secondComponent, params string[] otherComponents)
        {
            string result = System.IO.Path.Combine(firstComponent, secondComponent);
            foreach (string p in otherComponents)
            {
                result = System.IO.Path.Combine(result, p);
            }
            return result;
        }

        public static void File_WriteAllText(string path, string text)
        {
            // File.CreateText replaces an existing file. Disposing the writer flushes the text
            // before the method returns.
            using (System.IO.StreamWriter writer = System.IO.File.CreateText(path))
            {
                writer.Write(text);
            }
        }
        public static string File_ReadAllText(string path)
        {
            using (System.IO.StreamReader reader = System.IO.File.OpenText(path))
            {
                return reader.ReadToEnd();
            }
        }

        public static bool String_IsNullOrWhiteSpace(string value)
        {
            // Trim removes white space at both ends, so "  " trims to "" and gives true.
            return   string.IsNullOrEmpty(value) || string.IsNullOrEmpty(value.Trim());
        }
    }
}
