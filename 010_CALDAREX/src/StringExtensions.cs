namespace CALDAREX
{
    using System;

    /// <summary>
    ///  This static class defines StringExtensons that are common to C4 assemblies
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Compares a string with a match-string which may contain wild cards.
        /// </summary>
        /// <remarks>
        /// Use this as a lighter-weight alternative to Regex
        /// </remarks>
        /// <param name="s"> incoming string to be compared </param>
        /// <param name="match">the match string (wildcards allowed).</param>
        /// <returns>true if the string matches</returns>
        /// <example>
        /// <code>
        /// if (myFilePath.Match("*cfg*")) {  Ds.Debug.Print("Filepath has the word 'cfg' in it"); }
        /// </code>
        /// </example>
        public static bool Match(this string s, string match)
        {
            // Only the first and last '*' are considered; a '*' in the middle of a pattern like
            // "a*b*c" is compared as a literal character. '?' has no special meaning.
            int asteriskAt = match.IndexOf('*');

            // if we don't have a '*', then use a strict equal comparison
            if (asteriskAt < 0)
            {
                // With no wildcard this is a whole-string comparison, ordinal and ignoring case.
                return string.Compare(s, match, StringComparison.OrdinalIgnoreCase) == 0;
            }

            // if we're a single '*' character we'll skip the overhead of doing
            // work and just return true
            if ((asteriskAt == 0) && (match.Length == 1))
            {
                return true;
            }

            bool isMatch;

            // Check for the "*" to be at the start of the match.  If it's at the start
            // of the match then we'll just ensure that the remainder of the match-string
            // matches the end of the word.  Our second test is checking to see if we're a (*abc*) substring-matching-case
            if (asteriskAt == 0)
            {
                int secondAsteriskAt = match.LastIndexOf('*');
                // Only applies when both the first and the last character are '*'. A lone "*" has
                // already returned, so the Substring length below is at least 0; "**" reduces to
                // an empty search, which matches any string.
                if (secondAsteriskAt == (match.Length - 1))
                {
                    // strip the asterisks and do a simple contain check
                    match = match.Substring(1, match.Length - 2);
                    return s.IndexOf(match, StringComparison.OrdinalIgnoreCase) >= 0;
                }
                else
                {
                    // A pattern such as "*abc" matches a string ending in "abc".
                    return s.EndsWith(match.Substring(1 + asteriskAt), StringComparison.OrdinalIgnoreCase);
                }
            }

            if (asteriskAt == (match.Length - 1))
            {
                // A pattern such as "abc*" matches a string starting in "abc".
                return s.StartsWith(match.Substring(0, asteriskAt), StringComparison.OrdinalIgnoreCase);
            }

            // If we have gotten to this point we're now in the position where we have xxx*yyy
            // To do this comparison we're going to see if we have both a start-on-zero for
            // 'xxx' and a end-as-last for the 'yyy' side of the string.

            isMatch = s.StartsWith(match.Substring(0, asteriskAt), StringComparison.OrdinalIgnoreCase);
            if (!isMatch)
            {
                // short-circuit so we don't do unnecessary string comparisions
                return false;
            }

            // The prefix and suffix are checked separately, so they may overlap. "ab*ba" matches
            // "aba".
            isMatch = s.EndsWith(match.Substring(1 + asteriskAt), StringComparison.OrdinalIgnoreCase);

            return isMatch;
        }

        /// <summary>Removes surrounding quotes from anystring which was just parsed with the Win32SystemServices's CommandLineToArgv member.  This Win32API call doesn't remove quotes from processed string.  This array indexer provides the command-line
        /// string with quotes removed.
        /// Suggested Usage:
        /// Get the current process by a call to:
        /// <code>
        /// Process proc  = Process.GetCurrentProcess();
        /// then, iterate through these parsed command-line args:
        /// foreach (String arg in Win32SystemServices.CommandLineToArgv(proc.MainModule.FileName))
        /// if (arg.RemoveQuotes()=="/newheap") .....
        /// </code>
        /// </summary>
        /// <param name="s"> A string to be compared with a command-line argument which
        /// may have been quoted, or not		</param>
        /// <param name="quoteChar"> The character used as the quote character.
        /// This defaults to double-quote which is correct for arguments passed to a C-run-time started process.
        /// Command interpreters, like cmd.exe, may use a different quote character.</param>
        /// <returns> A string with the first and last characters stripped if both are quotes</returns>
        /// <remarks>
        /// This only removes surrounding quotes from command line args since there is no
        /// single and accepted set of chatacters that can be used elsewhere to represent quotes
        /// Methods that looks at commond-line arguments may just use the second form below,
        /// and compare strings using String.Compare, or simple a == b
        /// Other methods which look at command-line args which containt quoted strings will need
        /// to remove those quotes where they occur.
        /// 
        /// Typical Usage in a comparison of command-line args:
        /// <code>
        /// foreach (String arg in Win32SystemServices::CommandLineToArgv(proc.MainModule.FileName))
        /// {
        /// if (System.String::Compare(arg->RemoveQuotes(), "/newheap") == 0) {... </code> or
        /// 
        /// <code>
        /// foreach (String arg in Environment.CommandLine.Split(' ')) {
        /// if (arg->RemoveQuotes() == "/newheap") ...} </code>
        /// </remarks>
        public static string RemoveQuotes(this string s, char quoteChar = '\"')
        {
            int len = s.Length;

            // Strings of length 0 or 1 cannot hold a pair of quotes, so they are returned
            // unchanged; a lone quote is therefore kept.
            if (len < 2)
            {
                // either an empty string, a single non-quote char, or a quote char all by itself - all fall-through
                return s;
            }

            if ((s[0] == quoteChar) && (s[s.Length - 1] == quoteChar))
            {
                // Only one pair is removed, so "\"\"x\"\"" becomes "\"x\"".
                return s.Substring(1, len - 2);
            }

            return s;
        }
    }
}
