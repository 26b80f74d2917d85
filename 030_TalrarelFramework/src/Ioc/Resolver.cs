/*
 * Wraps a Unity container behind IResolver and supports several kinds of lookup. There is plain
 * resolution, and resolution that hands a PropertyBag to the constructor. Try forms return null on
 * ResolutionFailedException. A search finds the single concrete class in an assembly that derives
 * from a given generic base closed over a given argument. The container is shared with the caller,
 * and this instance registers itself in it.
 */
using System;
using System.Linq;
using Unity;
using Unity.Resolution;
using Talrarel.Globals.Persistence;

namespace Talrarel.Framework.Ioc
{
    [Component(Lifestyle.Singleton, typeof(IResolver))]
    internal class Resolver : IResolver
    {
        private readonly IUnityContainer _unityContainer;
        public Resolver(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
            // Registering itself means any later resolution of IResolver from this container
            // returns this same object.
            _unityContainer.RegisterInstance<IResolver>(this);
        }

        public object Resolve(Type type, params ResolverOverride[] resolverOverrides)
        {
            return _unityContainer.Resolve(type, resolverOverrides);
        }

        public object Resolve(Type type,  PropertyBag serializationInfo, params ResolverOverride[] resolverOverrides)
        {
            return _unityContainer.Resolve(type, AddSerializationInfoToResolverOverrides(serializationInfo, resolverOverrides));
        }

        public object TryResolve(Type type, params ResolverOverride[] resolverOverrides)
        {
            try
            {
                return Resolve(type, resolverOverrides);
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }

        public object TryResolve(Type type,  PropertyBag serializationInfo, params ResolverOverride[] resolverOverrides)
        {
            try
            {
                return Resolve(type, AddSerializationInfoToResolverOverrides(serializationInfo, resolverOverrides));
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }

        public T Resolve<T>(params ResolverOverride[] resolverOverrides)
        {
            return _unityContainer.Resolve<T>(resolverOverrides);
        }

        public T Resolve<T>(PropertyBag serializationInfo, params ResolverOverride[] resolverOverrides)
        {
            return _unityContainer.Resolve<T>(AddSerializationInfoToResolverOverrides(serializationInfo, resolverOverrides));
        }

        /// <summary>
        /// Scans only the assembly that defines genericParameter, skips abstract and generic
        /// classes, and requires exactly one match. Example: with genericType Repository&lt;&gt;
        /// and genericParameter Order, a class OrderRepository : Repository&lt;Order&gt; in Order's
        /// assembly matches. A second such class throws "Multiple matches found", and none throws
        /// "No matches found".
        /// </summary>
        public object ResolveConcreteImplementation(Type genericType, Type genericParameter, params ResolverOverride[] resolverOverrides)
        {
            if (!genericType.IsGenericType)
            {
                // IsGenericType is also true for open definitions such as Repository<>, which is
                // the form the comparison below expects. This ArgumentException is not caught by
                // TryResolveConcreteImplementation.
                throw new ArgumentException("Not a generic type.");
            }
            var assembly = genericParameter.Assembly;
            Type matchType = null;
            var concreteTypes = assembly.GetTypes();
            foreach (var concreteType in concreteTypes)
            {
                if (concreteType.IsAbstract || concreteType.IsGenericType) continue;
                if (IsConcreteImplementationOfGenericType(genericType, genericParameter, concreteType))
                {
                    if (matchType != null)
                    {
                        throw new ResolutionFailedException(genericType, null, "Multiple matches found.", new ArgumentException("Multiple matches found."));
                    }
                    matchType = concreteType;
                }
            }
            if (matchType == null)
            {
                throw new ResolutionFailedException(genericType, null, "No matches found.", new ArgumentException("No matches found."));
            }
            return Resolve(matchType, resolverOverrides);
        }

        public object TryResolveConcreteImplementation(Type genericType, Type genericParameter, params ResolverOverride[] resolverOverrides)
        {
            try
            {
                return ResolveConcreteImplementation(genericType, genericParameter, resolverOverrides);
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }

        /// <summary>
        /// Walks the base-class chain from typeToCheck up to object, comparing generic definitions;
        /// interfaces are not examined. The first ancestor whose definition equals genericType
        /// decides the result. It matches only when it has a single type argument equal to
        /// genericParameter.
        /// </summary>
        private static bool IsConcreteImplementationOfGenericType(Type genericType, Type genericParameter, Type typeToCheck)
        {
            for (; typeToCheck != typeof(object); typeToCheck = typeToCheck.BaseType)
            {
                var currentType = typeToCheck.IsGenericType ? typeToCheck.GetGenericTypeDefinition() : typeToCheck;
                if (genericType == currentType)
                {
                    var genericTypeArguments = typeToCheck.GetGenericArguments();
                    return genericTypeArguments.Length == 1 && genericTypeArguments[0] == genericParameter;
                }
            }
            return false;
        }
        /// <summary>
        /// Puts a ParameterOverride named serializationInfo first, followed by the caller's
        /// overrides in their order. For two caller overrides the result has three entries. Any
        /// constructor parameter with that name receives the bag.
        /// </summary>
        private static ResolverOverride[] AddSerializationInfoToResolverOverrides(PropertyBag serializationInfo, ResolverOverride[] resolverOverrides)
        {
            var serializationInfoOverride = new ParameterOverride("serializationInfo", serializationInfo);
            return new[] { serializationInfoOverride }.Concat(resolverOverrides).ToArray();
        }
    }
}
