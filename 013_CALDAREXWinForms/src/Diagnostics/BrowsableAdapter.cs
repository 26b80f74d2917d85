/*
 * Lets a PropertyGrid show a BrowsableItem tree. BrowsableAdapter acts as the custom type
 * descriptor: it hands out one BrowsableItemPropertyDescriptor for each visible child, and most
 * other descriptor queries go to TypeDescriptor for the wrapped item. BrowsableAdapterConverter
 * makes the adapter expandable and writes its leaf children as a one-line summary. Children whose
 * names start with "spare", in any case, are left out of both the property list and the summary.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

namespace CALDAREX.WinForms.Diagnostics
{
    /// <summary>
    /// The converter makes nested items expandable in the grid and gives them their summary text.
    /// </summary>
    [TypeConverter(typeof(BrowsableAdapterConverter))]
    internal class BrowsableAdapter : ICustomTypeDescriptor
    {
        BrowsableItem item; 

        public BrowsableAdapter(BrowsableItem item)
        {
            this.item = item;
        }

        public BrowsableItem Item
        {
            get { return item; }
        }

        public bool AutoCategories { get; set; }

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Passing true as the last argument makes TypeDescriptor read the item's own metadata
        /// instead of calling back into this custom descriptor.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(item, true); }
        string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(item, true); }
        string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(item, true); }
        TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(item, true); }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(item, true); }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(item, true); }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            // Leaf items ask for the editor of a string, matching the string values the property
            // descriptor exposes.
            if (item.HasChildren)
                return TypeDescriptor.GetEditor(item, editorBaseType, true);
            return TypeDescriptor.GetEditor(item.ScalarValue.ToString(), editorBaseType, true);
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(item, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(item, attributes, true); }

        /// <summary>
        /// Adds every child of a nested item as a flat property, grouped under a category named
        /// after that item; these descriptors get no attributes.
        /// </summary>
        void ExpandNodeAsCategory(List<BrowsableItemPropertyDescriptor> list, BrowsableItem item)
        {
            foreach( BrowsableItem child in item.EnumChildren())
            {
                child.Category = item.Name;
                list.Add(new BrowsableItemPropertyDescriptor(child, null));
            }
        }

        /// <summary>
        /// Builds the grid's property list from the wrapped item's children; an item with no
        /// children gives an empty list.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() {
            List<BrowsableItemPropertyDescriptor> list = new List<BrowsableItemPropertyDescriptor>();
            Attribute[] attributes = new Attribute[] { new ReadOnlyAttribute(false) };

            if(item.HasChildren)
            {
                var childs = item.EnumChildren();
                bool ac = AutoCategories;

                foreach (BrowsableItem child in childs)
                {
                    if (child.Name.StartsWith("spare", StringComparison.OrdinalIgnoreCase))
                        continue;

                    // With AutoCategories on and no category set, a leaf child is grouped under
                    // this item's name, and a nested child is flattened into its own category
                    // instead of being shown as an expandable node.
                    if (ac && child.Category == "")
                    {
                        if (!child.HasChildren)
                            child.Category = item.Name;
                        else
                        {
                            ExpandNodeAsCategory(list, child);
                            continue;
                        }

                    }

                    list.Add(new BrowsableItemPropertyDescriptor(child, attributes));
                }
            }

            return new PropertyDescriptorCollection(list.ToArray());
        }

        /// <summary>
        /// The attribute filter is ignored; the same list is returned either way.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) 
        {
            return ((ICustomTypeDescriptor)this).GetProperties();
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this.item; }
        #endregion
    }

    public class BrowsableAdapterConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// For string conversion, builds "name=value " pairs from the leaf children, such as "x=1.5
        /// y=2 ".
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            //turn the total list into a single line for display
            if (destinationType == typeof(string))
            {
                BrowsableAdapter thisBA = (BrowsableAdapter)value;
                StringBuilder sb = new StringBuilder();

                foreach (var child in thisBA.Item.EnumChildren())
                {
                    if (child.Name.StartsWith("spare", StringComparison.OrdinalIgnoreCase))
                        continue;

                    // One nested child (not counting "spare" ones) cancels the summary, and an
                    // empty string is returned.
                    if (child.HasChildren)
                    {
                        sb = null;
                        break;
                    }

                    Peldetro.PeldetroVariant val = child.ScalarValue;
                    string tmp = val.ToString();
                    // Floating-point values whose size is above 0.1 are shortened to six
                    // significant digits (3.14159265 becomes "3.14159"); smaller values keep the
                    // variant's own text.
                    if (Peldetro.PeldetroDataType_Help.IsFloatingPoint(val.DataType) && Math.Abs(val.ToDouble()) > 0.1)
                        tmp = val.ToDouble().ToString("G6");
                    sb.Append(child.Name + "=" + tmp.ToString() + " ");
                }
                if (sb == null)
                    return "";

                return sb.ToString();

            }//end if value string

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
