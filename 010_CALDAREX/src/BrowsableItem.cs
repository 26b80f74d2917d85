using System;
using CALDAREX.Peldetro;
using CALDAREX.Collections;

namespace CALDAREX
{
    /// <summary>
    /// Defines the name of objects which can appear in browsable lists.
    /// </summary>
    public interface INamedObject
    {
        string Name { get; }
    }

    /// <summary>
    /// A child is addressed by index, and value goes to the item that index selects.
    /// </summary>
    public interface IBrowsable
    {
        // Used by the browsing engine to enumerate available children of a item (PELDETRO Structure's members, ...)
        void EnumChildren(BrowsableItem parent);

        // used by the browsing engine far overloaded items (such as PeldetroStructureItem) to set a value. (1st arg - PeldetroStructureItem; 2nd arg - a value).
        void SetChildValue(PeldetroVariant index, PeldetroVariant value);
    }

    public interface IStatusHandler
    {
        // Use these handlers when a user interface needs to display a status/progress bar (such as StatusHandlerPanel)
        void StartOperation(string name);
        void Progress(int current, int total);
        void Done(bool success);
        void StatusMessage(string message);

        /// <summary>
        /// Handlers receive the errors raised while an operation runs.
        /// </summary>
        ErrorHandler ErrorHandler { get; }
        /// <summary>
        /// When this handle is signalled, the operation in progress is expected to stop.
        /// </summary>
        System.Threading.WaitHandle AbortEvent { get; }
    }

    public delegate void ErrorHandler(ErrorInfo errorInfo);

    /// <summary>
    /// One entry of a browsable list: either a node, whose children the browsed object lists
    /// through Value and Node, or a leaf holding a scalar value.
    /// </summary>
    public class BrowsableItem
    {
        private IBrowsable obj;
        private BrowsableItem parent;
        private PeldetroVariant index;
        private PeldetroVariant scalarValue;
        private System.Collections.Generic.List<BrowsableItem> children;

        public BrowsableItem(string name, IBrowsable obj, bool isReadOnly)
        {
            Name = name;
            Category = "";
            IsReadOnly = isReadOnly;
            this.obj = obj;
        }

        public string Name { get; private set; }
        public string Category { get; set; }
        public bool IsReadOnly { get; private set; }
        public bool HasChildren { get { return obj != null; } }

        /// <summary>
        /// Setting it hands the value to the parent object under the index the item was listed
        /// with.
        /// </summary>
        public PeldetroVariant ScalarValue
        {
            get { return scalarValue; }
            set
            {
                parent.obj.SetChildValue(index, value);
                scalarValue = value;
            }
        }

        public System.Collections.Generic.List<BrowsableItem> EnumChildren()
        {
            children = new System.Collections.Generic.List<BrowsableItem>();
            if (obj != null)
                obj.EnumChildren(this);
            return children;
        }

        public void Value(string name, PeldetroVariant index, PeldetroVariant value, string category)
        {
            children.Add(new BrowsableItem(name, null, IsReadOnly) { parent = this, index = index, scalarValue = value, Category = category });
        }

        public void Node(string name, IBrowsable obj, string category, bool isReadOnly)
        {
            children.Add(new BrowsableItem(name, obj, IsReadOnly || isReadOnly) { parent = this, Category = category });
        }
    }

}
