/*
 * Shows the Status text from CommunicationViewModel in a tall, top-aligned label that fills most
 * of the view, with a Close button that pops the view. ViewModelPropertyChanged copies Status into
 * the label only when the text differs.
 */
using System.Drawing;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Utilities.Communication
{
    public sealed class CommunicationView : ViewWithModelBase<CommunicationViewModel>
    {
        public CommunicationView() : base(Lang.HH_Communication_Title)
        {
            InitializeComponent();
            
            ViewModel = new CommunicationViewModel();
        }
        
        public void InitializeComponent()
        {
            _status = AddChild(new Label(new Rectangle(10, 44, Frame.Width - 20, Frame.Height - 34 - 34 - 20))
            {
                VerticalAlignment = VerticalAlignment.Top,
            });
            
            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Close, ButtonType.SoftLeftWithArrow, (a, b) =>
            {
                View.Navigator.PopView();
            }));
        }
        
        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (propertyName.IsNullOrValue(nameof(ViewModel.Status)))
            {
                if (_status.Text != ViewModel.Status)
                {
                    _status.Text = ViewModel.Status;
                }
            }
        }
        
        private Label _status;
    }
}
