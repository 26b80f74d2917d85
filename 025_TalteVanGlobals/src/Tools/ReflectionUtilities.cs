using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TalteVan.Globals.Tools
{
    public static class ReflectionUtilities
    {
        /// <summary>
        /// The loaded assemblies whose names start with "TalteVan.".
        /// </summary>
        public static IList<Assembly> GetTalteVanAssemblies()
        {
            return PlatformUtilities.GetLoadedAssemblies().Where(a => a.GetName().Name.StartsWith("TalteVan.", StringComparison.Ordinal)).ToArray();
        }

        /// <summary>
        /// Static classes are compiled as abstract and sealed.
        /// </summary>
        public static IList<Type> GetStaticClasses(IEnumerable<Assembly> assemblies)
        {
            return assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && t.IsAbstract && t.IsSealed).ToArray();
        }
    }
}
