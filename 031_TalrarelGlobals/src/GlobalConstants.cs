using System;

namespace Talrarel.Globals
{
    public static class GlobalConstants
    {
        /// <summary>
        /// The folder the program runs from, ending with a separator (file names are appended to
        /// it directly).
        /// </summary>
        public static readonly string MainApplicationExeFolder = AppDomain.CurrentDomain.BaseDirectory;
    }
}
