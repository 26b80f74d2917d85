using Components3;


namespace Taltevan.C3
{
	/// <summary>
	/// Declares no members; only the type name exists.
	/// </summary>
	public class RealtimeSessionOld
	{
	}
}
