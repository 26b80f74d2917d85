using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Framework.Reports;
using Section = TalteVan.Framework.Reports.Section;

namespace TalteVan.Clients.Wpf.Screens.Shared.Reporting
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : UserControlBase<Report>
    {
        // read-only state mode
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(ReportView), new(false));

        /// <summary>
        /// Backed by a dependency property so XAML can bind it; defaults to false.
        /// </summary>
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Carries the clicked section and the button caption; the caption tells the handler which
        /// action was chosen.
        /// </summary>
        public event EventHandler<KeyValuePair<Section, string>>? ChangeSectionClicked;

        public ReportView()
        {
            InitializeComponent();
        }

        // triggered when a 'change' or 'load template' button is clicked in a report section
        private void ChangeButtonClicked(object sender, RoutedEventArgs e)
        {
            // fetch the clicked 'button'
            Hyperlink? clickedButton = sender as Hyperlink;
            
            // fetch the 'data context' (view model) for the section
            Hyperlink? button = sender as Hyperlink;
            // The section is read from the hyperlink's Tag.
            Section? section = button?.Tag as Section;

            // fetch the 'button text'
            string? buttonText = ((clickedButton?.Inlines?.FirstOrDefault() as InlineUIContainer)?.Child as TextBlock)?.Text;
            // The caption comes from a TextBlock in the hyperlink's first inline; with any other
            // layout it is null and the click is ignored.
            if (section == null || string.IsNullOrEmpty(buttonText))
                return;

            // emit an event with the clicked section and button text
            ChangeSectionClicked?.Invoke(this, new(section, buttonText));
        }
    }
}
