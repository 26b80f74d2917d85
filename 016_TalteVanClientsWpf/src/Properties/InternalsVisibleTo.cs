using System.Runtime.CompilerServices;

// The exporters that are internal (Agila) are tested through tests/TalteVan.RSQ.Tests.
[assembly: InternalsVisibleTo("TalteVan.RSQ.Tests")]
