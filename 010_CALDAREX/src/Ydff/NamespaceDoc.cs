namespace CALDAREX.Ydff
{
	/// <summary>
	/// Data File Format (YDFF) namespace provides classes for manipulating binary data-files.
	/// There two main categories of YDFF classes (in this namespace); writing and reading.
	/// </summary>
	class NamespaceDoc
	{
	}
}
