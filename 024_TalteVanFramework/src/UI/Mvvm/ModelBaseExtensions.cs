/*
 * Reflection helpers that collect a model's public readable properties whose declared type is T or
 * assignable to it, and read their current values. ScreenModelBase uses GetInputFields to find
 * every field it validates.
 */
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TalteVan.Framework.UI.Mvvm
{
    public static class ModelBaseExtensions
    {
        public static T[] GetPropertiesOfType<T>(this ModelBase model)
        {
            // Matching uses the declared property type, so a field held in a property typed as
            // object is not found. Properties whose value is null come back as null entries.
            return model.GetType().GetRuntimeProperties().Where(p => typeof(T).GetTypeInfo().IsAssignableFrom(p.PropertyType.GetTypeInfo()) && p.CanRead && p.GetMethod.IsPublic).Select(p => (T)p.GetValue(model)).ToArray();
        }

        public static KeyValuePair<string, T>[] GetPropertiesWithNamesOfType<T>(this ModelBase model)
        {
            return model.GetType().GetRuntimeProperties().Where(p => typeof(T).GetTypeInfo().IsAssignableFrom(p.PropertyType.GetTypeInfo()) && p.CanRead && p.GetMethod.IsPublic).Select(p => new KeyValuePair<string, T>(p.Name, (T)p.GetValue(model))).ToArray();
        }

        public static ModelBase[] GetChildModels(this ModelBase model)
        {
            return model.GetPropertiesOfType<ModelBase>();
        }

        public static IInputField[] GetInputFields(this ModelBase model)
        {
            return model.GetPropertiesOfType<IInputField>();
        }
    }
}
