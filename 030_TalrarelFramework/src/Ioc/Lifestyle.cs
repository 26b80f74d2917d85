namespace Talrarel.Framework.Ioc
{
	/// <summary>
	/// Lifetime choice for registered objects: one shared instance, or a new one each time.
	/// </summary>
	public enum Lifestyle
	{
		/// <summary>
		/// A singleton.
		/// </summary>
		Singleton,
		/// <summary>
		/// An instance.
		/// </summary>
		Transient,
	}
}
