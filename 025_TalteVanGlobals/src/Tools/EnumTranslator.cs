using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TalteVan.Globals.Tools
{
    /// <summary>
    /// Translates any enum value through the Translate extension method written for its type
    /// (a public static Translate(this TheEnum) in the enum's own assembly), or DefaultTranslate
    /// where the type has none.
    /// </summary>
    public static class EnumTranslator
    {
        private static readonly Dictionary<Type, MethodInfo> TranslateMethods = new Dictionary<Type, MethodInfo>();

        public static string Translate(Enum value)
        {
            var method = GetTranslateMethod(value.GetType());
            return method != null ? (string)method.Invoke(null, new object[] { value }) : value.DefaultTranslate();
        }

        public static T[] GetEnumValues<T>()
        {
            return GlobalUtilities.EnumGetValues<T>();
        }

        private static MethodInfo GetTranslateMethod(Type enumType)
        {
            lock (TranslateMethods)
            {
                if (!TranslateMethods.TryGetValue(enumType, out var method))
                {
                    method = enumType.Assembly.GetTypes()
                        .Where(t => t.IsClass && t.IsAbstract && t.IsSealed)
                        .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                        .FirstOrDefault(m => m.Name == "Translate" && m.ReturnType == typeof(string)
                                             && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == enumType);
                    TranslateMethods.Add(enumType, method);
                }
                return method;
            }
        }
    }
}
