/*
 * Stores an object's assembly-qualified type name inside its PropertyBag so the object can later
 * be rebuilt from the bag alone, either by reflection or through an IResolver. Failures in the
 * strict variants surface as PersistenceException, and the Try variants turn that exception into
 * null.
 */
using System;
using System.Text;
using Talrarel.Globals.Persistence;

namespace Talrarel.Framework.Ioc
{
	public static class PropertyBagExtensions
	{
		private const string CSharpTypePropertyName = "CSHARP_TYPE";

		public static PropertyBag SerializeObjectWithTypeInfo(IPropertyBagSerializable serializableObject)
		{
			var serializationInfo = serializableObject.Serialize();
			// The type name is added to the same bag that Serialize returned, and the readers look
			// up this key to learn which type to build.
			serializationInfo.AddValue(CSharpTypePropertyName, serializableObject.GetType().AssemblyQualifiedName);
			return serializationInfo;
		}

		public static object DeserializeObjectWithTypeInfo(this PropertyBag serializationInfo)
		{
			try
			{
				var typeString = serializationInfo.GetString(CSharpTypePropertyName);
				var type = Type.GetType(typeString);
				// The type needs a public constructor that takes a PropertyBag. An unknown type
				// name makes Type.GetType return null, and the resulting failure is wrapped below.
				return Activator.CreateInstance(type,serializationInfo);
			}
			catch (PersistenceException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new PersistenceException("Resolution failed", exception);
			}
		}
		private static object ResolveObjectWithTypeInfo(this PropertyBag serializationInfo, IResolver resolver)
		{
			try
			{
				var typeString = serializationInfo.GetString(CSharpTypePropertyName);
				var type = Type.GetType(typeString);
				// The resolver hands the bag to the constructor parameter named serializationInfo.
				return resolver.Resolve(type, serializationInfo);
			}
			catch (PersistenceException)
			{
				throw;
			}
			catch (Unity.ResolutionFailedException exception)
			{
				throw new PersistenceException("Resolution failed", exception);
			}
			catch (Exception exception)
			{
				throw new PersistenceException("Resolution failed", exception);
			}
		}
		public static object TryDeserializeObjectWithTypeInfo(this PropertyBag serializationInfo)
		{
			try
			{
				return DeserializeObjectWithTypeInfo(serializationInfo);
			}
			catch (PersistenceException)
			{
				return null;
			}
		}
		public static object TryResolveObjectWithTypeInfo(this PropertyBag serializationInfo, IResolver resolver)
		{
			try
			{
				return ResolveObjectWithTypeInfo(serializationInfo, resolver);
			}
			catch (PersistenceException)
			{
				return null;
			}
		}
	}
}
