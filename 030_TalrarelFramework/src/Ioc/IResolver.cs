using Unity.Resolution;
using Talrarel.Globals.Persistence;

namespace Talrarel.Framework.Ioc
{
	/// <summary>
	/// Describes a class that can be resolved via an instance of a <code>IUnityContainer</code>.
	/// </summary>
	public interface IResolver
	{
		// Summary:
		//     Resolve an instance of the requested type from the container.
		//
		// Parameters:
		//   type:
		//     System.Type of object to get from the container.
		//
		//   resolverOverrides:
		//     Any overrides for the resolve call.
		//
		// Returns:
		//     The retrieved object.
		object Resolve(System.Type type, params ResolverOverride[] resolverOverrides);
		
		// Summary:
		//     Resolve an instance of the requested type from the container.
		//
		// Parameters:
		//   type:
		//     System.Type of object to get from the container.
		//
		//   resolverOverrides:
		//     Any overrides for the resolve call.
		//
		// Returns:
		//     The retrieved object.
		object Resolve(System.Type type, PropertyBag serializationInfo, params ResolverOverride[] resolverOverrides);

		// Summary:
		//     Resolve an instance of the requested type from the container.
		//
		// Parameters:
		//   type:
		//     System.Type of object to get from the container.
		//
		//   resolverOverrides:
		//     Any overrides for the resolve call.
		//
		// Returns:
		//     The retrieved object.
		object TryResolve(System.Type type, params ResolverOverride[] resolverOverrides);

		// Summary:
		//     Resolve an instance of the requested type from the container.
		//
		// Parameters:
		//   type:
		//     System.Type of object to get from the container.
		//
		//   resolverOverrides:
		//     Any overrides for the resolve call.
		//
		// Returns:
		//     The retrieved object.
		object TryResolve(System.Type type, PropertyBag serializationInfo, params ResolverOverride[] resolverOverrides);

		// Summary:
		//     Resolve an instance of the requested type from the container.
		//
		// Type parameters:
		//   T:
		//     System.Type of object to get from the container.
		//
		// Parameters:
		//   resolverOverrides:
		//     Any overrides for the resolve call.
		//
		// Returns:
		//     The retrieved object.
		T Resolve<T>(params ResolverOverride[] resolverOverrides);

		// Summary:
		//     Resolve an instance of the requested type from the container.
		//
		// Type parameters:
		//   T:
		//     System.Type of object to get from the container.
		//
		// Parameters:
		//   resolverOverrides:
		//     Any overrides for the resolve call.
		//
		// Returns:
		//     The retrieved object.
		T Resolve<T>(PropertyBag serializationInfo, params ResolverOverride[] resolverOverrides);

		/// <summary>
		/// Attempt to resolve a type from the container.  If the type is
		/// not registered, the current instance is returned.
		/// </summary>
		/// <param name="genericType">A generic type.</param>
		/// <param name="genericParameter">The type desired for the generic type parameter in genericType.</param>
		/// <param name="resolverOverrides">Any overrides for the resolve call.</param>
		/// <returns>The retrieved object, or an instance of genericType with the generic parameter genericParameter.</returns>
		object ResolveConcreteImplementation(System.Type genericType, System.Type genericParameter, params ResolverOverride[] resolverOverrides);

		/// <summary>
		/// Attempt to resolve a type from the container.  If the type is
		/// not registered, the current instance is returned.
		/// </summary>
		/// <param name="genericType">A generic type.</param>
		/// <param name="genericParameter">The type desired for the generic type parameter in genericType.</param>
		/// <param name="resolverOverrides">Any overrides for the resolve call.</param>
		/// <returns>The retrieved object, or an instance of genericType with the generic parameter genericParameter.</returns>
		object TryResolveConcreteImplementation(System.Type genericType, System.Type genericParameter, params ResolverOverride[] resolverOverrides);
	}
}
