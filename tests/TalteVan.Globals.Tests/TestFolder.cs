using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

// The libraries keep their state in static members, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalteVan.Globals.Tests
{
    /// <summary>
    /// Points the desktop folders (GlobalPaths) at a fresh folder before any test touches them,
    /// and formats with the invariant culture.
    /// </summary>
    public abstract class TestFolder
    {
        protected static readonly string Root = Path.Combine(Path.GetTempPath(), "TalteVanGlobalsTests-" + Guid.NewGuid().ToString("N"));

        static TestFolder()
        {
            Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", Root);
        }

        protected TestFolder()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }
    }
}
