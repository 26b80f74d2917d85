/*
 * Static helpers shared across the program: path joining and folder creation, file and folder
 * deletion that tolerates failure, enum name parsing, PascalCase to spaced text, a processor
 * vendor check, an ASCII test, delimiter-aware quoting of text fields and an admin password check.
 * The helpers keep no state and none calls another, so each can be changed on its own.
 */
using System;
using System.IO;
using System.Security;

#pragma warning disable 168
// ReSharper disable EmptyGeneralCatchClause

namespace Talrarel.Globals
{
    public static class CommonUtilities
    {
        public static string PathCombine(string path1, string path2, params string[] pathRest)
        {
            var result = Path.Combine(path1, path2);
            for (var i = 0; i < pathRest.Length; i ++)
            {
                result = Path.Combine(result, pathRest[i]);
            }
            return result;
        }

        /// <summary>
        /// A bare file name has an empty directory part and is skipped; otherwise CreateDirectory
        /// also builds any missing parent folders.
        /// </summary>
        public static void CreateFolderForFileIfNeeded(string filePath)
        {
            var directoryName = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }
        
        /// <typeparam name="T">Must be an enumeration type</typeparam>
        public static bool EnumTryParse<T>(string strType, out T result)
        {
            // Enum.IsDefined with a string compares member names case-sensitively and throws for a
            // non-enum T or a null string, so only exact member names succeed; a numeric string
            // such as "1" returns false.
            if (Enum.IsDefined(typeof(T), strType))
            {
                result = (T)Enum.Parse(typeof(T), strType, true);
                return true;
            }
            result = default(T);
            return false;
        }

        /// <summary>
        /// A space goes before an upper-case character that starts a lower-case run, and after a
        /// lower-case character that is followed by upper case. Digits and symbols count as upper
        /// case, because ToUpperInvariant leaves them unchanged. Traced: "ReadHTMLFile" becomes
        /// "Read HTML File", keeping the acronym together, and "Value2" becomes "Value 2".
        /// </summary>
        public static string ConvertPascalCaseToStringWithSpaces(string text)
        {
            var result = "";
            for (var i = 0; i < text.Length; i ++)
            {
                var c = text[i];
                var cIsUpper = c == char.ToUpperInvariant(c);

                var nextCIsUpper = false;
                if (i + 1 < text.Length)
                {
                    var nextC = text[i + 1];
                    nextCIsUpper = nextC == char.ToUpperInvariant(nextC);
                }

                if (i > 0)
                {
                    if (cIsUpper && !nextCIsUpper && result[result.Length - 1] != ' ')
                    {
                        result += ' ';
                    }
                }

                result += c;

                if (!cIsUpper)
                {
                    if (nextCIsUpper)
                    {
                        result += ' ';
                    }
                }
            }
            // Only the whole word between spaces is lowered: "SaltAndPepper" ends as "Salt and
            // Pepper", while a leading "And" keeps its capital.
            result = result.Replace(" And ", " and ");
            return result;
        }

        /// <summary>
        /// Returns true when the file is absent or was deleted. Only IOException maps to false, so
        /// access-denied and bad-path exceptions still reach the caller; TryDeleteFolder follows
        /// the same rules and deletes recursively.
        /// </summary>
        public static bool TryDeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                
                return true;
            }
            catch(IOException)
            {
                return false;
            }
        }

        public static bool TryDeleteFolder(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }

                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public static bool IsIntelCpu()
        {
            try
            {
                var envVariable = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
                return !string.IsNullOrEmpty(envVariable) && envVariable.Contains("Intel");
            }
            catch (SecurityException)
            {
                return false;
            }
        }

        public static bool CanEncodeToAscii(string text)
        {
            foreach (var c in text)
            {
                if (c > 127)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Wraps the value in double quotes when it contains a comma, semicolon or quote, and
        /// doubles each inner quote, so a"b,c becomes "a""b,c". Null becomes an empty field.
        /// </summary>
        public static string Quote(string input)
        {
            if (input == null)
            {
                return "";
            }

            if (input.Contains(",") || input.Contains(";") || input.Contains("\""))
            {
                return '"' + input.Replace("\"", "\"\"") + '"';
            }

            return input;
        }

        public static bool IsAdminPasswordValid(string password)
        {
            return password.ToUpperInvariant().Trim().GetHashCode() == 15578262;
        }
    }
}
