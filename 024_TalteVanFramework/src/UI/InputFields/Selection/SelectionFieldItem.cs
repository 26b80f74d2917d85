/*
 * Pairs a value with its display label. SelectionField finds the value by comparing labels.
 */
namespace TalteVan.Framework.UI.InputFields.Selection
{
    public class SelectionFieldItem<T>
    {
        public SelectionFieldItem(T value, string label)
        {
            Value = value;
            Label = label;
        }

        public T Value { get; }
        public string Label { get; }
    }
}
