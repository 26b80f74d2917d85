/*
 * Builds the first new-data-file screen: one large arrow button per data collection mode, each
 * opening the next view for that mode, plus a back soft button that pops this view.
 */
using TalteVan.Framework.Configuration;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using SL = TalteVan.Localization.Lang;

namespace TalteVan.UI.Views.NewDataFile
{
    /// <summary>
    /// First step of a new data file: the kind of measurement, which then lists its templates.
    /// </summary>
    public sealed class NewDataFileView : View
    {
        public NewDataFileView()
            : base(SL.HH_NewDataFile_SelectType_Title)
        {
            // The incrementer gives each button its Y position and shortcut key. Increment moves
            // it to the next slot, so buttons stack in the order the modes are listed.
            var c = new ControlPositionIncrementer(ControlPositionIncrementerType.View);
            foreach (var mode in GlobalsEnumValues())
            {
                // The click lambda captures this copy, so each button opens the view for its own
                // mode.
                var selectedMode = mode;
                FocusManager.Add(AddChild(new Button(mode.Translate(), ButtonType.LargeWithArrow, c.ControlY, c.ShortcutKey,
                    (sender, e) => Navigator.PushNormalView(new NewDataFileView2(selectedMode)))));
                c.Increment();
            }
            LeftSoftButton = AddChild(new Button(SL.HH_NewDataFile_SelectType_BackButton, ButtonType.SoftLeftWithArrow, (sender, e) => Navigator.PopView()));
        }

        private static DataCollectionMode[] GlobalsEnumValues()
        {
            // The array's order sets the order of the buttons on screen.
            return Globals.GlobalUtilities.EnumGetValues<DataCollectionMode>();
        }
    }
}
