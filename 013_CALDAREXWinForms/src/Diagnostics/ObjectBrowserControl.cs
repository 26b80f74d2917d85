/*
 * Shows an object in a docked PropertyGrid after first turning known types into grid-friendly
 * objects. IBrowsable objects are wrapped in a BrowsableAdapter, and session, sensor, structure,
 * value and collection objects are turned into property tables by SensorInfoPropBuilder. Setting
 * SelectedObject prepares the object, expands the grid two levels and clears Modified; any edit in
 * the grid sets Modified and raises OnValueChanged. ReadOnly is read at the moment SelectedObject
 * is set, so it has to be set first.
 */
using System.Windows.Forms;
using CALDAREX.Peldetro;
using CALDAREX.Yss;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;

namespace CALDAREX.WinForms.Diagnostics
{
    public partial class ObjectBrowserControl : UserControl
    {
        object selectedObject;
        bool modified = false;
        /// <summary>
        /// Only passed to the value and collection table builders; the other branches do not read
        /// it.
        /// </summary>
        public bool ReadOnly { get; set; }

        public object SelectedObject
        {
            get { return selectedObject; }
            set
            {
                selectedObject = value;

                // The grid receives the prepared object, while the getter returns the original
                // one.
                propertyGrid.SelectedObject = PrepareObject(selectedObject);
                ExpandToLevel(2);

                // In the designer, a null object shows the control itself so its properties can be
                // edited.
                if (selectedObject == null && this.DesignMode)
                    propertyGrid.SelectedObject = this;

                modified = false;
            }
        }

        public bool Modified { get { return modified; }   set { modified = value; } }

        /// <summary>
        /// A level of 1 expands only this item; 2 also expands its direct children.
        /// </summary>
        void ExpandItem(GridItem item, int expandLevel)
        {
            item.Expanded = true;
            expandLevel--;
            if (expandLevel == 0)
                return;

            foreach (GridItem gi in item.GridItems)
                ExpandItem(gi, expandLevel);

        }

        /// <summary>
        /// Climbs from the selected grid item to the root, expands from there and selects the
        /// root's first child; with nothing selected, such as an empty grid, it does nothing.
        /// </summary>
        void ExpandToLevel(int expandLevel)
        {
            GridItem ParentItem = propertyGrid.SelectedGridItem;
            if (ParentItem == null)
                return;
            while(ParentItem.Parent != null)
                ParentItem = ParentItem.Parent;   

            ExpandItem(ParentItem, expandLevel);

            if (ParentItem.GridItems.Count > 0)
                propertyGrid.SelectedGridItem = ParentItem.GridItems[0];

        }

        //pre-format selections that we know
        object PrepareObject(object obj)
        {
            // The checks run in order, so an object matching several types takes the first branch,
            // and an unknown type is shown as it is.
            if (obj is IBrowsable)
                obj = new BrowsableAdapter(new BrowsableItem("root", obj as IBrowsable, false));
            else if (obj is DataSession)
                obj = Taltevan.C4.SensorReporting.SensorInfoPropBuilder.DataSessionToPropTable((DataSession)obj);
            else if (obj is YssSensorInfo)
                obj = Taltevan.C4.SensorReporting.SensorInfoPropBuilder.SensorInfoToPropTable(obj as YssSensorInfo);
            else if (obj is PeldetroStructureList)
                obj = Taltevan.C4.SensorReporting.SensorInfoPropBuilder.SensorConfigurationToReadOnlyPropTable((PeldetroStructureList)obj);
            else if (obj is PeldetroValue)
                obj = Taltevan.C4.SensorReporting.SensorInfoPropBuilder.PeldetroStructureToPropTable(obj as PeldetroValue, (obj as PeldetroValue).StructTypeName, ReadOnly);
            else if (obj is CALDAREX.Collections.Collection)
                obj = Taltevan.C4.SensorReporting.SensorInfoPropBuilder.CollectionToPropTable(obj as CALDAREX.Collections.Collection, "", ReadOnly);


            return obj;
        }

        public ObjectBrowserControl()
        {
            InitializeComponent();
        }

        #region OnValueChanged

        public delegate void ValueChangedHandler(object o);
        public event ValueChangedHandler OnValueChanged;

        /// <summary>
        /// The sender passed on to OnValueChanged is the grid, not the edited object.
        /// </summary>
        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            modified = true;

            if (OnValueChanged != null)
                OnValueChanged(s);
        }
        #endregion
    }
}
