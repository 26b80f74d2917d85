using System.Reflection;
[assembly: AssemblyTitle("TalteVan.TestingLibs.WinCe")]
[assembly: AssemblyVersion("1.6.3.0")]
