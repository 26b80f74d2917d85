namespace CALDAREX.Systems
{
	/// <summary>
	/// This namespace contains helper classes for some combined hardware/firmware systems,
	/// refered to as 'products'.
	///
	///  On the 0-level (not here) there are protocol level classes. On this level, helper classes
	/// for operating with specific specific instruments and sensors are used
	/// </summary>
	internal class NamespaceDoc
	{}
}
