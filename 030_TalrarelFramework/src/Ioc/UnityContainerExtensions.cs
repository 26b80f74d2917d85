/*
 * Fills a Unity container from ComponentAttribute markings. RegisterAllApplicationComponents first
 * loads a fixed set of assemblies and every Talrarel.*.dll from the application folder. It then
 * passes each loaded assembly whose full name starts with an accepted prefix to
 * RegisterAssemblyComponents. That method reads the attribute on each type and registers the type
 * with a transient or container-controlled lifetime.
 */
using System;
using System.Linq;
using Unity;
using Unity.Lifetime;
using System.Reflection;
using Talrarel.Globals;
using System.IO;

namespace Talrarel.Framework.Ioc
{
    public static class UnityContainerExtensions
    {
        public static void RegisterAssemblyComponents(this UnityContainer container, Assembly assembly)
        {
            Type[] componentTypes;
            try
            {
                componentTypes = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                // Types whose base classes cannot be loaded (e.g. WPF views where no WPF is
                // installed) are skipped; the loadable ones are still registered.
                componentTypes = exception.Types.Where(t => t != null).ToArray();
            }
            foreach (Type componentType in componentTypes)
            {
                // ComponentAttribute is declared Inherited = false, so a class qualifies only
                // through its own attribute even though inherit is true here. AllowMultiple =
                // false keeps the count at zero or one.
                var attributes = componentType.GetCustomAttributes(typeof (ComponentAttribute), true);
                
                if (attributes.Length == 1)
                {
                    var componentAttribute = (ComponentAttribute)attributes[0];
                    if (componentAttribute != null)
                    {
                        if (!componentAttribute.RegisterAsTypes.Any())
                        {
                            // With no RegisterAsTypes the class is registered as itself. Any
                            // Lifestyle other than Transient gets a
                            // ContainerControlledLifetimeManager, giving one instance per
                            // container, while null leaves Unity's default transient behaviour.
                            container.RegisterType(
                                componentType,
                                componentAttribute.Lifestyle == Lifestyle.Transient ? null : new ContainerControlledLifetimeManager());
                        }
                        else
                        {
                            foreach (var registerAsType in componentAttribute.RegisterAsTypes)
                            {
                                // Each listed type must be a base class or interface of the
                                // component. The exception stops the whole scan, and mappings
                                // already made stay in the container. Example: Resolver's
                                // attribute maps IResolver to Resolver as a singleton.
                                if (!registerAsType.IsAssignableFrom(componentType))
                                {
                                    throw new InvalidCastException("Component type specification not correct.");
                                }
                                container.RegisterType(
                                    registerAsType,
                                    componentType,
                                    componentAttribute.Lifestyle == Lifestyle.Transient ? null : new ContainerControlledLifetimeManager());
                            }
                        }
                    }
                }
            }
        }

        public static void RegisterAllApplicationComponents(this UnityContainer container)
        {
            //explicitly load some specific assemblies
            var exePath = GlobalConstants.MainApplicationExeFolder;
            // exePath is joined directly to file names, so the folder value must end with a path
            // separator. Each of these assemblies is loaded only if its file exists.
            if (File.Exists(exePath + "IqFlowLib.dll"))
                Assembly.LoadFrom(exePath + "IqFlowLib.dll");
            if (File.Exists(exePath + "AxInterop.Components3.dll"))
                Assembly.LoadFrom(exePath + "AxInterop.Components3.dll");
            if (File.Exists(exePath + "Components3.dll"))
                Assembly.LoadFrom(exePath + "Components3.dll");
            if (File.Exists(exePath + "Interop.Components3.dll"))
                Assembly.LoadFrom(exePath + "Interop.Components3.dll");
            if (File.Exists(exePath + "TalteVan.C3.dll"))
                Assembly.LoadFrom(exePath + "TalteVan.C3.dll");
            
            // Loading must happen before GetAssemblies below, because that call lists only
            // assemblies already in the AppDomain.
            var frameworkFiles = Directory.GetFiles(exePath, "Talrarel.*.dll");
            foreach (var file in frameworkFiles)
            {
                Assembly.LoadFrom(file);
            }
            //register all components from the matching loaded assemblies
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                // Prefixes are compared case-insensitively. An already-loaded assembly with a
                // matching name is registered whether or not it came from the folder. No name can
                // start with two of these six prefixes.
                if (assembly.FullName != null && assembly.FullName.StartsWith("Talrarel.", StringComparison.OrdinalIgnoreCase))
                {
                    RegisterAssemblyComponents(container, assembly);
                }
                if (assembly.FullName != null && assembly.FullName.StartsWith("IqFlowLib", StringComparison.OrdinalIgnoreCase))
                {
                    RegisterAssemblyComponents(container, assembly);
                }
                if (assembly.FullName != null && assembly.FullName.StartsWith("AxInterop.Components3", StringComparison.OrdinalIgnoreCase))
                {
                    RegisterAssemblyComponents(container, assembly);
                }
                if (assembly.FullName != null && assembly.FullName.StartsWith("Components3", StringComparison.OrdinalIgnoreCase))
                {
                    RegisterAssemblyComponents(container, assembly);
                }
                if (assembly.FullName != null && assembly.FullName.StartsWith("Interop.Components3", StringComparison.OrdinalIgnoreCase))
                {
                    RegisterAssemblyComponents(container, assembly);
                }
                if (assembly.FullName != null && assembly.FullName.StartsWith("TalteVan.C3", StringComparison.OrdinalIgnoreCase))
                {
                    RegisterAssemblyComponents(container, assembly);
                }
            }
        }
    }
}
