/*
 * Declares a UI model contract whose only member is an IResolver.
 */
using Talrarel.Framework.Ioc;

namespace Talrarel.Framework.UI
{
	public interface IControlModel
	{
		IResolver Resolver { get; }
	}
}
