namespace CALDAREX.Ycp
{
	/// <summary>
	/// This namespace contains the YCP protocol level classes. Most of these are marked 'internal', which means
	/// they are for internal use only and not recommended for casual use.
	/// 
	/// Interesting classes for end-users are YcpMaster (general comm functions), YcpConfigIo and
	/// TalteVanConfigIo (load/store config from/to file).
	/// 
	/// </summary>
	internal class NamespaceDoc
	{}
}
