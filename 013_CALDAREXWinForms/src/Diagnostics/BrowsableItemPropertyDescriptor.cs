/*
 * Exposes one BrowsableItem as a property of a BrowsableAdapter. Nested items appear as a new
 * BrowsableAdapter, which the grid can expand; leaf items appear as strings. Edits are converted
 * back to the item's existing data type.
 */
using System;
using System.ComponentModel;

namespace CALDAREX.WinForms.Diagnostics
{
    internal class BrowsableItemPropertyDescriptor : PropertyDescriptor
    {
        private BrowsableItem item;

        public BrowsableItemPropertyDescriptor(BrowsableItem item, Attribute[] attributes)
            : base(item.Name, attributes)
        {
            this.item = item;
        }

        public override Type ComponentType { get { return null; } }

        public override bool IsReadOnly
        {
            get { return item.IsReadOnly; }
        }

        /// <summary>
        /// Leaf values are always handled as strings, matching what GetValue returns.
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                if (item.HasChildren)
                    return typeof(BrowsableAdapter);

                return item.ScalarValue.ToString().GetType();
            }
        }

        public override bool IsBrowsable
        {
            get { return true; }
        }

        public override string Name
        {
            get
            {
                return item.Name;
            }
        }

        public override string Category
        {
            get
            {
                return item.Category;
            }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Creates a new adapter on every read of a nested item; for leaf floats the size rule is
        /// the same as the converter's, so 0.05 keeps its full text and 12.3456789 becomes
        /// "12.3457".
        /// </summary>
        public override object GetValue(object component)
        {
            if (item.HasChildren)
                return new BrowsableAdapter(item);

            Peldetro.PeldetroVariant val = item.ScalarValue;
            bool fl = Peldetro.PeldetroDataType_Help.IsFloatingPoint(val.DataType);
            if(fl && Math.Abs(val.ToDouble()) > 0.1)
                return val.ToDouble().ToString("G6");

            return item.ScalarValue.ToString();
        }

        public override void ResetValue(object component)
        {

        }

        public override void SetValue(object component, object value)
        {
            if (item.HasChildren)
                return; //nope

            Peldetro.PeldetroVariant val = item.ScalarValue;
            // The typed text is turned into a string variant and then converted to the item's
            // current data type, so the stored type never changes.
            Peldetro.PeldetroVariant nval = Peldetro.PeldetroVariant.FromT<string>(value.ToString()).ChangeType(val.DataType);
            item.ScalarValue = nval;
            return;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }
}
